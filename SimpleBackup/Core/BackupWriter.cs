/*
 * Writes one backup cycle's files for one location and reuses unchanged data from the newest
 * previous cycle through hard links. The constructor fixes the cycle directory from the given time
 * and, if there is a previous cycle, loads its file list once. Each WriteFile computes the
 * source's length and hash, looks for the same relative path in the previous cycle and compares
 * them. It uses the listed length and hash where the list has them and otherwise reads the
 * previous file itself.
 */
using SimpleBackup.IO;
using SimpleBackup.IO.FileDirect;
using SimpleBackup.Util;

namespace SimpleBackup.Core;

/// <summary>
/// Writes the files of a backup cycle into TargetBase/&lt;sub-directory of the cycle&gt;/&lt;relative directory&gt;:
/// a file with the same length and hash code as its copy in the newest previous cycle becomes a
/// hard link to that copy, any other file is copied.
/// </summary>
public class BackupWriter : IBackupWriter
{
    public DirectoryInfo TargetDirectory { get; }

    private readonly BackupLocation backupLocation;
    private readonly DirectoryInfo? previousBackupDirectory;
    private readonly FileListReader? previousFileList;
    private readonly IFileAccess fileAccess;

    public BackupWriter(BackupLocation backupLocation, IEnumerable<DirectoryInfo> previousBackupDirectories, DateTime dateTime, IFileAccess fileAccess)
    {
        this.backupLocation = backupLocation;
        this.fileAccess = fileAccess;
        TargetDirectory = backupLocation.TargetBase!.SubDirectory(BackupSubDirectories.GetSubdirectoryName(dateTime));
        // Only the first entry is used, so callers must pass the previous cycles newest first, as
        // BackupSubDirectories.GetDirectories returns them.
        previousBackupDirectory = previousBackupDirectories.FirstOrDefault();
        // A previous cycle without files.siba gives an empty list, so every comparison then reads
        // the previous file.
        previousFileList = previousBackupDirectory == null ? null : new FileListReader(previousBackupDirectory);
    }

    public void CreateTargetDirectoryFor(DirectoryInfo sourceDirectory) =>
        fileAccess.CreateIfNotExists(TargetDirectory.SubDirectory(PathLib.GetRelativeDirectory(backupLocation.Source, sourceDirectory)));

    public WriteFileResult WriteFile(FastFileInfo sourceFile, string relativeTargetDirectory) =>
        WriteFile(sourceFile, sourceFile.FileInfo.Name, relativeTargetDirectory);

    public WriteFileResult WriteFile(FastFileInfo sourceFile, string targetFileName, string relativeTargetDirectory)
    {
        // Length and hash are needed both for the comparison and for the result.
        sourceFile.CalculateMissingFileLengthAndHashCode();
        FileInfo targetFile = TargetDirectory.SubDirectory(relativeTargetDirectory).File(targetFileName);
        FileInfo? previousFile = PreviousFileWithSameContent(sourceFile, relativeTargetDirectory, targetFileName);

        if (previousFile != null)
        {
            // The new cycle's file shares the data of the previous copy, so an unchanged file
            // takes no second copy of its content.
            fileAccess.CreateHardLink(targetFile, previousFile);
        }
        else
        {
            fileAccess.Copy(sourceFile.FileInfo, targetFile);
        }

        // The target reuses the source's length and hash, which hold for both the link and the
        // copy.
        return new WriteFileResult(sourceFile, new FastFileInfo(targetFile, sourceFile.FileLength, sourceFile.FileHashCode))
        {
            State = previousFile != null ? WriteFileResult.BackupState.Backed : WriteFileResult.BackupState.CopiedNew
        };
    }

    private FileInfo? PreviousFileWithSameContent(FastFileInfo sourceFile, string relativeTargetDirectory, string targetFileName)
    {
        if (previousBackupDirectory == null)
        {
            return null;
        }
        FileInfo previousFile = previousBackupDirectory.SubDirectory(relativeTargetDirectory).File(targetFileName);
        if (!previousFile.Exists)
        {
            return null;
        }
        (long Length, string HashCode)? listed = previousFileList!.Files.TryGetValue(FileList.RelativePath(previousBackupDirectory, previousFile), out var entry) ? entry : null;
        (long length, string hashCode) = listed ?? (previousFile.Length, previousFile.FileHashCode());
        // Length and hash must both match, e.g. the same length with a different hash leads to a
        // copy.
        return length == sourceFile.FileLength && hashCode == sourceFile.FileHashCode ? previousFile : null;
    }
}
