/*
 * Performs the IFileAccess operations on disk, each one first asking the shared
 * TargetDirectoryRights to set read-write access on the directory it changes, then making the file
 * system call.
 */
using System.IO;
using SimpleBackup.FileFilter;

namespace SimpleBackup.IO.FileDirect
{
    public class FileAccessReadWrite : IFileAccess
    {
        private readonly TargetDirectoryRights targetRights;

        public FileAccessReadWrite(TargetDirectoryRights targetRights) => this.targetRights = targetRights;

        public void CreateIfNotExists(DirectoryInfo directory)
        {
            targetRights.SetReadWriteAccess(directory);
            directory.CreateIfNotExists();
        }

        public void Copy(FileInfo sourceFile, FileInfo targetFile)
        {
            // Only the target's directory gets its rights set, because the source is only read.
            // FileInfo.CopyTo without an overwrite flag throws IOException when targetFile already
            // exists.
            targetRights.SetReadWriteAccess(targetFile.Directory);
            sourceFile.CopyTo(targetFile.FullName);
        }

        public void Delete(FileInfo file)
        {
            targetRights.SetReadWriteAccess(file.Directory);
            file.Delete();
        }

        public void CreateHardLink(FileInfo file, FileInfo existingFile)
        {
            // Rights are set on the directories of both files before the native call creates the
            // link.
            targetRights.SetReadWriteAccess(existingFile.Directory);
            targetRights.SetReadWriteAccess(file.Directory);

            FileOpNative.CreateHardLink(file.FullName, existingFile.FullName);
        }

        /// <summary>
        /// Unlike the read-only variant, this lets the restriction change backupFiles.
        /// </summary>
        public void ApplyRestriction(Restriction restriction, BackupFiles backupFiles) => restriction.ApplyTo(backupFiles);
    }
}
