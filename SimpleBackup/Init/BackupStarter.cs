/*
 * Runs one backup invocation from command-line options. Start first copies the settings file,
 * opens the database and picks a runner that executes work either directly or under other user
 * credentials. It then either prepares a target directory, restores settings, or runs a normal,
 * additional-only or remove operation. A normal backup resolves the target locations, takes a
 * cycle token, builds and validates every Backup, checks the target disk, then runs each backup
 * while recording its progress in the database. Progress figures go into the shared Status object
 * throughout.
 */
using Sofa.Log;
using SimpleBackup.Core;
using SimpleBackup.Data;
using SimpleBackup.Encryption;
using SimpleBackup.IO;
using SimpleBackup.Users;
using SimpleBackup.Util;
using SimpleImpersonation;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace SimpleBackup.Init;

class BackupStarter {

    private static readonly ILogger log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType.FullName);

    /// <summary>
    /// Called in NormalBackup and AdditionalBackup after all checks have passed and just before the
    /// first backup or copy runs; the empty default delegate lets callers leave it unset.
    /// </summary>
    public Action BeforeStartingBackup { get; set; } = delegate { };

    /// <summary>
    /// Receives the statistics list, the current statistics and the disk size and usage figures;
    /// its cancellation token is passed to each normal backup.
    /// </summary>
    private readonly Status status;
    /// <summary>
    /// Copied into every BackupOptions built in InitBackups.
    /// </summary>
    private readonly bool throwExceptions;

    public BackupStarter(Status status, bool throwExceptions) {
        this.status = status;
        this.throwExceptions = throwExceptions;
    }

    /// <summary>
    /// The settings file is copied before the database is opened on it. The preparation and restore
    /// steps come before any backup work, and any of these steps may mount a volume.
    /// </summary>
    public void Start(CommandLineBackupOptions options) {
        BackupSettingsFile();

        Database database = new(Settings.SettingsFile);

        EncryptionHelper encryption = new(database) {
            AutoDetectEncryptedVolume = options.AutoDetectEncryptedVolume,
            EncryptedVolume = options.EncryptedVolume
        };

        using IUserRunner userRunner = GetUserRunner(options.UserCredentials);

        // The try block makes UnmountOnDemand run on every exit, including the early returns below
        // and any exception.
        try {

            // Preparing a target directory and restoring settings are standalone actions: when
            // either one runs it returns true, and no backup operation follows.
            if (PrepareTargetDirectoryBaseBase(options, encryption)) {
                return;
            }

            if (RestoreSettingsFile(options)) {
                return;
            }

            if (options.BackupOperation == BackupOperation.Normal) {
                NormalBackup(options, database, encryption, userRunner);
            } else if (options.BackupOperation == BackupOperation.AdditionalOnly) {
                AdditionalBackup(options, encryption, userRunner);
            } else if (options.BackupOperation == BackupOperation.Remove) {
                RemoveBackup(database, encryption, userRunner);
            } else {
                throw new ArgumentException($"Unknown {nameof(BackupOperation)}: {options.BackupOperation}");
            }

        } finally {
            encryption.UnmountOnDemand();
        }
    }

    /// <summary>
    /// Parses the property's string form as a long. A missing property or a non-numeric value both
    /// give -1; for example, "1234" gives 1234 and "abc" gives -1.
    /// </summary>
    internal static long GetLongPropertyValue(BackupRecord backupRecord, string propertyName) {
        if (long.TryParse(backupRecord.GetPropertyValue(propertyName)?.ToString(), out long value)) {
            return value;
        } else {
            return -1;
        }
    }

    /// <summary>
    /// The copy is skipped when a backup already exists with the same last-write time; CopyTo with
    /// overwrite true replaces an older copy. Nothing happens if the settings file is missing.
    /// </summary>
    private static void BackupSettingsFile() {
        if (!Settings.SettingsFile.Exists) return;

        if (!Settings.SettingsFileBackup.Exists || Settings.SettingsFile.LastWriteTime != Settings.SettingsFileBackup.LastWriteTime) {
            Settings.SettingsFile.CopyTo(Settings.SettingsFileBackup.FullName, true);
        }
    }

    private void NormalBackup(CommandLineBackupOptions options, Database database, EncryptionHelper encryption, IUserRunner userRunner) {
        BackupDrive backupDrive = new(database.KnownBackupHardDisks());

        BackupLocation[] backupLocations = GetBackupLocations(options, backupDrive, encryption);
        // Runs before the token is taken, so a token left by another run is detected before this
        // run writes its own.
        BackupCycles.AssertNoOtherBackupInProgress(backupLocations);

        using IDisposable _ = BackupCycles.GetToken(backupLocations);

        // ToArray drives the lazy InitBackups iterator to its end, so its combined read-access and
        // rights exception is thrown before any disk check or backup starts.
        Backup[] backups = InitBackups(backupLocations, options, encryption, database, userRunner).ToArray();

        // Only the first location's drive is checked for availability, while every location is
        // checked for NTFS.
        CheckTargetDiskAvailable(backupLocations);
        CheckTargetDiskNtfs(backupLocations);

        // Disk size and usage come from the first location's drive only.
        InitDiskData(backupLocations.First().TargetBase);

        BeforeStartingBackup();

        foreach (Backup backup in backups) {

            // A null serial number is skipped by AddBackupDiskToDatabase.
            AddBackupDiskToDatabase(backupDrive.GetSerialNoFor(backup.BackupLocation.Backup), database);

            BackupRecord backupRecord = BackupRecord.CreateFrom(backup);
            // The record is added before the backup runs so that the periodic updates have an
            // existing record to update.
            database.Add(backupRecord);

            status.CurrentStatistics = backup.Statistics;
            CancellationTokenSource cancellationTokenSource = new();
            // Every 10 seconds the running statistics are written to the record. Errors there are
            // only logged, so a failed update does not stop the backup.
            PeriodicTask.Run(TimeSpan.FromSeconds(10), cancellationTokenSource.Token, () => UpdateDatabaseBackupRecord(throwExceptions: false));

            try {
                userRunner.Run(() => backup.Do(status.CancellationToken));
            } catch {
                cancellationTokenSource.Cancel();
                throw;
            }

            void UpdateDatabaseBackupRecord(bool throwExceptions) {
                try {
                    backupRecord.UpdateWith(backup.Statistics);
                    database.Update(backupRecord);
                } catch (Exception e) when (!throwExceptions) {
                    log.Error(e.Message);
                }
            }

            // Makes the estimates equal the actual counts once this backup has finished
            // successfully.
            SetEstimatedToActualValues(status.CurrentStatistics);
            status.CurrentStatistics = null;

            // Stops the periodic task before the final update, so the final update is not
            // interleaved with a periodic one.
            cancellationTokenSource.Cancel();

            // The final update passes true, so a database failure here propagates instead of only
            // being logged.
            UpdateDatabaseBackupRecord(true);
        }
    }

    private static void AddBackupDiskToDatabase(string serialNo, Database database) {
        if (serialNo == null) return;
        database.AddIfNotExists(new BackupHardDisk() { SerialNo = serialNo });
    }

    private static BackupLocation[] GetBackupLocations(CommandLineBackupOptions options, BackupDrive backupDrive, EncryptionHelper encryption) {
        BackupLocation[] backupLocations;
        // Drive letters are adjusted only when encryption is not used and AdjustDriveLetter is
        // anything other than false.
        if (encryption.UseEncryption || options.AdjustDriveLetter == false) {
            backupLocations = BackupLocations.From(options).ToArray();
        } else {
            backupLocations = BackupLocations.From(options).Select(backupLocation => {
                BackupLocation adjustedBackupLocation = backupDrive.AdjustDriveLetter(backupLocation);
                // A changed target is logged so the substitution shows up in the log.
                if (adjustedBackupLocation != backupLocation) {
                    log.Info($"Backup target adjusted: {backupLocation.Backup} -> {adjustedBackupLocation.Backup}");
                }
                return adjustedBackupLocation;
            }).ToArray();
        }

        return backupLocations;
    }

    /// <summary>
    /// Pairs the local backup locations read from the default source-target file with the locations
    /// from the options to form copy locations. This path takes no cycle token and runs no NTFS or
    /// rights checks.
    /// </summary>
    private void AdditionalBackup(CommandLineBackupOptions options, EncryptionHelper encryption, IUserRunner userRunner) {
        IEnumerable<BackupLocation> localBackupLocations = new SourceTargetPairFileReader(Settings.SourceTargetPairFileDefault).GetSections().ToLocalBackupLocations();
        IEnumerable<BackupLocation> backupLocations = BackupLocations.From(options);
        IEnumerable<BackupCopyLocation> backupCopyLocations = BackupCopyLocations.From(localBackupLocations, backupLocations);

        encryption.MountOnDemand(backupLocations.First().TargetBase.GetDriveLetter());

        CheckTargetDiskAvailable(backupLocations);

        InitDiskData(backupLocations.First().TargetBase);

        BeforeStartingBackup();

        // Copy locations whose source does not exist are skipped silently.
        foreach (BackupCopyLocation backupCopyLocation in backupCopyLocations.Where(copyLocation => copyLocation.Source.Exists)) {

            BackupCopy backupCopy = new(backupCopyLocation);
            status.StatisticsList.Add(backupCopy.Statistics);

            status.CurrentStatistics = backupCopy.Statistics;
            userRunner.Run(backupCopy.Do);
            SetEstimatedToActualValues(status.CurrentStatistics);
        }
        // Reset once after the loop rather than after each copy; an exception in a copy leaves it
        // set.
        status.CurrentStatistics = null;
    }

    private static void RemoveBackup(Database database, EncryptionHelper encryption, IUserRunner userRunner) {

        // Only the first record marked for removal decides which drive is mounted.
        DirectoryInfo anyTargetDirectory = database.BackupRecords.Where(HasRemoveLabel).FirstOrDefault()?.TargetDirectory;

        if (anyTargetDirectory != null) {
            encryption.MountOnDemand(anyTargetDirectory.GetDriveLetter());
        }

        // Records are collected here and removed in the finally block. That way, records whose
        // directories were already deleted are dropped from the database even if a later deletion
        // throws.
        List<BackupRecord> backupRecordsToRemove = new();

        try {

            bool backupDataFound = false;

            foreach (BackupRecord backupRecord in database.BackupRecords.Where(HasRemoveLabel)) {

                backupDataFound = true;

                userRunner.Run(() => {
                    // A record without StartTime is logged and skipped, because the subdirectory
                    // name is derived from it.
                    if (backupRecord.StartTime == null) {
                        log.Error($"{backupRecord.TargetVolumeLabel}, {backupRecord.SourceDirectory.FullName}: " +
                            $"{nameof(backupRecord.StartTime)} missing");
                        return;
                    }
                    DirectoryInfo directoryToRemove = backupRecord.TargetDirectory.SubDirectory(
                        BackupSubDirectories.GetSubdirectoryName(backupRecord.StartTime.Value));
                    if (directoryToRemove.Exists) {
                        log.Info("Remove backup: " + directoryToRemove.FullName);
                        DirectoryDeleter directoryDeleter = new(directoryToRemove);
                        // Only a fully successful deletion removes the record; a partial deletion
                        // keeps the record and logs the pass and fail counts.
                        if (directoryDeleter.Success) {
                            backupRecordsToRemove.Add(backupRecord);
                        } else {
                            log.Error($"files/directories: {directoryDeleter.FilesPassed}/{directoryDeleter.DirectoriesPassed} removed, {directoryDeleter.FilesFailed}/{directoryDeleter.DirectoriesFailed} not removed " +
                                $"due to exceptions");
                        }
                    } else {
                        log.Error($"{directoryToRemove} not found");
                    }
                });
            }

            if (!backupDataFound) {
                log.Info("No backup data found to remove.");
            }
        } finally {
            foreach (BackupRecord backupRecord in backupRecordsToRemove) {
                database.Remove(backupRecord);
            }
        }
    }

    /// <summary>
    /// Matches "remove" regardless of case, so "Remove" qualifies; a missing property does not.
    /// </summary>
    private static bool HasRemoveLabel(BackupRecord backupRecord) {
        object propertyValue = backupRecord.GetPropertyValue("BackupOperation");
        return propertyValue != null && string.Equals(propertyValue.ToString(), "remove", StringComparison.InvariantCultureIgnoreCase);
    }

    /// <summary>
    /// Skipped when simulating or when no directory is given. Credentials are required because the
    /// rights are set for that user. Owner is not applied, and recursion follows the option.
    /// Returns true so that Start stops afterwards.
    /// </summary>
    private static bool PrepareTargetDirectoryBaseBase(CommandLineBackupOptions options, EncryptionHelper encryption) {
        if (options.Simulate) {
            return false;
        }
        if (options.PrepareTargetDirectoryBaseBase == null) {
            return false;
        }
        if (options.UserCredentials == null) {
            throw new ArgumentException($"Target directory cannot be initialized without user settings (parameter -u)");
        }
        DirectoryInfo directory = new(options.PrepareTargetDirectoryBaseBase);
        encryption.MountOnDemand(directory.GetDriveLetter());
        FileSystemRightsHelper.PrepareTargetDirectoryRights(directory, options.UserCredentials, options.PrepareTargetDirectoryRecursively, applyOwner: false);
        return true;
    }

    /// <summary>
    /// Skipped when simulating or when RestoreSettings is false. The source is the given file or,
    /// if none is given, the settings file itself, restored into that file's directory.
    /// </summary>
    private static bool RestoreSettingsFile(CommandLineBackupOptions options) {
        if (options.Simulate) {
            return false;
        }
        if (options.RestoreSettings is false) {
            return false;
        }
        FileInfo backupSettingsFile = options.RestoreSettingsFile == null ? Settings.SettingsFile : new FileInfo(options.RestoreSettingsFile);
        SettingsRestorer.RestoreFile(backupSettingsFile, backupSettingsFile.Directory);
        return true;
    }

    /// <summary>
    /// Without credentials, work runs directly. With credentials, an impersonating runner is built,
    /// and an ImpersonationException is rethrown as an ArgumentException with the same message.
    /// </summary>
    private static IUserRunner GetUserRunner(UserCredentials2 userCredentials) {
        IUserRunner userRunner;
        try {
            if (userCredentials == null) {
                userRunner = new NormalRunner();
            } else {
                // pre-load assemblies required by worker thread
                _ = Assembly.Load("Sofa.Log");
                _ = Assembly.Load("Newtonsoft.Json");
                // Set before the runner is created, so the static credentials are already in place
                // when the runner starts.
                OtherUserProcess.OtherUserCredentials = userCredentials;
                userRunner = ImpersonatedRunner.FromOptionsString(userCredentials);
            }
        } catch (ImpersonationException ex) {
            throw new ArgumentException(ex.Message);
        }
        return userRunner;
    }

    private static void CheckTargetDiskAvailable(IEnumerable<BackupLocation> backupLocations) {
        // Root.Name is the drive root, for example "E:\"; Directory.Exists on it is false when the
        // drive is not present.
        string targetDriveName = backupLocations.First().TargetBase.Root.Name;
        if (!Directory.Exists(targetDriveName)) {
            throw new IOException($"Target drive {targetDriveName} not available.");
        }
    }

    private static void CheckTargetDiskNtfs(IEnumerable<BackupLocation> backupLocations) {
        foreach (BackupLocation backupLocation in backupLocations) {
            // If no logical disk matches the drive letter, fileSystem is null and the check below
            // throws. The comparison with "NTFS" is case-sensitive.
            string fileSystem = LogicalDisks.Enumerate().Where(logicalDisk => string.Equals(logicalDisk.DriveLetter, backupLocation.Backup.GetDriveLetter(),
                StringComparison.OrdinalIgnoreCase)).FirstOrDefault()?.FileSystem;
            if (fileSystem != "NTFS") {
                throw new IOException($"NTFS required for '{backupLocation.Backup.FullName}'.");
            }
        }
    }

    private void InitDiskData(DirectoryInfo targetDirectoryBase) {
        // Matched on the root name ignoring case; when no drive matches, both figures become -1.
        DriveInfo driveInfo = DriveInfo.GetDrives().FirstOrDefault(drive => string.Equals(drive.Name, targetDirectoryBase.Root.Name, StringComparison.OrdinalIgnoreCase));
        status.DiskSizeBytes = driveInfo?.TotalSize ?? -1;
        // Used bytes are total minus free, for example 500 GB total with 200 GB free gives 300 GB.
        // The null-lifted subtraction yields null when no drive was found, and that null becomes
        // -1.
        status.DiskUsedBytes = driveInfo?.TotalSize - driveInfo?.TotalFreeSpace ?? -1;
    }

    /// <summary>
    /// Lazy iterator: each location is mounted, a Backup is built and checked, estimates are set
    /// and its statistics are registered as it is yielded. Failed checks are only collected, so
    /// that every problem is reported together.
    /// </summary>
    private IEnumerable<Backup> InitBackups(IEnumerable<BackupLocation> backupLocations, CommandLineBackupOptions options, EncryptionHelper encryption, Database database, IUserRunner userRunner) {
        List<string> missingReadAccess = new();
        List<string> targetDirectoryRightsNotAsExpected = new();
        foreach (BackupLocation backupLocation in backupLocations) {
            encryption.MountOnDemand(backupLocation.TargetBase.GetDriveLetter());
            BackupOptions backupOptions = new() {
                ThrowExceptions = throwExceptions,
                ApplyRestrictions = true,
                IgnoreFileListV1 = options.IgnoreFileListV1,
                StatisticsOnConsoleNoOfFiles = options.StatisticsOnConsoleNoOfFiles,
                StatisticsOnConsoleKey = true,
                Simulate = options.Simulate
            };
            Backup backup = new(backupLocation, backupOptions);
            if (backup.ReadAccessSourceDirectoryAvailable() == false) {
                missingReadAccess.Add(backup.BackupLocation.Source.FullName);
            }
            SetEstimatedNoOfFiles(database, backup);
            status.StatisticsList.Add(backup.Statistics);
            // Rights are set and checked only when the option asks for it and the run is not a
            // simulation.
            if (options.CheckFileAccessRights && !options.Simulate) {
                SetTargetDirectoryRights(userRunner, options, backupLocation);
                CheckTargetDirectoryRights(userRunner, targetDirectoryRightsNotAsExpected, backupLocation);
            }
            yield return backup;
        }
        // Reached only when the caller enumerates past the last backup; the ToArray in
        // NormalBackup does that.
        ThrowIOExceptionIfAnyMessages(missingReadAccess, targetDirectoryRightsNotAsExpected);
    }

    private static void SetEstimatedNoOfFiles(Database database, Backup backup) {
        // Takes the latest record for the same source that has a positive file count.
        // BytesBackedUp from that record may still be -1 if the property is missing or unparsable.
        BackupRecord lastBackupRecord = database.BackupRecords
            .LastOrDefault(lastBackupRecord => lastBackupRecord.SourceDirectory.EqualTo(backup.BackupLocation.Source) && GetLongPropertyValue(lastBackupRecord, "NoOfFiles") > 0);
        if (lastBackupRecord != null) {
            backup.Statistics.NoOfFilesEstimated = GetLongPropertyValue(lastBackupRecord, "NoOfFiles");
            backup.Statistics.BytesBackedUpEstimated = GetLongPropertyValue(lastBackupRecord, "BytesBackedUp");
        }
    }

    private static void SetEstimatedToActualValues(BackupStatistics statistics) {
        statistics.NoOfFilesEstimated = statistics.NoOfFiles;
        statistics.BytesBackedUpEstimated = statistics.BytesBackedUp;
    }

    private static void SetTargetDirectoryRights(IUserRunner userRunner, CommandLineBackupOptions options, BackupLocation backupLocation) {
        userRunner.Run(() => {
            // Rights, including the owner, are applied only to an empty backup directory, so one
            // that already holds data keeps its rights.
            if (backupLocation.Backup.IsEmpty()) {
                FileSystemRightsHelper.PrepareTargetDirectoryRights(backupLocation.Backup, options.UserCredentials, recursive: false, applyOwner: true);
            }
        });
    }

    private static void CheckTargetDirectoryRights(IUserRunner userRunner, List<string> targetDirectoryRightsNotAsExpected, BackupLocation backupLocation) {
        userRunner.Run(() => {
            // The target base is created first so that there is a directory whose rights can be
            // checked.
            backupLocation.TargetBase.CreateIfNotExists();
            FileSystemRightsHelper.CheckTargetDirectoryRightsResult result = FileSystemRightsHelper.CheckTargetDirectoryRights(backupLocation.TargetBase);
            if (!result.RightsAsExpected) {
                // Builds a block of lines: the path, "- expected:" and "- actual:" each followed
                // by "  - " rule lines, then an empty line as a separator.
                targetDirectoryRightsNotAsExpected.Add(backupLocation.TargetBase.FullName);
                WriteRules("expected:", result.ExpectedRules);
                WriteRules("actual:", result.ActualRules);
                targetDirectoryRightsNotAsExpected.Add("");
            }
        });

        void WriteRules(string title, IEnumerable<string> lines) {
            targetDirectoryRightsNotAsExpected.Add("- " + title);
            foreach (string line in lines) {
                targetDirectoryRightsNotAsExpected.Add("  - " + line);
            }
        }
    }

    /// <summary>
    /// Joins all collected problems into one IOException. The hints about the options are added
    /// only for rights problems.
    /// </summary>
    private static void ThrowIOExceptionIfAnyMessages(IEnumerable<string> missingReadAccess, IEnumerable<string> targetDirectoryRightsNotAsExpected) {
        List<string> messages = new();
        if (missingReadAccess.Any()) {
            messages.Add("Read access missing for these source directories:" + Environment.NewLine + string.Join(Environment.NewLine, missingReadAccess));
        }
        if (targetDirectoryRightsNotAsExpected.Any()) {
            messages.Add("File access rights not as expected for these target directories:" + Environment.NewLine + Environment.NewLine
                + string.Join(Environment.NewLine, targetDirectoryRightsNotAsExpected));
            messages.Add("Use the command line option --no-rights-check if you still want to start the backup process.");
            messages.Add("Or you may set the expected rights with the option -i.");
        }
        if (messages.Any()) {
            throw new IOException(string.Join(Environment.NewLine, messages));
        }
    }
}
