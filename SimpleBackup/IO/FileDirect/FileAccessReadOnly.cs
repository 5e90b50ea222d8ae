/*
 * Implements IFileAccess with every operation left empty, so a backup pass run through it creates,
 * copies, deletes and links nothing, and ApplyRestriction leaves backupFiles untouched.
 */
using System.IO;
using SimpleBackup.FileFilter;

namespace SimpleBackup.IO.FileDirect
{
    public class FileAccessReadOnly : IFileAccess
    {
        public void CreateIfNotExists(DirectoryInfo directory)
        {
        }

        public void Copy(FileInfo sourceFile, FileInfo targetFile)
        {
        }

        public void Delete(FileInfo file)
        {
        }

        public void CreateHardLink(FileInfo file, FileInfo existingFile)
        {
        }

        public void ApplyRestriction(Restriction restriction, BackupFiles backupFiles)
        {
        }
    }
}
