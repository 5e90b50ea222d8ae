/*
 * Keeps one BackupCycle-<guid>.txt file per backup run in the settings directory. GetToken creates
 * that file through BackupCycleToken. AssertNoOtherBackupInProgress first deletes stale files when
 * this is the only process running under its name. It then compares the locations listed in the
 * remaining files with the requested ones and throws on any overlap.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using SimpleBackup.Core;
using SimpleBackup.IO;
using SimpleBackup.Util;

namespace SimpleBackup.Init
{
    internal class BackupCycles
    {
        /// <summary>
        /// Settable within the assembly and defaults to Settings.SettingsDirectory. Both file
        /// helpers below read it each time they are used.
        /// </summary>
        internal static DirectoryInfo SettingsDirectory { get; set; } = Settings.SettingsDirectory;
        private static IEnumerable<FileInfo> BackupCycleFiles => SettingsDirectory.GetFiles("BackupCycle*.txt");
        private static FileInfo NewBackupCycleFile() => SettingsDirectory.File("BackupCycle-" + GuidGen.NewGuid() + ".txt");

        public static void AssertNoOtherBackupInProgress(IEnumerable<BackupLocation> backupLocations)
        {
            CleanUpBackupCycleFiles();

            var otherBackupLocations = BackupCycleFiles.SelectMany(GetBackupLocations);

            // Two locations conflict only when source and backup each overlap and the relative
            // directories are equal ignoring case. For example, A and a conflict, but A and B
            // never do.
            var commonDirectory = otherBackupLocations.FirstOrDefault(otherBackupLocation
                => backupLocations.Any(backupLocation => PartlyEqual(backupLocation, otherBackupLocation)));

            if (commonDirectory != null)
            {
                throw new AnotherBackupInProgressException($"Other backup cycle with common directories already in " +
                    $"progress: {commonDirectory}");
            }
        }

        private static bool PartlyEqual(BackupLocation backupLocationA, BackupLocation backupLocationB)
            => PartlyEqual(backupLocationA.Source, backupLocationB.Source)
            && PartlyEqual(backupLocationA.Backup, backupLocationB.Backup)
            && string.Equals(backupLocationA.RelativeDirectory, backupLocationB.RelativeDirectory, StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Tests containment in both directions, so either directory may be the outer one.
        /// </summary>
        private static bool PartlyEqual(DirectoryInfo directoryA, DirectoryInfo directoryB)
            => PathLib.IsWithinSubDirectories(directoryA, directoryB) || PathLib.IsWithinSubDirectories(directoryB, directoryA);

        private static IEnumerable<BackupLocation> GetBackupLocations(FileInfo backupCycleFile)
            => BackupCycleFile.ReadLocations(backupCycleFile);

        /// <summary>
        /// Files are deleted only when this process is the sole one with its name, and then only
        /// files not listed in BackupCycleToken.UnreleasedTokenFiles. While other instances are
        /// running, every file is kept, since each may belong to a live run.
        /// </summary>
        private static void CleanUpBackupCycleFiles()
        {
            var currentProcessName = Process.GetCurrentProcess().ProcessName;
            var instances = Process.GetProcessesByName(currentProcessName).Length;

            if (instances == 1)
            {
                // ToList finishes reading the file listing before any file is deleted.
                BackupCycleFiles.Where(file => !BackupCycleToken.UnreleasedTokenFiles.Any(file.EqualTo)).ToList().ForEach(file => file.Delete());
            }
        }

        /// <summary>
        /// Each call uses a new file name built from GuidGen, and the caller disposes the returned
        /// token.
        /// </summary>
        public static IDisposable GetToken(IEnumerable<BackupLocation> backupLocations)
            => new BackupCycleToken(NewBackupCycleFile(), backupLocations);
    }
}
