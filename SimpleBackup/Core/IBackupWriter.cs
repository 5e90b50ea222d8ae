/*
 * Writes a source file into a relative target directory, optionally under a given file name,
 * returning a WriteFileResult.
 */
using SimpleBackup.IO;

namespace SimpleBackup.Core
{
    public interface IBackupWriter
    {
        WriteFileResult WriteFile(FastFileInfo sourceFile, string relativeTargetDirectory);
        WriteFileResult WriteFile(FastFileInfo sourceFile, string targetFileName, string relativeTargetDirectory);
    }
}
