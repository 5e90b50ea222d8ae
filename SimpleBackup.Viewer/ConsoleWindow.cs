/*
 * Each method gets the console window handle from kernel32 and passes it with a show command to
 * user32's ShowWindow, ignoring its return value.
 */
using System.Runtime.InteropServices;

namespace SimpleBackup.Viewer;

/// <summary>
/// Shows, hides or minimizes the console window of the program.
/// </summary>
static class ConsoleWindow
{
    /// <summary>
    /// Values for ShowWindow's nCmdShow parameter.
    /// </summary>
    private const int SW_HIDE = 0;
    private const int SW_SHOW = 5;
    private const int SW_MINIMIZE = 6;

    [DllImport("kernel32.dll")]
    private static extern IntPtr GetConsoleWindow();

    [DllImport("user32.dll")]
    private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

    public static void Show() => ShowWindow(GetConsoleWindow(), SW_SHOW);

    public static void Hide() => ShowWindow(GetConsoleWindow(), SW_HIDE);

    public static void Minimize() => ShowWindow(GetConsoleWindow(), SW_MINIMIZE);
}
