/*
 * Gathers one source file's current backup copy together with copies of the same file from earlier
 * backups, each paired with a backup date. The directory-based constructor maps the target file's
 * path, relative to its backup folder, into every previous backup folder and keeps only the copies
 * that exist there. Those copies take their date from the folder name. The file-list constructor
 * dates files by last write time and sorts them newest first. Every constructor ends by rejecting
 * a current file that also appears among the previous ones.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using SimpleBackup.Core;
using SimpleBackup.IO;
using SimpleBackup.Util;

namespace SimpleBackup.FileFilter
{
    public class BackupFiles
    {
        public string SourceFileName { get; }
        /// <summary>
        /// Currently identified backup file 
        /// </summary>
        public BackupFile CurrentBackupFile { get; }
        /// <summary>
        /// Previously identified backup files in chronological order, last with index 0
        /// </summary>
        public IEnumerable<BackupFile> PreviousBackupFiles { get; }

        public BackupFiles(
            string sourceFileName, 
            FileInfo targetFile, 
            DirectoryInfo targetDirectory,
            IEnumerable<DirectoryInfo> previousBackupDirectories)
        {
            SourceFileName = sourceFileName;
            // ToArray runs the lazy query here, so the ArgumentException below is thrown from the
            // constructor. The order of previousBackupDirectories is kept as given and is not
            // sorted.
            PreviousBackupFiles = previousBackupDirectories
                .Select(previousBackupDirectory =>
                {
                    // The full paths are compared without regard to case, so a previous folder
                    // whose path differs from the target folder only in letter case still counts
                    // as the target folder.
                    if (string.Equals(targetDirectory.FullName, previousBackupDirectory.FullName, 
                            StringComparison.InvariantCultureIgnoreCase))
                    {
                        throw new ArgumentException("targetDirectory (" + targetDirectory.Name 
                            + ") must not be part of the previousBackupDirectories");
                    }
                    // Example: a targetFile at docs\a.txt below targetDirectory gives the relative
                    // directory docs, so each previous folder P is probed for P\docs\a.txt.
                    FileInfo file = previousBackupDirectory.SubDirectory(PathLib.GetRelativeDirectory(targetDirectory, targetFile)).File(targetFile.Name);
                    return new BackupFile(
                        file,
                        BackupSubDirectories.GetDateTime(previousBackupDirectory.Name));
                })
                .Where(backupFile => backupFile.File.Exists)
                .ToArray();
            CurrentBackupFile =
                new BackupFile(targetFile, BackupSubDirectories.GetDateTime(targetDirectory.Name));
            CheckCurrentBackupFileNotInPreviousBackupFiles();
        }

        public BackupFiles(
            string sourceFileName,
            BackupFile currentBackupFile,
            BackupFile[] previousBackupFiles)
        {
            SourceFileName = sourceFileName;
            CurrentBackupFile = currentBackupFile;
            PreviousBackupFiles = previousBackupFiles;
            CheckCurrentBackupFileNotInPreviousBackupFiles();
        }

        public BackupFiles(
            string sourceFileName,
            FileInfo targetFile,
            IEnumerable<FileInfo> previousFiles)
        {
            SourceFileName = sourceFileName;
            CurrentBackupFile = new BackupFile(targetFile, targetFile.LastWriteTime);
            // Sorting descending by BackupDate puts the newest file at index 0, matching the
            // documented order of PreviousBackupFiles.
            PreviousBackupFiles = previousFiles
                .Select(@file => new BackupFile(@file, @file.LastWriteTime))
                .OrderByDescending(PreviousBackupFilesOrder)
                .ToArray();
            CheckCurrentBackupFileNotInPreviousBackupFiles();
        }

        private void CheckCurrentBackupFileNotInPreviousBackupFiles()
        {
            // Files are compared with EqualTo, and only after PreviousBackupFiles is fully built,
            // so every constructor must assign both properties first.
            if (PreviousBackupFiles.Any(backupFile => backupFile.File.EqualTo(CurrentBackupFile.File)))
            {
                throw new ArgumentException("CurrentBackupFile must not be part of the PreviousBackupFiles");
            }
        }

        private static DateTime PreviousBackupFilesOrder(BackupFile backupFile) => backupFile.BackupDate;
    }
}
