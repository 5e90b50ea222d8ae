/*
 * Calls the Win32 SetThreadExecutionState so that Windows keeps the system awake. ES_CONTINUOUS
 * makes the request last until it is changed, instead of only resetting the idle timer once. The
 * display may still turn off, and the returned prior state is ignored.
 */
using System.Runtime.InteropServices;

namespace SimpleBackup.Util
{
    public class SleepModeControl
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern EXECUTION_STATE SetThreadExecutionState(EXECUTION_STATE esFlags);

        public static void TellTheOsSystemIsRequired()
        {
            // Prevents computer from powersaving mode and shutting down.
            SetThreadExecutionState(EXECUTION_STATE.ES_SYSTEM_REQUIRED | EXECUTION_STATE.ES_CONTINUOUS);
        }

        enum EXECUTION_STATE : uint
        {
            ES_AWAYMODE_REQUIRED = 0x00000040,
            ES_CONTINUOUS = 0x80000000,
            ES_DISPLAY_REQUIRED = 0x00000002,
            ES_SYSTEM_REQUIRED = 0x00000001
        }

    }
}
