/*
 * Starts a program from a copy of StartInfo and blocks until it exits, then stores its exit code.
 * When credentials were set on the current thread, the process is started with that user name and
 * password inside RunImpersonated, using the identity held in currentUser. Otherwise it starts
 * directly. Credentials are thread-static, so each thread sees its own setting; the identity is the
 * process's, taken once.
 */
using System.Diagnostics;
using System.Security.Principal;
using SimpleBackup.Users;

namespace SimpleBackup.Util
{
    public class OtherUserProcess : IDisposable
    {
        private static readonly WindowsIdentity currentUser = WindowsIdentity.GetCurrent();
        [ThreadStatic] private static UserCredentials2? otherUserCredentials = null;

        /// <summary>
        /// This property is write-only and per thread: a value set here only affects Start calls
        /// made on the same thread.
        /// </summary>
        public static UserCredentials2 OtherUserCredentials { set => otherUserCredentials = value; }

        public ProcessStartInfo StartInfo { get; set; }
        private Process process = new Process();

        public int ExitCode { get; private set; }

        public void Start()
        {
            if (otherUserCredentials == null)
            {
                // This is necessary if an already elevated application needs to run external programs without creating a new process (and a new login-session)
                Start_();
                return;
            }
            WindowsIdentity.RunImpersonated(currentUser.AccessToken, Start_);
        }

        void Start_()
        {
            // Process.Start rejects UserName together with shell execution, so the check runs
            // whether or not credentials are set.
            if (StartInfo.UseShellExecute)
                throw new ArgumentException("OtherUserProcess does not allow UseShellExecute = true, because this would prevent from starting " +
                    "the process with another user credentials.");
            var psi = new ProcessStartInfo()
            {
                FileName = StartInfo.FileName,
                Arguments = StartInfo.Arguments,
                UseShellExecute = StartInfo.UseShellExecute,
                WindowStyle = StartInfo.WindowStyle,
                WorkingDirectory = StartInfo.WorkingDirectory
            };
            if (otherUserCredentials != null)
            {
                psi.UserName = otherUserCredentials.UserName;
                psi.PasswordInClearText = otherUserCredentials.Password;
            }
            process.Dispose();
            process = new Process
            {
                StartInfo = psi
            };
            // Start_ waits for the process, so Start returns only after the program has ended and
            // ExitCode has been set.
            process.Start();
            process.WaitForExit();
            ExitCode = process.ExitCode;
        }

        public void WaitForExit(int timeoutMs) => process.WaitForExit(timeoutMs);

        public void Dispose() => process.Dispose();
    }
}
