/*
 * Runs the VeraCrypt executable to mount a volume on a drive letter and to unmount it again. The
 * executable must exist when the object is constructed, or the constructor throws. Each call
 * starts one process from the current Password, Interactive and ForceUnmount values and waits for
 * it. Without Interactive, the wait is limited to ExitTimeoutMs.
 */
using SimpleBackup.Util;

namespace SimpleBackup.Encryption
{
    public class VeraCrypt : IEncryption
    {
        private readonly ExternalProgram veraCryptApp;

        public string DriveLetter { get; }

        /// <summary>
        /// First character only: "F:" and "F" both yield "F"; an empty string throws.
        /// </summary>
        public string DriveLetterWithoutColon { get => DriveLetter.Substring(0, 1); }

        public string? Password { get; set; } = null;
		
        public bool Interactive { get; set; } = false;

        public bool ForceUnmount { get; set; } = false;

        public int ExitTimeoutMs { get; set; } = 5000;
		
        public VeraCrypt(string driveLetter)
        {
            DriveLetter = driveLetter;
            veraCryptApp = new ExternalProgram("VeraCrypt.exe", "VeraCrypt");

            if(!veraCryptApp.Exists)
                throw new InvalidOperationException("VeraCrypt.exe not found");
        }

        public void Mount(string? volume)
        {
            var startInfo = new System.Diagnostics.ProcessStartInfo(veraCryptApp.FullName);

            // With a null volume, only the drive letter, the optional password and the optional
            // "/s" are passed.
            if(volume != null)
            {
                startInfo.ArgumentList.Add("/v");
                startInfo.ArgumentList.Add(volume);
                startInfo.ArgumentList.Add("/q");
            }

            startInfo.ArgumentList.Add("/l");
            startInfo.ArgumentList.Add(DriveLetterWithoutColon);

            // A separate ArgumentList entry keeps a password with spaces or quotes as a single
            // argument.
            if(Password != null)
            {
                startInfo.ArgumentList.Add("/p");
                startInfo.ArgumentList.Add(Password);
            }

            if(!Interactive)
                startInfo.ArgumentList.Add("/s");
			
            using var process = System.Diagnostics.Process.Start(startInfo)!;
			
            WaitForExit(process);
        }

        public void Unmount()
        {
            // "/f" is left out only when ForceUnmount is false and Interactive is true; for
            // example, non-interactive use always forces, giving "/d F /f /q".
            var arguments = string.Format(@"/d {0} {1} /q",
                (DriveLetterWithoutColon ?? ""),
                (!ForceUnmount && Interactive ? "" : "/f"));
			
            using var process = System.Diagnostics.Process.Start(veraCryptApp.FullName, arguments);
			
            WaitForExit(process);
        }

        /// <summary>
        /// An unbounded wait in interactive mode, otherwise ExitTimeoutMs; a process still running
        /// after the timeout causes InvalidOperationException and is not terminated.
        /// </summary>
        private void WaitForExit(System.Diagnostics.Process process)
        {
            if(Interactive)
            {
                process.WaitForExit();
            }
            else
            {
                process.WaitForExit(ExitTimeoutMs);
            }

            if(!process.HasExited)
            {
                throw new InvalidOperationException(string.Format("VeraCrypt not yet terminated. I was waiting for {0} milliseconds.", ExitTimeoutMs));
            }
        }
    }
}
