/*
 * Looks up a drive's shell display name by parsing the given path into a shell item ID list and
 * asking the shell for that item's editing name.
 */
using System.Runtime.InteropServices;

namespace SimpleBackup.IO;

public class DriveInfo2
{
	public enum SIGDN : uint
	{
		NORMALDISPLAY = 0,
		PARENTRELATIVEPARSING = 0x80018001,
		DESKTOPABSOLUTEPARSING = 0x80028000,
		PARENTRELATIVEEDITING = 0x80031001,
		DESKTOPABSOLUTEEDITING = 0x8004c000,
		FILESYSPATH = 0x80058000,
		URL = 0x80068000,
		PARENTRELATIVEFORADDRESSBAR = 0x8007c001,
		PARENTRELATIVE = 0x80080001
	}

	[DllImport("shell32.dll", CharSet = CharSet.Unicode, SetLastError = false)]
	public static extern UInt32 SHParseDisplayName(string pszName, IntPtr zero, out IntPtr ppidl, uint sfgao,
		out uint psfgaoOut);

	[DllImport("shell32.dll", CharSet = CharSet.Unicode, SetLastError = false)]
	public static extern uint SHGetNameFromIDList(IntPtr pidl, SIGDN sigdnName, out IntPtr ppszName);

	public static string GetDriveLabel(string driveNameAsLetterColonBackslash)
	{
		IntPtr pidl;
		uint attributes;
		// A nonzero result means parsing failed, so null is returned.
		var ret = SHParseDisplayName(driveNameAsLetterColonBackslash, IntPtr.Zero, out pidl, 0, out attributes);
		if (ret != 0)
			return null;
		IntPtr pszString;
		ret = SHGetNameFromIDList(pidl, SIGDN.PARENTRELATIVEEDITING, out pszString);
		// The ID list is freed right after the name lookup, whether or not that lookup succeeded.
		Marshal.FreeCoTaskMem(pidl);
		if (ret == 0)
		{
			var label = Marshal.PtrToStringUni(pszString);
			// The shell allocates the returned string, so it is freed once it has been copied into
			// a managed string.
			Marshal.FreeCoTaskMem(pszString);
			return label;
		}

		return null;
	}
}
