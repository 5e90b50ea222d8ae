/*
 * Supplies the SIDs for Everyone, built-in Administrators and the current user. CurrentUser is
 * captured once, when the class is first used. ForUser translates a domain account name into its
 * SID and throws if the name cannot be mapped.
 */
using System.Security.Principal;

namespace SimpleBackup.IO
{
    public class SecurityIdentifiers
    {
        public static SecurityIdentifier Everyone { get; } = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
        public static SecurityIdentifier Administrators { get; } = new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null);
        public static SecurityIdentifier CurrentUser { get; } = WindowsIdentity.GetCurrent().User;

        public static SecurityIdentifier ForUser(string domain, string username)
            => (SecurityIdentifier)new NTAccount(domain, username).Translate(typeof(SecurityIdentifier));
    }
}
