using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Principal;
using SimpleBackup.Util;

namespace SimpleBackup.IO;

public static class FileInfoExtensions
{
	// SecurityandControl
	private static readonly FileSystemAccessRule fullControlRule = new(
		SecurityIdentifiers.Everyone,
		FileSystemRights.FullControl,
		InheritanceFlags.None,
		PropagationFlags.None,
		AccessControlType.Allow);

	/// <summary>
	/// Everyone full control.
	/// </summary>
	/// <param name="file"></param>
	/// <returns></returns>
	public static FileSecuritySnapshot GrantEveryoneFullControl(this FileInfo file)
		=> file.GrantEveryone(FileSystemRights.FullControl);

	/// <summary>
	/// Everyone read execute.
	/// </summary>
	/// <param name="file"></param>
	/// <returns></returns>
	public static void GrantEveryoneReadExecute(this FileInfo file)
		=> file.GrantEveryone(FileSystemRights.ReadAndExecute);

	/// <summary>
	/// Grants everyone the given file system rights to the file.
	/// </summary>
	/// <param name="file"></param>
	/// <param name="fileSystemRights"></param>
	/// <returns></returns>
	public static FileSecuritySnapshot GrantEveryone(this FileInfo file, FileSystemRights fileSystemRights)
		=> file.Grant(SecurityIdentifiers.Everyone, fileSystemRights);

	/// <summary>
	/// Grants the given SecurityIdentifier the given file system rights to the file.
	/// </summary>
	/// <param name="file"></param>
	/// <param name="sid"></param>
	/// <param name="fileSystemRights"></param>
	/// <returns></returns>
	public static FileSecuritySnapshot Grant(this FileInfo file, SecurityIdentifier sid, FileSystemRights fileSystemRights
		)
	{
		var securitySnapshot = new FileSecuritySnapshot(file);
		file.SetAccessControl(security => { security.AddAccessRule(AllowRule(sid, fileSystemRights)); });
		return securitySnapshot;
	}

	/// <summary>
	/// Helper method for creating account-rules
	/// </summary>
	/// <param name="securityIdentifier"></param>
	/// <param name="fileSystemRights"></param>
	private static FileSystemAccessRule AllowRule(SecurityIdentifier securityIdentifier, FileSystemRights fileSystemRights)
		=> new(
			securityIdentifier,
			fileSystemRights,
			InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
			PropagationFlags.None,
			AccessControlType.Allow);

	/// <summary>
	/// Removes the full control rule for everyone
	/// </summary>
	/// <param name="file"></param>
	public static void RemoveEveryoneFullControl(this FileInfo file)
	{
		file.SetAccessControl(security => { security.RemoveAccessRuleAll(fullControlRule); });
	}

	/// <summary>
	/// Grants only the file itself and any inherited (parent) rights.
	/// This removes the option for subdirectories and files to retain any other rights that might have been assigned
	/// when placed in another container.
	/// </summary>
	/// <param name="file"></param>
	public static void GrantInheritedPermissionsOnly(this FileInfo file)
	{
		file.SetAccessControl(security => security.EnableInheritance());
	}

