/*
 * Holds the built-in Administrators group SID as an IdentityReference.
 */
using System.Security.Principal;

namespace SimpleBackup.IO
{
    public class IdentityReferences
    {
        public static readonly IdentityReference Administrators = new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null);
    }
}
