/*
 * Captures a directory's access control when constructed and writes it back when
 * RestoreAccessControl is called.
 */
namespace SimpleBackup.IO;

public class DirectorySecuritySnapshot
{
	private readonly DirectoryInfo directory;
	private readonly System.Security.AccessControl.DirectorySecurity security;

	public DirectorySecuritySnapshot(DirectoryInfo directory)
	{
		this.directory = directory;
		security = directory.GetAccessControl();
		// Leaves protection as it is; when protected, inherited rules are kept rather than
		// dropped.
		security.SetAccessRuleProtection(security.AreAccessRulesProtected, true);
	}

	public void RestoreAccessControl()
	{
		directory.SetAccessControl(security);
	}
}
