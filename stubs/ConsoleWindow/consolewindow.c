/*
 * Stand-in for the two Windows calls that ConsoleWindow makes (kernel32 GetConsoleWindow, user32
 * ShowWindow), which Mono on Linux lacks. Mapped by <dllmap> in the viewer's App.config.
 * There is one pretend console window; ShowWindow keeps its state and returns whether it was
 * visible before, as the Windows call does.
 */
#include <stdint.h>

static int visible = 1;

intptr_t GetConsoleWindow(void)
{
    return 1;
}

int ShowWindow(intptr_t window, int command)
{
    int wasVisible = visible;
    if (window == 1)
        visible = command != 0; /* SW_HIDE = 0 */
    return wasVisible;
}
