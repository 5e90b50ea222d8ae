using Microsoft.Win32.SafeHandles;
using SimpleImpersonation;

namespace SimpleBackup.Users
{
    /// <summary>
    /// Runs the action as another user, logged on once through SimpleImpersonation.
    /// </summary>
    public class ImpersonatedRunner : IUserRunner
    {
        private readonly SafeAccessTokenHandle userHandle;

        private ImpersonatedRunner(SafeAccessTokenHandle userHandle)
        {
            this.userHandle = userHandle;
        }

        /// <exception cref="ImpersonationException">if the user cannot log on</exception>
        public static IUserRunner FromOptionsString(UserCredentials2 userCredentials) =>
            new ImpersonatedRunner(new UserCredentials(userCredentials.Domain, userCredentials.UserName, userCredentials.Password)
                .LogonUser(LogonType.Interactive));

        public void Run(Action action) => Impersonation.RunAsUser(userHandle, action);

        public void Dispose() => userHandle.Dispose();
    }
}
