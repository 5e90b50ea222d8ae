/*
 * File system operations used by the backup: create a directory if it is missing, copy, delete,
 * create a hard link to an existing file, and apply a restriction to backup files.
 */
using SimpleBackup.FileFilter;
using System.IO;

namespace SimpleBackup.IO.FileDirect
{
    public interface IFileAccess
    {
        void CreateIfNotExists(DirectoryInfo directory);
        void Copy(FileInfo sourceFile, FileInfo targetFile);
        void Delete(FileInfo file);
        void CreateHardLink(FileInfo file, FileInfo existingFile);
        void ApplyRestriction(Restriction restriction, BackupFiles backupFiles);
    }
}
