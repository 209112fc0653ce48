/* Stand-in for the device's native DIO library mxdgio.dll, which ships with the device and can't be
 * had here. The ports live in a text file, MXDGIO_STATE, else mxdgio.state in the working directory:
 * line 1 holds the DIN levels, line 2 the DOUT levels, one '0' or '1' a port, port 0 first.
 * No file: 4 DIN and 4 DOUT ports, all 0. A negative return is a failure. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

enum { DIN, DOUT };
static char lines[2][256];

static const char *state_path(void)
{
    const char *path = getenv("MXDGIO_STATE");
    return path ? path : "mxdgio.state";
}

static void load(void)
{
    FILE *file = fopen(state_path(), "r");
    strcpy(lines[DIN], "0000");
    strcpy(lines[DOUT], "0000");
    if (!file)
        return;
    for (int i = 0; i < 2; i++) {
        if (!fgets(lines[i], sizeof lines[i], file))
            lines[i][0] = '\0';
        lines[i][strcspn(lines[i], "\r\n")] = '\0';
    }
    fclose(file);
}

static int count(int line)
{
    load();
    return (int)strlen(lines[line]);
}

static int status(int line, int port)
{
    if (port < 0 || port >= count(line))
        return -1;
    return lines[line][port] == '1';
}

int GetDinCount(void) { return count(DIN); }
int GetDoutCount(void) { return count(DOUT); }
int GetDinStatus(int port) { return status(DIN, port); }
int GetDoutStatus(int port) { return status(DOUT, port); }

int SetDoutStatus(int port, int mode)
{
    if (status(DOUT, port) < 0 || (mode != 0 && mode != 1))
        return -1;
    lines[DOUT][port] = (char)('0' + mode);
    FILE *file = fopen(state_path(), "w");
    if (!file)
        return -1;
    fprintf(file, "%s\n%s\n", lines[DIN], lines[DOUT]);
    return fclose(file) == 0 ? 0 : -1;
}
