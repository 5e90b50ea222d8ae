using System.Security.AccessControl;
using System.Security.Principal;
using SimpleBackup.Util;

namespace SimpleBackup.IO;

public static class DirectoryInfoExtensions
{
	/// <summary>
	/// Creates the given directory if it does not exist
	/// </summary>
	/// <param name="directory"></param>
	/// <returns></returns>
	public static DirectoryInfo CreateIfNotExists(this DirectoryInfo directory)
	{
		if (!directory.Exists)
			directory.Create();
		return directory;
	}

	/// <summary>
	/// Deletes the directory if it exists.
	/// </summary>
	/// <param name="directory"></param>
	/// <returns></returns>
	public static DirectoryInfo DeleteIfExists(this DirectoryInfo directory)
	{
		if (directory.Exists)
			directory.Delete(true);
		return directory;
	}

	/// <summary>
	/// Returns whether the given directory is either not existing or empty.
	/// </summary>
	/// <param name="directory"></param>
	/// <returns></returns>
	public static bool IsEmpty(this DirectoryInfo directory)
		=> !directory.Exists || directory.GetFileSystemInfos().Length == 0;

	/// <summary>
	/// Creates a <see cref="DirectoryInfo"/> representing a sub-directory of the given directory.
	/// </summary>
	/// <param name="directory"></param>
	/// <param name="subDirectoryName"></param>
	/// <returns></returns>
	public static DirectoryInfo SubDirectory(this DirectoryInfo directory, string subDirectoryName)
	{
		return new(Path.Combine(directory.FullName, subDirectoryName));
	}

	/// <summary>
	/// Creates a <see cref="FileInfo"/> representing a file within the given directory.
	/// </summary>
	/// <param name="directory"></param>
	/// <param name="fileName"></param>
	/// <returns></returns>
	public static FileInfo File(this DirectoryInfo directory, string fileName)
	{
		return new(Path.Combine(directory.FullName, fileName));
	}


	/// <summary>
	/// Returns the drive letter of the directory, i.e. 'X' for the directory X:\Temp.
	/// </summary>
	/// <param name="directory"></param>
	/// <returns></returns>
	public static string GetDriveLetter(this DirectoryInfo directory)
	{
		var driveName = directory.Root.Name;
		if (driveName.Length < 2 || driveName[1] !=  ':')
			throw new ArgumentException("Drive letter not found (" + driveName + ")");
		return driveName.Substring(0, 2);
	}

	/// <summary>
	/// Enumerates the parent directories of the given directory, up to the given upper-most parent (inclusive).
	/// </summary>
	/// <param name="directory"></param>
	/// <param name="uppermostParent"></param>
	/// <returns></returns>
	public static IEnumerable<DirectoryInfo> ParentsUntil(this DirectoryInfo directory, DirectoryInfo uppermostParent)
	{
		PathLib.CheckWithinSubDirectories(uppermostParent, directory);
		while (directory != null)
		{
			yield return directory;
			if (directory.EqualTo(uppermostParent))
				yield break;
			directory = directory.Parent;
		}
	}

	/// <summary>
	/// Removes the root of the directory path, i.e. C:\Temp becomes Temp, D:\Temp becomes Temp.
	/// </summary>
	/// <param name="directory"></param>
	/// <returns></returns>
	public static string TrimRoot(this DirectoryInfo directory)
	{
		return directory?.FullName[directory.Root.FullName.Length..];
	}


	// SecurityandControl

	/// <summary>
	/// Everyone full control and inheritance for future child-directories and files.
	/// </summary>
	/// <param name="directory"></param>
	/// <returns></returns>
	public static DirectorySecuritySnapshot GrantEveryoneFullControl(this DirectoryInfo directory)
		=> directory.GrantEveryone(FileSystemRights.FullControl);

	/// <summary>
	/// Everyone read execute and inheritance for future child-directories and files.
	/// </summary>
	/// <param name="directory"></param>
	/// <returns></returns>
	public static DirectorySecuritySnapshot GrantEveryoneReadExecute(this DirectoryInfo directory)
		=> directory.GrantEveryone(FileSystemRights.ReadAndExecute);

