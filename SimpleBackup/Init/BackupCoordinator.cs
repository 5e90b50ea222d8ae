/*
 * Prepares the settings directory and the log file, parses command-line options, runs a backup and
 * reports the result. The constructor must run first. It creates the settings directory, adds the
 * log file as a target when SimpleLogManager is active, and parses the options, clearing
 * NormalOperation on any OptionsException. Start passes the options to BackupStarter and prints
 * statistics for Normal and AdditionalOnly runs. It also turns the expected failure types into log
 * messages rather than letting them escape.
 */
using System;
using System.IO;
using System.Reflection;
using Sofa.CliArguments;
using Sofa.Log;
using SimpleBackup.Data;
using SimpleBackup.Encryption;
using SimpleBackup.IO;

namespace SimpleBackup.Init
{
    public class BackupCoordinator
    {
        public bool NormalOperation { get; private set; } = true;
        public CommandLineBackupOptions CommandLineBackupOptions { get; }

        private static readonly ILogger log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.FullName);
        /// <summary>
        /// This is always false here, so the catch filters in Start stay active and those
        /// exceptions are logged instead of propagating.
        /// </summary>
        private readonly bool throwExceptions = false;

        public BackupCoordinator(string[] args)
        {
            Settings.SettingsDirectory.CreateIfNotExists();

            if (LogManager.CurrentLogManager is SimpleLogManager simpleLogManager)
            {
                simpleLogManager.AddTarget(Settings.LogFile.FullName);
            }

            try
            {
                // When parsing fails this property stays null, and Start dereferences it, so
                // callers should check NormalOperation before calling Start.
                CommandLineBackupOptions = new CommandLineBackupOptions(args);
            }
            catch (Exception exception) when (exception is OptionsException)
            {
                NormalOperation = false;

                // OptionsExitException ends quietly without a log entry. Any other option error
                // has its message logged.
                if (exception is OptionsExitException)
                {
                    return;
                }

                log.Error(exception.Message);
            }
        }

        public void Start(Status status, Action beforeStartingBackup)
        {
            log.Info(ApplicationInfo.NameVersion);

            try
            {
                new BackupStarter(status, throwExceptions) { BeforeStartingBackup = beforeStartingBackup }
                    .Start(CommandLineBackupOptions);

                // Statistics are logged only for these two operations. Any other operation ends
                // without a summary.
                switch (CommandLineBackupOptions.BackupOperation)
                {
                    case BackupOperation.Normal:
                    case BackupOperation.AdditionalOnly:
                        ShowStatistics(status);
                        break;
                }
            }
            catch (VolumeNotFoundException exception) when (!throwExceptions)
            {
                // Explains that the volume is missing and where the settings file lives. It then
                // lists model and serial number of each attached disk so the user can enter them
                // there.
                log.Error("");
                log.Error(exception.Message);
                log.Error("Write serial number of the attached device and the volume to be used to\nthe settings file (database).");
                log.Error("");
                log.Error("Settings file:");
                log.Error(Settings.SettingsFile.FullName);
                log.Error("");

                foreach (var hardDisk in HardDisks.Enumerate())
                {
                    log.Error(hardDisk.Model + ", " + hardDisk.SerialNo);
                }
            }
            catch (Exception exception) when (!throwExceptions && exception is ArgumentException or IOException or UnauthorizedAccessException or AnotherBackupInProgressException)
            {
                // Frame 0 of the exception's own trace is the method that threw, and its type and
                // name are joined as Namespace.Class.Method for the message.
                var method = new System.Diagnostics.StackTrace(exception).GetFrame(0).GetMethod();
                var methodName = method.DeclaringType.FullName + "." + method.Name;

                log.Error("");
                log.Error($"{exception.GetType()} in {methodName}:\n{exception.Message}");
            }
        }

        /// <summary>
        /// Sums the run's status and logs file counts, megabytes, error count and duration. For
        /// example, 500 MBytes in 250 s logs 2.000 MBytes/s. The rate is skipped for a zero
        /// duration, where the division would give infinity.
        /// </summary>
        private static void ShowStatistics(Status status)
        {
            var statusSum = new StatusSum(status);

            log.Info("Statistics:");
            log.Info($"- {statusSum.NoOfFiles:n0} files (new/existing {statusSum.NoOfNewFiles:n0}/{statusSum.NoOfExistingFiles:n0})");
            log.Info($"- {statusSum.MBytesBackedUp:n3} MBytes");

            if (statusSum.Duration.TotalSeconds > 0)
            {
                log.Info($"- {statusSum.MBytesBackedUp / statusSum.Duration.TotalSeconds:n3} MBytes/s");
            }

            log.Info($"- {statusSum.NoOfErrors:n0} errors");
            log.Info($"{statusSum.Duration:hh\\:mm\\:ss}");

            log.Info($"{StatusSum.ToGBytes(status.DiskSizeBytes):n0} GBytes on disk");
            log.Info($"{StatusSum.ToGBytes(status.DiskUsedBytes):n0} GBytes used");
            log.Info($"{StatusSum.ToGBytes(statusSum.NewBytesBackedUp):n3} GBytes new");
        }
    }
}
