/*
 * Holds one section's directories in a set that uses FileSystemInfoComparer to find duplicates.
 */
using System.Collections.Generic;
using System.IO;
using SimpleBackup.IO;

namespace SimpleBackup.Core
{
    public class BackupLocationSection
    {
        public HashSet<DirectoryInfo> Directories { get; } = new HashSet<DirectoryInfo>(FileSystemInfoComparer.Instance);
    }
}
