using System.Security.AccessControl;
using System.Security.Principal;

namespace SimpleBackup.IO;

public static class FileSystemInfoExtensions
{
	/// <summary>
	/// Returns whether both stand for the same file or directory (full path, case ignored).
	/// </summary>
	public static bool EqualTo(this FileSystemInfo info, FileSystemInfo? other)
		=> other != null && string.Equals(FileSystemInfoComparer.Key(info), FileSystemInfoComparer.Key(other), StringComparison.OrdinalIgnoreCase);

	/// <summary>
	/// Throws an <see cref="UnauthorizedAccessException"/> naming the directories the current user cannot read and write.
	/// </summary>
	public static void CheckReadWriteAccess(this IEnumerable<DirectoryInfo> directories)
	{
		var denied = directories.Where(directory => !directory.CurrentUserHasReadAccess() || !directory.CurrentUserHasWriteAccess()).ToArray();
		if (denied.Any())
			throw new UnauthorizedAccessException("Read/write access missing for these directories:" + Environment.NewLine
				+ string.Join(Environment.NewLine, denied.Select(directory => directory.FullName)));
	}
}

public static class FileSystemSecurityExtensions
{
	public static void EnableInheritance(this FileSystemSecurity security) => security.SetAccessRuleProtection(false, false);

	public static void DisableInheritance(this FileSystemSecurity security) => security.SetAccessRuleProtection(true, false);

	public static void RemoveExplicitAccessRules(this FileSystemSecurity security)
	{
		foreach (FileSystemAccessRule rule in security.GetAccessRules(true, false, typeof(SecurityIdentifier)))
			security.RemoveAccessRuleSpecific(rule);
	}

	/// <summary>
	/// Allows the rights to the identity; on a directory for its sub-directories and files too.
	/// </summary>
	public static void AddFileSystemRights(this FileSystemSecurity security, SecurityIdentifier sid, FileSystemRights rights)
	{
		var inheritance = security is DirectorySecurity ? InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit : InheritanceFlags.None;
		security.AddAccessRule(new FileSystemAccessRule(sid, rights, inheritance, PropagationFlags.None, AccessControlType.Allow));
	}

	public static bool CurrentUserHasReadAccess(this FileSystemSecurity security) => security.CurrentUserHas(FileSystemRights.Read);

	public static bool CurrentUserHasWriteAccess(this FileSystemSecurity security) => security.CurrentUserHas(FileSystemRights.Write);

	/// <summary>
	/// Evaluates the rules for the current user and its groups: all rights allowed and none denied.
	/// </summary>
	private static bool CurrentUserHas(this FileSystemSecurity security, FileSystemRights rights)
	{
		var identity = WindowsIdentity.GetCurrent();
		var sids = new IdentityReference[] { identity.User! }.Concat(identity.Groups ?? Enumerable.Empty<IdentityReference>()).ToArray();
		var rules = security.GetAccessRules(true, true, typeof(SecurityIdentifier)).Cast<FileSystemAccessRule>()
			.Where(rule => sids.Contains(rule.IdentityReference)).ToArray();
		var allowed = rules.Where(rule => rule.AccessControlType == AccessControlType.Allow).Aggregate((FileSystemRights)0, (sum, rule) => sum | rule.FileSystemRights);
		var denied = rules.Where(rule => rule.AccessControlType == AccessControlType.Deny).Aggregate((FileSystemRights)0, (sum, rule) => sum | rule.FileSystemRights);
		return (allowed & rights) == rights && (denied & rights) == 0;
	}
}