	/// <summary>
	/// Sets the access control on the file with a little trick.
	/// </summary>
	/// <param name="file"></param>
	/// <param name="security"></param>
	public static void SetAccessControl2(this FileInfo file, FileSecurity security)
	{
		// .SetAccessControl ignores altered rules in some way when the FileInfo was instantiated
		// in the usual way (i.e. new FileInfo(path) instead of new FileInfo(@'\\?\' + path)).
		// Therefore we create a new FileInfo and call .SetAccessControl on this one.
		var file2 = new FileInfo(@"\\?\" + file.FullName);

		file2.SetAccessControl(security);
	}

	/// <summary>
	/// Modifies the <see cref="FileSecurity"/> using the given <see cref="modifyAccessControl"/>
	/// and outputs the result into this file.
	/// </summary>
	/// <param name="file"></param>
	/// <param name="modifyAccessControl"></param>
	/// <param name="force"></param>
	public static void SetAccessControl(this FileInfo file, Action<FileSecurity> modifyAccessControl, bool force = false)
	{
		var acl = file.GetAccessControl();
		if (force)
		{
			modifyAccessControl(acl);
			file.SetAccessControl2(acl);
		}
		else
		{
			var before = acl.GetSecurityDescriptorBinaryForm();
			modifyAccessControl(acl);
			var after = acl.GetSecurityDescriptorBinaryForm();
			if (before.SequenceEqual(after) == false)
				file.SetAccessControl2(acl);
		}
	}

	/// <summary>
	/// Returns whether the current user has the rights to read the content of the file.
	/// </summary>
	/// <param name="file"></param>
	/// <returns></returns>
	public static bool CurrentUserHasReadAccess(this FileInfo file)
		=> file.GetAccessControl().CurrentUserHasReadAccess();

	/// <summary>
	/// Returns whether the current user has the rights to alter the content of the file.
	/// </summary>
	/// <param name="file"></param>
	/// <returns></returns>
	public static bool CurrentUserHasWriteAccess(this FileInfo file)
		=> file.GetAccessControl().CurrentUserHasWriteAccess();

	/// <summary>
	/// Sets the owner of the file.
	/// </summary>
	/// <param name="file"></param>
	/// <param name="identityReference"></param>
	public static void SetOwner(this FileInfo file, IdentityReference identityReference)
	{
		var security = file.GetAccessControl();
		security.SetOwner(identityReference);
		file.SetAccessControl2(security);
	}

	/// <summary>
	/// Calculates the md5 sum of the file.
	/// From https://stackoverflow.com/questions/16039067/c-sharp-how-to-get-md5-hash-of-a-file
	/// </summary>
	/// <param name="file"></param>
	/// <returns></returns>
	public static string FileHashCode(this FileInfo file)
	{
		using var md5 = MD5.Create();
		using var stream = new BufferedStream(File.OpenRead(file.FullName));
		return string.Join("", md5.ComputeHash(stream).Select(b => b.ToString("X2")));
	}

	/// <summary>
	/// Creates a hard link.
	/// </summary>
	/// <param name="existingFile"></param>
	/// <param name="newFile"></param>
	public static void CreateHardLink(this FileInfo existingFile, FileInfo newFile)
	{
		FileOpNative.CreateHardLink(newFile.FullName, existingFile.FullName);
	}

	/// <summary>
	/// Gets the files being linked by this file as hard-link.
	/// </summary>
	/// <param name="file"></param>
	/// <returns></returns>
	public static IEnumerable<FileInfo> GetHardLinkedFiles(this FileInfo file) => FileOpNative.GetHardLinkedFiles(file);

	/// <summary>
	/// Deletes the file if it exists.
	/// </summary>
	/// <param name="file"></param>
	public static void DeleteIfExists(this FileInfo file)
	{
		if (file.Exists)
			file.Delete();
	}

	/// <summary>
	/// Enumerates the directories of the given file, up to the given upper-most parent (inclusive).
	/// </summary>
	/// <param name="file"></param>
	/// <param name="uppermostParent"></param>
	/// <returns></returns>
	public static IEnumerable<DirectoryInfo> DirectoryAndParents(this FileInfo file, DirectoryInfo uppermostParent) =>
		file.Directory.ParentsUntil(uppermostParent);

	/// <summary>
	/// Tries to open this file for writing and returns true if successful.
	/// </summary>
	/// <param name="file"></param>
	/// <returns></returns>
	public static bool IsWriteable(this FileInfo file)
	{
		try
		{
			using var fileStream = File.Open(file.FullName, FileMode.Open);
			return fileStream.CanWrite;
		}
		catch (Exception exception) when (exception is UnauthorizedAccessException or IOException)
		{
			return false;
		}
	}
}
