/*
 * Command-line tool that reads and sets digital input and output ports through a native library.
 * Main parses the flags into Options and picks exactly one action: count query, DOUT write, or
 * DIN/DOUT read. Each action passes the port index straight to the native calls and prints the
 * result, treating a negative return as an error.
 */
using System;
using System.Runtime.InteropServices;
using CommandLine;
namespace mx_dio_ctl
{
    class Program
    {
        /// <summary>
        /// Each flag is a nullable uint with a null default, so Main can tell an omitted flag from
        /// an explicit 0.
        /// </summary>
        private class Options
        {

            [Option('i', HelpText = "-i <#DIN index> (Start from 0)", Default = null)]
            public uint? DIN { get; set; }

            [Option('o', HelpText = "-o <#DOUT index> (Start from 0)", Default = null)]
            public uint? DOUT { get; set; }

            [Option('m', HelpText = "-m <status>\n0 --> LOW\n1 --> HIGH", Default = null)]
            public uint? Mode { get; set; }

            [Option('c', HelpText = "-c <#DIN:0 /DOUT:1>\n", Default = null)]
            public uint? Count { get; set; }
        }
        /// <summary>
        /// Scratch holder for one action's port and status. Each action method builds a fresh one.
        /// </summary>
        public struct Action_Struct
        {
            public int diport;
            public int doport;
            public int mode;
            public int count;
        }

        [DllImport("mxdgio.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int SetDoutStatus(int port, int mode);
        [DllImport("mxdgio.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GetDinStatus(int port);
        [DllImport("mxdgio.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GetDoutStatus(int port);
        [DllImport("mxdgio.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GetDinCount();
        [DllImport("mxdgio.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int GetDoutCount();

        static void ShowUsage()
        {
            Console.WriteLine("Usage:");
            Console.WriteLine("\tmx-dio-ctl <-i #DIN |-o #DOUT >");
            Console.WriteLine("\tmx-dio-ctl <-o #DOUT > -m <status>");
            Console.WriteLine("\tmx-dio-ctl <-c DIN:0 | DOUT:1 >");
            Console.WriteLine("OPTIONS:");
            Console.WriteLine("\t-i <#DIN>");
            Console.WriteLine("\t\tGet status of target DIN port");
            Console.WriteLine("\t\tDIN index start from 0 ");
            Console.WriteLine("\t-o <#DOUT>");
            Console.WriteLine("\t\tGet status of target DOUT port");
            Console.WriteLine("\t\tDOUT index start from 0");
            Console.WriteLine("\t-m <status>");
            Console.WriteLine("\t\tSet status for target DOUT port");
            Console.WriteLine("\t\t0 --> LOW");
            Console.WriteLine("\t\t1 --> HIGH");
            Console.WriteLine("\t-c <count>");
            Console.WriteLine("\t\tGet DIN/DOUT port count");
            Console.WriteLine("\t\t0 --> DIN");
            Console.WriteLine("\t\t1 --> DOUT\n");
            Console.WriteLine("Example:");
            Console.WriteLine("\tGet value from DIN port 1");
            Console.WriteLine("\t# brinofen-dio-ctl -i 1");
            Console.WriteLine("\tGet value from DOUT port 1");
            Console.WriteLine("\t# brinofen-dio-ctl -o 1");
            Console.WriteLine("\tSet DOUT port 2 value to LOW");
            Console.WriteLine("\t# brinofen-dio-ctl -o 2 -m 0");
            Console.WriteLine("\tGet DOUT port count");
            Console.WriteLine("\t# brinofen-dio-ctl -c 1");
        }
        static void Main(string[] args)
        {
            // WithParsed only runs when parsing succeeds. Bad flags are reported by the parser's
            // own default help output, not by ShowUsage.
            CommandLine.Parser.Default.ParseArguments<Options>(args).WithParsed(opts =>
            {
                // Order sets precedence. -c wins over every other flag, and -o with -m writes
                // before any read is considered. -i with -m but no -o matches no branch, so it
                // shows usage.
                if (opts.Count != null)
                {
                    GetDIOCount(opts);
                }
                else if (opts.DOUT != null && opts.Mode != null)
                {
                    // set DOUT status
                    SetModeAction(opts);
                }
                else if (opts.DOUT != null && opts.Mode == null
                        || opts.DIN != null && opts.Mode == null)
                {
                    // Get DIN/DOUT value
                    GetModeAction(opts);
                }
                else
                {
                    // Reached when no flags are given, or only -m, or -i is combined with -m.
                    ShowUsage();
                }
            });
        }
        /// <summary>
        /// Called only when DOUT and Mode are both non-null, so the casts cannot throw. In the
        /// default unchecked context, values above 2147483647 wrap to negative ints, for example
        /// 4294967295 becomes -1.
        /// </summary>
        static void SetModeAction(Options opts)
        {
            Action_Struct act = new Action_Struct();
            act.doport = (int)opts.DOUT;
            // Mode is passed unchecked, so values other than 0 or 1 reach the native call as
            // given.
            if (SetDoutStatus(act.doport, (int)opts.Mode) < 0)
            {
                Console.WriteLine("Failed to set DOUT port {0} value.", act.doport);
            }
            else
            {
                // Reads the port back after a successful write, so the printed status is what the
                // library reports, not the requested mode. A negative read-back prints nothing.
                act.mode = GetDoutStatus(act.doport);
                if (act.mode >= 0)
                {
                    Console.WriteLine("DOUT port {0} status: {1}", act.doport, act.mode);
                }
            }
        }

        /// <summary>
        /// With both -i and -o given, DIN is read and printed first, then DOUT. The shared mode
        /// field is simply overwritten between them.
        /// </summary>
        static void GetModeAction(Options opts)
        {
            Action_Struct act = new Action_Struct();
            if (opts.DIN != null)
            {
                act.diport = (int)opts.DIN;
                act.mode = GetDinStatus(act.diport);
                // Negative status means the read failed. It is skipped silently, with no message.
                if (act.mode >= 0)
                { 
                    Console.WriteLine(String.Format("DIN port {0} status: {1}", act.diport, act.mode));
                }
            }
            if (opts.DOUT != null)
            {
                act.doport = (int)opts.DOUT;
                act.mode = GetDoutStatus(act.doport);
                if (act.mode >= 0)
                {
                    Console.WriteLine(String.Format("DOUT port {0} status: {1}", act.doport, act.mode));
                }
            }
        }
        /// <summary>
        /// Only 0 and 1 select a count. Any other value, such as 2, prints the hint text. The
        /// returned counts are printed as-is, including negative values.
        /// </summary>
        static void GetDIOCount(Options opts)
        {
            if (opts.Count == 0)
            {
                Console.WriteLine(String.Format("DIN port count: {0}", GetDinCount()));
            }
            else if (opts.Count == 1)
            {
                Console.WriteLine(String.Format("DOUT port count: {0}", GetDoutCount()));
            }
            else
            {
                Console.WriteLine("Get DIN / DOUT port count\n0 --> DIN\n1 --> DOUT");
            }
        }
    }
}
