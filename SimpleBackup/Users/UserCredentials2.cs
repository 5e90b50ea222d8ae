namespace SimpleBackup.Users
{
    /// <summary>
    /// The user to run the backup as.
    /// </summary>
    public class UserCredentials2
    {
        public string Domain { get; }
        public string UserName { get; }
        public string Password { get; }

        public UserCredentials2(string domain, string userName, string password)
        {
            Domain = domain;
            UserName = userName;
            Password = password;
        }

        /// <summary>
        /// Parses domain\username:password; without a domain the user is one of this machine,
        /// without a password it is empty (see --pass).
        /// </summary>
        public static UserCredentials2 From(string value)
        {
            int colon = value.IndexOf(':');
            string user = colon < 0 ? value : value.Substring(0, colon);
            string password = colon < 0 ? "" : value.Substring(colon + 1);
            int backslash = user.IndexOf('\\');
            return backslash < 0
                ? new UserCredentials2(Environment.MachineName, user, password)
                : new UserCredentials2(user.Substring(0, backslash), user.Substring(backslash + 1), password);
        }
    }
}
