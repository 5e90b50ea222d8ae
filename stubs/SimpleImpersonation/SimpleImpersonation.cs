// Stand-in for the SimpleImpersonation package, which no registry here serves. It holds only what
// SimpleBackup calls: log a user on (advapi32 LogonUser, Windows only) and run an action as that user.
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Principal;
using Microsoft.Win32.SafeHandles;

namespace SimpleImpersonation
{
    public class ImpersonationException : Exception
    {
        public ImpersonationException(string message, Exception? innerException = null) : base(message, innerException)
        {
        }
    }

    public enum LogonType
    {
        Interactive = 2,
        Network = 3,
        Batch = 4,
        Service = 5,
        NewCredentials = 9
    }

    public class UserCredentials
    {
        private readonly string domain;
        private readonly string username;
        private readonly string password;

        public UserCredentials(string domain, string username, string password)
        {
            this.domain = domain;
            this.username = username;
            this.password = password;
        }

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool LogonUser(string username, string domain, string password, int logonType, int logonProvider, out SafeAccessTokenHandle token);

        /// <exception cref="ImpersonationException">if the user cannot log on</exception>
        public SafeAccessTokenHandle LogonUser(LogonType logonType)
        {
            try
            {
                if (LogonUser(username, domain, password, (int)logonType, 0, out SafeAccessTokenHandle token))
                    return token;
                throw new ImpersonationException($@"Logon of {domain}\{username} failed: {new Win32Exception(Marshal.GetLastWin32Error()).Message}");
            }
            catch (Exception e) when (e is DllNotFoundException or EntryPointNotFoundException)
            {
                throw new ImpersonationException($@"Logon of {domain}\{username} failed: {e.Message}", e);
            }
        }
    }

    public static class Impersonation
    {
        public static void RunAsUser(SafeAccessTokenHandle userHandle, Action action) => WindowsIdentity.RunImpersonated(userHandle, action);
    }
}
