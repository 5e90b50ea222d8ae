using SimpleBackup.IO;

namespace SimpleBackup.Core;

/// <summary>
/// A source file written to the backup, and how.
/// </summary>
public class WriteFileResult
{
    public enum BackupState
    {
        /// <summary>Copied to a target that had no copy yet.</summary>
        Copied,
        /// <summary>Already backed up: linked to or kept as the previous copy.</summary>
        Backed,
        /// <summary>New data: copied because no previous copy had the same content.</summary>
        CopiedNew
    }

    public FastFileInfo SourceFile { get; }
    public FastFileInfo TargetFile { get; }
    public BackupState State { get; set; }

    public WriteFileResult(FastFileInfo sourceFile, FastFileInfo targetFile)
    {
        SourceFile = sourceFile;
        TargetFile = targetFile;
    }

    public override string ToString() => $"{State}: {SourceFile} -> {TargetFile}";
}
