/*
 * Tests the command-line tool end to end by launching it in a child process with a temporary state
 * file, then comparing what it prints and what the file holds afterwards. Each test builds the
 * port state as text and checks reading, setting, counting and usage output.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

public class ProgramTests
{
    // Starts the built program as its users do, with the stand-in library's ports in a state file
    // of its own, and returns what it prints and the state file afterwards.
    static (string output, string state) Run(string state, string args)
    {
        var path = Path.GetTempFileName();
        File.WriteAllText(path, state);
        var start = new ProcessStartInfo("dotnet", "mx-dio-ctl.dll " + args)
        {
            RedirectStandardOutput = true,
            WorkingDirectory = AppContext.BaseDirectory,
        };
        // The child process finds the state file only through this variable.
        start.Environment["MXDGIO_STATE"] = path;
        using var process = Process.Start(start)!;
        var output = process.StandardOutput.ReadToEnd();
        // Waiting for exit before reading the file back ensures any port write from a set is
        // finished.
        process.WaitForExit();
        var after = File.ReadAllText(path);
        File.Delete(path);
        return (output, after);
    }

    [Fact]
    public void ShowsUsageWithoutAnActionAndForModeWithDinAlone()
    {
        Assert.StartsWith("Usage:", Run("", "").output);
        Assert.StartsWith("Usage:", Run("", "-i 1 -m 0").output);
    }

    [Fact]
    public void ReadsDinPortAloneAndBesideDoutPort()
    {
        // In these states the first line holds DIN ports and the second DOUT, one character per
        // port from index zero, so "-i 2" reads the third character of "0110".
        Assert.Equal("DIN port 2 status: 1\n", Run("0110\n0001\n", "-i 2").output);
        Assert.Equal("DIN port 1 status: 1\nDOUT port 3 status: 1\n", Run("0110\n0001\n", "-i 1 -o 3").output);
    }

    [Fact]
    public void ReadsDoutPortAndPrintsNothingOutOfRange()
    {
        Assert.Equal("DOUT port 5 status: 1\n", Run("0110\n000001\n", "-o 5").output);
        // "000001" has six ports, indexes zero to five, so port 6 is out of range and nothing is
        // printed.
        Assert.Equal("", Run("0110\n000001\n", "-o 6").output);
    }

    [Fact]
    public void SetsDoutPortAndReadsItBackOrFailsOutOfRange()
    {
        Assert.Equal(("DOUT port 2 status: 1\n", "0110\n0010\n"), Run("0110\n0000\n", "-o 2 -m 1"));
        Assert.Equal("Failed to set DOUT port 9 value.\n", Run("0110\n0000\n", "-o 9 -m 1").output);
    }

    [Fact]
    public void CountsPortsAndCountWinsOverOtherOptions()
    {
        Assert.Equal("DIN port count: 3\n", Run("011\n000001\n", "-c 0").output);
        Assert.Equal("DOUT port count: 6\n", Run("011\n000001\n", "-c 1").output);
        Assert.Equal("Get DIN / DOUT port count\n0 --> DIN\n1 --> DOUT\n", Run("011\n000001\n", "-c 2").output);
        // The unchanged state file shows that -c prevents -m 0 from clearing port 2.
        Assert.Equal(("DOUT port count: 6\n", "011\n001001\n"), Run("011\n001001\n", "-c 1 -o 2 -m 0"));
    }
}
