/*
 * Works out where a backup directory really is when a USB backup disk comes back under another
 * drive letter, and maps directories to the disk serial number or partition that holds them. Drive
 * letters are compared between DirectoryInfo paths and the Partition lists of the injected
 * HardDisk sequence. A disk counts as a backup disk only if its serial number matches a known
 * BackupHardDisk and its type is USB.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SimpleBackup.IO;

namespace SimpleBackup.Core
{
    class BackupDrive
    {
        private readonly IEnumerable<BackupHardDisk> knownBackupHardDisks;
        private readonly IEnumerable<HardDisk> hardDisks;

        /// <summary>
        /// Existence check used by AdjustDriveLetter; it defaults to DirectoryInfo.Exists and can
        /// be replaced.
        /// </summary>
        internal Predicate<DirectoryInfo> DirectoryExists { get; set; } = (directory) => directory.Exists;
        
        public BackupDrive(IEnumerable<BackupHardDisk> knownBackupHardDisks) : this(knownBackupHardDisks, HardDisks.Enumerate())
        {
        }

        public BackupDrive(IEnumerable<BackupHardDisk> knownBackupHardDisks, IEnumerable<HardDisk> hardDisks)
        {
            this.knownBackupHardDisks = knownBackupHardDisks;
            this.hardDisks = hardDisks;
        }

        public BackupLocation AdjustDriveLetter(BackupLocation backupLocation) => new(backupLocation.Source, AdjustDriveLetter(backupLocation.Backup)) { RelativeDirectory = backupLocation.RelativeDirectory };

        private DirectoryInfo AdjustDriveLetter(DirectoryInfo backupDirectory)
        {            
            // Lazy query, so Count() and First() below each enumerate hardDisks again.
            IEnumerable<HardDisk> backupHardDisks = hardDisks.Where(
                hardDisk => knownBackupHardDisks.Any(
                    backupHardDisk => backupHardDisk.SerialNo == hardDisk.SerialNo)).Where(IsUsb);

            // A directory whose letter belongs to a non-USB disk is never remapped.
            if (NotUsb(backupDirectory))
                return backupDirectory;

            // Remapping is tried only when exactly one USB backup disk is attached and the stored
            // path is missing; zero or several candidates leave the path unchanged.
            if (backupHardDisks.Count() == 1 && !DirectoryExists(backupDirectory))
            {
                HardDisk backupHardDisk = backupHardDisks.First();
                
                string? driveLetter = GetFirstDriveLetterIfOnlyOne(backupHardDisk);

                if (driveLetter == null)
                    return backupDirectory; // can't auto-fix; return directoy as is.

                // Drops the first two characters of the full path and puts the disk's letter in
                // front, e.g. "E:\Backup\Data" with letter "F:" gives "F:\Backup\Data".
                DirectoryInfo candidateTargetDirectory = new(driveLetter + backupDirectory.FullName[2..]);

                // The new path is used only if it exists.
                return DirectoryExists(candidateTargetDirectory) ? candidateTargetDirectory : backupDirectory;
            }
            else
            {
                return backupDirectory;
            }            
        }
        private static IEnumerable<string> GetDriveLetters(HardDisk hardDisk) => hardDisk.Partitions.Where(partition => !string.IsNullOrEmpty(partition.DriveLetter)).Select(partition => partition.DriveLetter);
        private static bool DriveLetterEqual(HardDisk hardDisk, DirectoryInfo directory) => GetDriveLetters(hardDisk).Any(driveLetter => driveLetter == directory.GetDriveLetter());
        private static bool DriveLetterEqual(Partition partition, DirectoryInfo directory) => partition.DriveLetter == directory.GetDriveLetter();

        /// <summary>
        /// Serial number of the first disk that has a partition with the directory's drive letter;
        /// null if there is none.
        /// </summary>
        public string? GetSerialNoFor(DirectoryInfo directory) => hardDisks.Where(hardDisk => DriveLetterEqual(hardDisk, directory)).FirstOrDefault()?.SerialNo;
        public Partition? GetPartitionFor(DirectoryInfo directory) => hardDisks.Where(hardDisk => DriveLetterEqual(hardDisk, directory)).SelectMany(hardDisk => hardDisk.Partitions).Where(partition => DriveLetterEqual(partition, directory)).FirstOrDefault();

        internal static bool IsUsb(HardDisk hardDisk) => string.Equals(hardDisk.Type, "USB", StringComparison.OrdinalIgnoreCase);
        internal static bool NotUsb(HardDisk hardDisk) => !string.Equals(hardDisk.Type, "USB", StringComparison.OrdinalIgnoreCase);
        /// <summary>
        /// Returns null when the disk has zero or several non-empty drive letters.
        /// </summary>
        internal static string? GetFirstDriveLetterIfOnlyOne(HardDisk hardDisk)
        {
            var driveLetters = GetDriveLetters(hardDisk);            
            return driveLetters.Count() == 1 ? driveLetters.First() : null;
        }        
        /// <summary>
        /// False for a letter no known disk holds, so such a directory can still be remapped.
        /// </summary>
        private bool NotUsb(DirectoryInfo directory) => hardDisks.Where(NotUsb).Where(hardDisk => DriveLetterEqual(hardDisk, directory)).Any();        
    }
}
