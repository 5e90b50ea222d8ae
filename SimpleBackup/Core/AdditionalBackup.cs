/*
 * Keeps one copy of a source file for each distinct content by putting the file's hash into the
 * copy's name. Backup reuses an existing copy of that name, refreshing only its write time, and
 * otherwise copies the file. In both cases it can then apply a fixed restriction to the new copy
 * and its earlier copies. GetBackupFiles lists every copy of a source name using the same naming
 * scheme.
 */
using SimpleBackup.FileFilter;
using SimpleBackup.IO;
using SimpleBackup.IO.FileDirect;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SimpleBackup.Core;

/// <summary>
/// Additional backup of files with the right hashcode, but wrong location or name.
/// </summary>
public class AdditionalBackup
{
    public const string additional = "_additional";

    public AdditionalBackupLocation BackupLocation { get; }

    /// <summary>
    /// Fixed restriction statement that Backup applies; its read-write access leaves target
    /// directory rights unchanged.
    /// </summary>
    private readonly Restriction restriction = new("*.* /s:50mb", 
        new FileAccessReadWrite(TargetDirectoryRights.DoNotChange));

    /// <summary>
    /// Ctor
    /// </summary>
    public AdditionalBackup(AdditionalBackupLocation backupLocation)
    {
        BackupLocation = backupLocation;
    }

    /// <summary>
    /// Backup sourceFile
    /// </summary>
    public BackupResult Backup(FileInfo sourceFile, bool restrict = true)
    {
        FileInfo targetFile = BackupLocation.GetTargetDirectory(sourceFile).File(BackupFileName(sourceFile));

        // This query is lazy, so it only runs when the restriction enumerates it, after any copy.
        // The filter keeps the new target from counting as one of its own earlier copies.
        IEnumerable<FileInfo> previousFiles = FileHistory.GetFiles(sourceFile, BackupLocation)
            .Where(previousFile => !previousFile.EqualTo(targetFile));

        void restrictFiles()
        {
            if (restrict)
            {
                restriction.ApplyTo(new BackupFiles(sourceFile.Name, targetFile, previousFiles));
            }
        }

        // The name includes the hash, so an existing file of that name already holds this content:
        // only the write time is synced, and Copied is false.
        if (targetFile.Exists)
        {
            targetFile.LastWriteTime = sourceFile.LastWriteTime;
            
            restrictFiles();
            
            return new BackupResult(sourceFile, targetFile, false);
        }
        else
        {
            targetFile.Directory.CreateIfNotExists();
            sourceFile.CopyTo(targetFile.FullName);
            
            restrictFiles();
            
            return new BackupResult(sourceFile, targetFile, true);
        }
    }

    /// <summary>
    /// For example, report.txt becomes report.txt.siba- followed by its hash code; GetBackupFiles
    /// searches by this prefix.
    /// </summary>
    private static string BackupFileName(FileInfo sourceFile) => 
        sourceFile.Name + ".siba-" + sourceFile.FileHashCode();

    /// <summary>
    /// Get all backed up files for sourceFile
    /// </summary>
    public IEnumerable<FileInfo> GetBackupFiles(FileInfo sourceFile)
    {
        DirectoryInfo targetDirectory = BackupLocation.GetTargetDirectory(sourceFile);

        // A missing target directory means there are no copies yet, so an empty array is returned
        // instead of an exception.
        return targetDirectory.Exists
            ? targetDirectory.GetFiles(sourceFile.Name + ".siba-*")
            : Array.Empty<FileInfo>();
    }

    public class BackupResult
    {
        public FileInfo SourceFile { get; }
        public FileInfo TargetFile { get; }
        public bool Copied { get; }

        public BackupResult(FileInfo sourceFile, FileInfo targetFile, bool copied)
        {
            SourceFile = sourceFile;
            TargetFile = targetFile;
            Copied = copied;
        }
    }
}
