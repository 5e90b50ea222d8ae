using System.Security.AccessControl;
using System.Security.Principal;
using SimpleBackup.Users;

namespace SimpleBackup.IO;

/// <summary>
/// The file access rights of a target directory: full control for the backup user, read/execute for everyone.
/// </summary>
public static class FileSystemRightsHelper
{
	public class CheckTargetDirectoryRightsResult
	{
		public bool RightsAsExpected => ExpectedRules.SequenceEqual(ActualRules);
		public IEnumerable<string> ExpectedRules { get; }
		public IEnumerable<string> ActualRules { get; }

		public CheckTargetDirectoryRightsResult(IEnumerable<string> expectedRules, IEnumerable<string> actualRules)
		{
			ExpectedRules = expectedRules.OrderBy(rule => rule).ToArray();
			ActualRules = actualRules.OrderBy(rule => rule).ToArray();
		}
	}

	/// <summary>
	/// Gives the user full control and everyone read/execute on the directory (and its sub-directories
	/// if recursive), and makes the user its owner if applyOwner.
	/// </summary>
	public static void PrepareTargetDirectoryRights(DirectoryInfo directory, UserCredentials2 user, bool recursive, bool applyOwner)
	{
		directory.CreateIfNotExists();
		var directories = recursive ? directory.GetDirectories("*", SearchOption.AllDirectories).Prepend(directory) : new[] { directory };
		foreach (var dir in directories)
		{
			dir.SetAccessControl(security => security.UserFullControl_EveryoneReadExecute(user.Domain, user.UserName));
		}
		if (applyOwner)
		{
			directory.SetOwner(SecurityIdentifiers.ForUser(user.Domain, user.UserName));
		}
	}

	/// <summary>
	/// Compares the rules of the directory, explicit and inherited (a target below the directory whose rights
	/// were set only inherits them), with those the current (backup) user expects.
	/// </summary>
	public static CheckTargetDirectoryRightsResult CheckTargetDirectoryRights(DirectoryInfo directory)
	{
		var expected = new DirectorySecurity();
		expected.CurrentUserFullControl_EveryoneReadExecute();
		return new CheckTargetDirectoryRightsResult(RuleStrings(expected), RuleStrings(directory.GetAccessControl()));
	}

	private static IEnumerable<string> RuleStrings(DirectorySecurity security) =>
		security.GetAccessRules(true, true, typeof(SecurityIdentifier)).Cast<FileSystemAccessRule>()
			.Select(rule => $"{AccountName(rule.IdentityReference)}: {rule.AccessControlType} {rule.FileSystemRights}");

	private static string AccountName(IdentityReference identity)
	{
		try
		{
			return identity.Translate(typeof(NTAccount)).Value;
		}
		catch (IdentityNotMappedException)
		{
			return identity.Value;
		}
	}
}
