/*
 * Stand-in for the two Windows calls that Main makes to hide its console:
 * GetConsoleWindow (kernel32) and ShowWindow (user32). There is no console window to hide
 * here: GetConsoleWindow answers "none" as Windows does for a process without a console, and
 * ShowWindow answers that the window was not visible before.
 * Built into libuser32.so; Mono finds user32.dll as libuser32.so on LD_LIBRARY_PATH, and
 * kernel32.dll (mapped to __Internal) through LD_PRELOAD.
 */
#include <stddef.h>

void *GetConsoleWindow(void)
{
    return NULL;
}

int ShowWindow(void *window, int command)
{
    (void)window;
    (void)command;
    return 0;
}
