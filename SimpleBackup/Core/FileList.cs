using System.Text;
using SimpleBackup.IO;

namespace SimpleBackup.Core;

/// <summary>
/// The list of the files of a backup cycle (files.siba in its sub-directory). Version 2 holds for
/// each file its relative path, length and hash code, so the next cycle compares without reading
/// the backed-up file; version 1 lists only the relative paths.
/// </summary>
public static class FileList
{
    public const string FileName = "files.siba";
    internal const string HeaderV2 = "#SimpleBackup file list v2";

    internal static string RelativePath(DirectoryInfo directory, FileInfo file) =>
        file.FullName.Substring(directory.FullName.TrimEnd(Path.DirectorySeparatorChar).Length + 1);
}

public class FileListWriter
{
    private readonly DirectoryInfo directory;
    private readonly bool simulate;
    private StreamWriter? writer;

    public FileListWriter(DirectoryInfo directory, bool simulate)
    {
        this.directory = directory;
        this.simulate = simulate;
    }

    public void Write(FastFileInfo file)
    {
        if (simulate)
        {
            return;
        }
        if (writer == null)
        {
            directory.CreateIfNotExists();
            writer = new StreamWriter(directory.File(FileList.FileName).FullName, false, Encoding.UTF8);
            writer.WriteLine(FileList.HeaderV2);
        }
        writer.WriteLine($"{FileList.RelativePath(directory, file.FileInfo)}\t{file.FileLength}\t{file.FileHashCode}");
    }

    public void Close()
    {
        writer?.Close();
        writer = null;
    }
}

public class FileListReader
{
    /// <summary>
    /// Length and hash code by relative path, or null where the list does not hold them (v1).
    /// </summary>
    public Dictionary<string, (long Length, string HashCode)?> Files { get; } = new(StringComparer.OrdinalIgnoreCase);

    public FileListReader(DirectoryInfo directory)
    {
        FileInfo fileList = directory.File(FileList.FileName);
        if (!fileList.Exists)
        {
            return;
        }
        foreach (string line in File.ReadAllLines(fileList.FullName, Encoding.UTF8).Where(line => line.Length > 0 && line != FileList.HeaderV2))
        {
            string[] parts = line.Split('\t');
            Files[parts[0]] = parts.Length >= 3 && long.TryParse(parts[1], out long length) ? (length, parts[2]) : null;
        }
    }

    /// <exception cref="IOException">if the directory holds no file list</exception>
    public static int GetFileListVersion(DirectoryInfo directory)
    {
        using var reader = new StreamReader(directory.File(FileList.FileName).FullName, Encoding.UTF8);
        return reader.ReadLine() == FileList.HeaderV2 ? 2 : 1;
    }
}
