/*
 * Rebuilds the settings workbook from backup log files. Each *.log file under 100 KiB is read and
 * split into one segment per finished backup. A segment that yields both a start line and JSON
 * statistics becomes a backup record, plus a disk when a mount line was found. Both are added only
 * if they are not already present, so rerunning over the same logs adds nothing new. Nothing is
 * read until Do enumerates.
 */
using System.Reflection;
using Newtonsoft.Json;
using SimpleBackup.Core;
using SimpleBackup.Util;
using Sofa.Log;

namespace SimpleBackup.Data;

internal class SettingsRestorer
{
    private static readonly ILogger log = LogManager.GetLogger(MethodBase.GetCurrentMethod()!.DeclaringType!.FullName);

    private readonly Database database;
    private readonly IEnumerable<FileInfo> logFiles;

    public static void RestoreFile(FileInfo settingsFileToRestore, DirectoryInfo logFilesDirectory) =>
        new SettingsRestorer(settingsFileToRestore, logFilesDirectory).Do();

    private SettingsRestorer(FileInfo settingsFileToRestore, DirectoryInfo logFilesDirectory)
    {
        database = new Database(settingsFileToRestore);
        // GetFiles runs now, but the size filter runs lazily during Do. Files of 102,400 bytes or
        // more are skipped.
        logFiles = logFilesDirectory.GetFiles("*.log")
                                    .Where(logFile => logFile.Length < 100 * 1024);
    }

    private void Do()
    {
        var logParts = logFiles.SelectMany(LogFileToLogParts);
        foreach (var logPart in logParts)
        {
            // Each record or disk that is added saves the workbook immediately.
            database.AddIfNotExists(logPart.BackupRecord);
            if (logPart.BackupHardDisk is not null)
            {
                database.AddIfNotExists(logPart.BackupHardDisk);
            }
        }
    }

    private static IEnumerable<LogPart> LogFileToLogParts(FileInfo logFile)
    {
        log.Info($"Restoring from {logFile.Name}");
        return LogTextToLogParts(File.ReadAllText(logFile.FullName));
    }

    internal static IEnumerable<LogPart> LogTextToLogParts(string logText)
    {
        // Each piece of text up to a "Backup done" marker is one backup. Text after the last
        // marker also forms a piece, which usually lacks statistics and so maps to null.
        return logText.Split("Backup done")
                      .Select(LogTextPartToLogPart)
                      .NotEmpty();
    }

    private static LogPart? LogTextPartToLogPart(string logTextPart)
    {
        BackupRecord? backupRecord = null;
        BackupStatistics? statistics = null;
        BackupHardDisk? backupHardDisk = null;

        // For example, "Tool: Mounting \Device\Harddisk1\Partition2 (serial number ABC) as drive"
        // gives tool "Tool", volume "Partition2" and serial "ABC". The greedy match takes the part
        // after the last backslash as the volume. An empty capture list means there was no match.
        new StringParser(logTextPart)
           .TakeRegex("(.*): Mounting \\\\Device\\\\.*\\\\(.*) \\(serial number (.*)\\) as drive",
                      values =>
                      {
                          var strings = values as string[] ?? values.ToArray();
                          if (strings.Any())
                              backupHardDisk = new()
                                               {
                                                   EncryptionTool = strings[0], 
                                                   SerialNo = strings[2], 
                                                   Volume = strings[1]
                                               };
                      })
           .TakeRegex("Backup started, SourceDirectory = (.*), TargetDirectory = (.*), TargetVolumeLabel = (.*)",
                      values =>
                      {
                          var strings = values as string[] ?? values.ToArray();
                          if (strings.Any())
                              backupRecord = new()
                                             {
                                                 SourceDirectory = new(strings[0]), 
                                                 TargetDirectory = new(strings[1]), 
                                                 TargetVolumeLabel = strings[2]
                                             };
                      })
           .TakeRegex("({.*})",
                      values =>
                      {
                          var strings = values as string[] ?? values.ToArray();
                          if (strings.Any())
                          {
                              try
                              {
                                  statistics = JsonConvert.DeserializeObject<BackupStatistics>(strings.Last());
                              }
                              catch (JsonReaderException) { }
                          }
                      });

        // The start line and the statistics are both required; the mounted disk is optional.
        if (backupRecord is null)
            return null;

        if (statistics is null)
            return null;

        backupRecord.UpdateWith(statistics);
        // UpdateWith runs first. StartTime falls back to the statistics' start time only if it is
        // still null afterwards.
        backupRecord.StartTime ??= statistics.StartTime;

        return new(backupRecord, backupHardDisk);
    }

    internal class LogPart
    {
        public BackupRecord BackupRecord { get; }
        public BackupHardDisk? BackupHardDisk { get; }

        public LogPart(BackupRecord backupRecord, BackupHardDisk? backupHardDisk)
        {
            BackupRecord = backupRecord;
            BackupHardDisk = backupHardDisk;
        }
    }
}
