/*
 * Captures a file's access rules at construction and writes them back on RestoreAccessControl,
 * undoing later changes.
 */
namespace SimpleBackup.IO;

public class FileSecuritySnapshot
{
	private readonly FileInfo file;
	private readonly System.Security.AccessControl.FileSecurity security;

	public FileSecuritySnapshot(FileInfo file)
	{
		this.file = file;
		security = file.GetAccessControl();
		security.SetAccessRuleProtection(security.AreAccessRulesProtected, true);
	}

	public void RestoreAccessControl()
	{
		file.SetAccessControl(security);
	}
}