	/// <summary>
	/// Grants everyone the given file system rights to the directory including inheritance for future child-directories and
	/// files.
	/// </summary>
	/// <param name="directory"></param>
	/// <param name="fileSystemRights"></param>
	/// <returns></returns>
	public static DirectorySecuritySnapshot GrantEveryone(this DirectoryInfo directory, FileSystemRights fileSystemRights)
		=> directory.Grant(SecurityIdentifiers.Everyone, fileSystemRights);

	/// <summary>
	/// Grants the given SecurityIdentifier the given file system rights to the directory including inheritance for future child-directories and
	/// files.
	/// </summary>
	/// <param name="directory"></param>
	/// <param name="sid"></param>
	/// <param name="fileSystemRights"></param>
	/// <returns></returns>
	public static DirectorySecuritySnapshot Grant(this DirectoryInfo directory, SecurityIdentifier sid, FileSystemRights fileSystemRights
		)
	{
		var securitySnapshot = new DirectorySecuritySnapshot(directory);
		directory.SetAccessControl(security => { security.AddAccessRule(AllowRule(sid, fileSystemRights)); });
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
	/// Grants only the directory itself and any inherited (parent) rights.
	/// This removes the option for subdirectories and files to retain any other rights that might have been assigned
	/// when placed in another container.
	/// </summary>
	/// <param name="directory"></param>
	public static void GrantInheritedPermissionsOnly(this DirectoryInfo directory)
	{
		directory.SetAccessControl(security => security.EnableInheritance());
	}

	/// <summary>
	/// Removes all permissions of the directory.
	/// </summary>
	/// <param name="directory"></param>
	public static void RemoveAllPermissions(this DirectoryInfo directory)
	{
		directory.SetAccessControl(security => security.DisableInheritance());
	}

	/// <summary>
	/// Sets the access control on the directory with a little trick.
	/// </summary>
	/// <param name="directory"></param>
	/// <param name="security"></param>
	public static void SetAccessControl2(this DirectoryInfo directory, DirectorySecurity security)
	{
		// .SetAccessControl ignores altered rules in some way when the DirectoryInfo was instantiated
		// in the usual way (i.e. new DirectoryInfo(path) instead of new DirectoryInfo(@'\\?\' + path)).
		// Therefore we create a new directoryInfo and call .SetAccessControl on this one.
		var directory2 = new DirectoryInfo(@"\\?\" + directory.FullName);

		directory2.SetAccessControl(security);
	}

	/// <summary>
	/// Modifies the <see cref="DirectorySecurity"/> using the given <see cref="modifyAccessControl"/>
	/// and outputs the result into this directory.
	/// </summary>
	/// <param name="directory"></param>
	/// <param name="modifyAccessControl"></param>
	/// <param name="force"></param>
	public static void SetAccessControl(this DirectoryInfo directory, Action<DirectorySecurity> modifyAccessControl,
		bool force = false)
	{
		var acl = directory.GetAccessControl();
		if (force)
		{
			modifyAccessControl(acl);
			directory.SetAccessControl2(acl);
		}
		else
		{
			var before = acl.GetSecurityDescriptorBinaryForm();
			modifyAccessControl(acl);
			var after = acl.GetSecurityDescriptorBinaryForm();
			if (before.SequenceEqual(after) == false)
				directory.SetAccessControl2(acl);
		}
	}

	/// <summary>
	/// Returns whether the current user has the rights to read the content of the directory.
	/// </summary>
	/// <param name="directory"></param>
	/// <returns></returns>
	public static bool CurrentUserHasReadAccess(this DirectoryInfo directory)
		=> directory.GetAccessControl().CurrentUserHasReadAccess();

	/// <summary>
	/// Returns whether the current user has the rights to alter the content of the directory.
	/// </summary>
	/// <param name="directory"></param>
	/// <returns></returns>
	public static bool CurrentUserHasWriteAccess(this DirectoryInfo directory)
		=> directory.GetAccessControl().CurrentUserHasWriteAccess();

	/// <summary>
	/// Sets the owner of the directory.
	/// </summary>
	/// <param name="directory"></param>
	/// <param name="identityReference"></param>
	public static void SetOwner(this DirectoryInfo directory, IdentityReference identityReference)
	{
		var security = directory.GetAccessControl();
		security.SetOwner(identityReference);
		directory.SetAccessControl2(security);
	}
}
