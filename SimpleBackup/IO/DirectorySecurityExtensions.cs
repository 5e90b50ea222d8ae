using System.Security.AccessControl;
using System.Security.Principal;

namespace SimpleBackup.IO;

internal static class DirectorySecurityExtensions
{
	/// <summary>
	///  Configures unique permissions, which means the current user has full control and everyone else has read and execute rights.
	/// </summary>
	/// <param name="security"></param>
	public static void CurrentUserFullControl_EveryoneReadExecute(this DirectorySecurity security)
	{
		security.DisableInheritance();
		security.RemoveExplicitAccessRules();
		security.AddFileSystemRights(SecurityIdentifiers.CurrentUser, FileSystemRights.FullControl);
		security.AddFileSystemRights(SecurityIdentifiers.Everyone, FileSystemRights.ReadAndExecute);
	}

	/// <summary>
	///  Configures unique permissions, which means the given user has full control and everyone else has read and execute rights.
	/// </summary>
	/// <param name="security"></param>
	public static void UserFullControl_EveryoneReadExecute(this DirectorySecurity security, string domain, string username)
	{
		security.DisableInheritance();
		security.RemoveExplicitAccessRules();
		security.AddFileSystemRights(SecurityIdentifiers.ForUser(domain, username), FileSystemRights.FullControl);
		security.AddFileSystemRights(SecurityIdentifiers.Everyone, FileSystemRights.ReadAndExecute);
	}
}
