namespace SimpleBackup.Core;

/// <summary>
/// The earlier committed copies of a file.
/// </summary>
public static class FileHistory
{
    /// <summary>
    /// The copies of the file in the additional backup location, newest first.
    /// </summary>
    public static IEnumerable<FileInfo> GetFiles(FileInfo sourceFile, AdditionalBackupLocation backupLocation) =>
        new AdditionalBackup(backupLocation).GetBackupFiles(sourceFile).OrderByDescending(file => file.LastWriteTime);
}
