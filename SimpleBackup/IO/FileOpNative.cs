/*
 * Wraps kernel32 calls that create a hard link and list every name that points at the same file on
 * its volume, turning a failed call into an IOException with the Win32 error text. Listing opens a
 * find handle with FindFirstFileNameW, then pulls further names through NextFileName until it
 * reports none, and closes the handle in any case.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;

namespace SimpleBackup.IO;

/// <summary>
/// Hard links through kernel32.
/// </summary>
public static class FileOpNative
{
	[DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
	private static extern bool CreateHardLinkW(string lpFileName, string lpExistingFileName, IntPtr lpSecurityAttributes);

	[DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
	private static extern IntPtr FindFirstFileNameW(string lpFileName, uint dwFlags, ref uint stringLength, StringBuilder linkName);

	[DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
	private static extern bool FindNextFileNameW(IntPtr hFindStream, ref uint stringLength, StringBuilder linkName);

	[DllImport("kernel32.dll", SetLastError = true)]
	private static extern bool FindClose(IntPtr hFindFile);

	private static readonly IntPtr invalidHandleValue = new(-1);
	private const int errorMoreData = 234;

	public static void CreateHardLink(string newFile, string existingFile)
	{
		if (!CreateHardLinkW(newFile, existingFile, IntPtr.Zero))
			throw new IOException($"Cannot create hard link {newFile} -> {existingFile}: {new Win32Exception(Marshal.GetLastWin32Error()).Message}");
	}

	/// <summary>
	/// All names of the file on its volume, the file itself included.
	/// </summary>
	public static IEnumerable<FileInfo> GetHardLinkedFiles(FileInfo file)
	{
		// The API returns names without a drive, such as "\Data\a.txt"; for C:\Data\a.txt the root
		// "C:\" is trimmed to "C:", so joining gives "C:\Data\a.txt".
		string volume = Path.GetPathRoot(file.FullName).TrimEnd('\\');
		var files = new List<FileInfo>();
		uint length = 1024;
		var name = new StringBuilder((int)length);
		IntPtr handle = FindFirstFileNameW(file.FullName, 0, ref length, name);
		if (handle == invalidHandleValue)
			throw new IOException($"Cannot read the hard links of {file.FullName}: {new Win32Exception(Marshal.GetLastWin32Error()).Message}");
		try
		{
			do
			{
				files.Add(new FileInfo(volume + name));
				// Each call overwrites length with the size of the name it returned, so it is
				// reset to the buffer's capacity before the next call.
				length = (uint)name.Capacity;
				name.Clear();
			} while (NextFileName(handle, ref length, name));
		}
		finally
		{
			FindClose(handle);
		}
		return files;
	}

	private static bool NextFileName(IntPtr handle, ref uint length, StringBuilder name)
	{
		if (FindNextFileNameW(handle, ref length, name))
			return true;
		// Any other error, including the end of the names, stops the loop; on ERROR_MORE_DATA
		// length holds the needed size, so the buffer grows and the call is retried once.
		if (Marshal.GetLastWin32Error() != errorMoreData)
			return false;
		name.Capacity = (int)length;
		return FindNextFileNameW(handle, ref length, name);
	}
}
