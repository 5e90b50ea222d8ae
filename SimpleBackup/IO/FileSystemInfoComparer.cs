namespace SimpleBackup.IO;

/// <summary>
/// Compares files and directories by their full path, ignoring case and a trailing separator, as Windows does.
/// </summary>
public class FileSystemInfoComparer : IComparer<DirectoryInfo>, IEqualityComparer<DirectoryInfo>
{
    public static FileSystemInfoComparer Instance { get; } = new();

    internal static string Key(FileSystemInfo? info) => info?.FullName.TrimEnd('\\', '/') ?? "";

    public int Compare(DirectoryInfo? x, DirectoryInfo? y) => StringComparer.OrdinalIgnoreCase.Compare(Key(x), Key(y));

    public bool Equals(DirectoryInfo? x, DirectoryInfo? y) => Compare(x, y) == 0;

    public int GetHashCode(DirectoryInfo obj) => StringComparer.OrdinalIgnoreCase.GetHashCode(Key(obj));
}
