/*
 * Runs one backup pass from a source directory into a new target directory for the run's start
 * time. The constructor collects the earlier backup directories once. It picks read-only file
 * access for a simulation and read-write access otherwise. Do starts a file crawler whose events
 * drive the work: excluded directories are pruned, and each kept directory gets a target
 * directory. Each kept file is written, through its file process if one applies, then added to the
 * file list, counted and optionally restricted. The earlier backup directories go to the writer
 * and to restrictions as history.
 */
using SimpleBackup.Crawler;
using SimpleBackup.FileFilter;
using SimpleBackup.IO;
using SimpleBackup.IO.FileDirect;
using SimpleBackup.Util;
using SimpleImpersonation;
using Sofa.Log;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Threading;
using Console = System.Console;
using Directory = System.IO.Directory;
using FileSystemRights = System.Security.AccessControl.FileSystemRights;

namespace SimpleBackup.Core;

public class Backup
{
    public IFileAccess FileAccess { get; }
    public BackupLocation BackupLocation { get; }
    public BackupStatistics Statistics { get; } = new();
    public string TargetVolumeLabel { get; }

    private readonly CallTracker doCallTracker = new();

    private readonly BackupOptions options;

    private readonly Restrictions restrictions;
    private readonly IEnumerable<DirectoryInfo> previousBackupDirectories;

    private static readonly ILogger log = LogManager.GetLogger(MethodBase.GetCurrentMethod()!.DeclaringType!.FullName);

    private BackupWriter backupWriter;

    private FileListWriter? backupFileListWriter;

    /// <summary>
    /// Ctor
    /// </summary>
    public Backup(BackupLocation backupLocation, BackupOptions options)
    {
        BackupLocation = backupLocation;
        Statistics.BackupLocation = backupLocation;
        this.options = options;

        TargetVolumeLabel = DriveInfo2.GetDriveLabel(BackupLocation.TargetBase.Root.Name);

        // ToArray makes the version check run once, here. With IgnoreFileListV1 set, a directory
        // whose file list version is below 2, or whose file list throws an IOException, is left
        // out of the history.
        previousBackupDirectories = BackupSubDirectories
            .GetDirectories(BackupLocation.TargetBase)
                .Where(backupDirectory =>
                {
                    if (options.IgnoreFileListV1)
                    {
                        try
                        {
                            return FileListReader.GetFileListVersion(backupDirectory) >= 2;
                        }
                        catch (IOException)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return true;
                    }
                })
            .ToArray();

        // A simulation uses read-only access. Otherwise SetAccessRights chooses whether target
        // directory rights are set for the backup location or left unchanged.
        FileAccess = !options.Simulate
            ? options.SetAccessRights 
                ? new FileAccessReadWrite(new TargetDirectoryRights(backupLocation.Backup))
                : new FileAccessReadWrite(TargetDirectoryRights.DoNotChange)
            : new FileAccessReadOnly();

        restrictions = new Restrictions(backupLocation.Source, FileAccess);

        if (options.Simulate)
        {
            Statistics.Simulation = "Simulation";
        }
    }

    public bool ReadAccessSourceDirectoryAvailable()
    {
        // Checks the source directory, then only its first file and first subdirectory as samples.
        // A missing sample, as in an empty directory, counts as readable through the ?? true
        // fallbacks.
        if (!CurrentUserHasReadAccessToDirectory(BackupLocation.Source)) return false;
        if (!CurrentUserHasReadAccessToFile(BackupLocation.Source.GetFiles().FirstOrDefault())) return false;
        if (!CurrentUserHasReadAccessToDirectory(BackupLocation.Source.GetDirectories().FirstOrDefault())) return false;

        return true;

        static bool CurrentUserHasReadAccessToDirectory(DirectoryInfo directory) =>
            directory?.CurrentUserHasReadAccess() ?? true;

        static bool CurrentUserHasReadAccessToFile(FileInfo file) =>
            file?.CurrentUserHasReadAccess() ?? true;
    }

    /// <summary>
    /// Start backup
    /// </summary>
    public void Do(CancellationToken cancellationToken)
    {
        // Do runs once per instance, because the statistics, the writer and the file list belong
        // to a single run.
        doCallTracker.AssertCalledOnlyOnce();

        previousBackupDirectories.CheckReadWriteAccess();

        // An explicit start time from the options wins. The same value is passed to BackupWriter
        // and becomes the statistics start time.
        DateTime backupDateTime = options.StartTime ?? BackupSubDirectories.Now;

        backupWriter = new BackupWriter(
            BackupLocation,
            previousBackupDirectories, 
            backupDateTime,
            FileAccess);
        
        log.Info($"Backup started, SourceDirectory = {BackupLocation.Source.FullName}, " +
            $"TargetDirectory = {backupWriter.TargetDirectory.FullName}, " +
            $"TargetVolumeLabel = {TargetVolumeLabel}");

        backupFileListWriter = new FileListWriter(backupWriter.TargetDirectory, options.Simulate);

        FileCrawler crawler = new(BackupLocation.Source, cancellationToken);

        crawler.DirectoryFound += Crawler_DirFound;
        crawler.FileFound += Crawler_FileFound;
        crawler.ExceptionThrown += Crawler_ExceptionThrown;
        crawler.ThrowExceptions = options.ThrowExceptions;
        Statistics.StartTime = backupDateTime;

        // The finally block closes the file list even when the crawl throws, as it can when
        // ThrowExceptions is set. In that case StopTime and the final log lines are skipped.
        try
        {
            crawler.Start();
        }
        finally
        {
            backupFileListWriter.Close();
        }

        Statistics.StopTime = DateTime.Now;

        log.Info(Statistics.ToString());
        log.Info("Backup done");
    }

    private void UpdateStatistics(WriteFileResult writeFileResult)
    {
        Statistics.BackedUp(writeFileResult);
        log.Debug(writeFileResult.ToString());
    }

    private void Crawler_DirFound(DirEventArgs dirEventArgs)
    {
        DirectoryInfo dir = dirEventArgs.Directory;
        log.Debug($"DirFound: {dir}");

        if (restrictions.Excluded(dir))
        {
            // DoNotCrawl makes the crawler skip this directory's files and subdirectories, so
            // nothing below an excluded directory is backed up.
            dirEventArgs.DoNotCrawl();
            Statistics.ExcludedDirectoryFound();
            log.Debug($"Exclude directory: {dirEventArgs.Directory}");
        }
        else
        {
            Statistics.DirectoryFound();
            backupWriter.CreateTargetDirectoryFor(dirEventArgs.Directory);
        }
    }

    private void Crawler_FileFound(FileEventArgs fileEventArgs)
    {
        FileInfo sourceFile = fileEventArgs.File;

        log.Debug($"FileFound: {fileEventArgs.File}");
        SleepModeControl.TellTheOsSystemIsRequired();

        // Logs statistics whenever NoOfFiles is a multiple of StatisticsOnConsoleNoOfFiles; with
        // 1000 that is at 1000, 2000 and so on. A value of 0 turns this off and, through the first
        // check, avoids a division by zero.
        if (options.StatisticsOnConsoleNoOfFiles > 0 && 
            Statistics.NoOfFiles % options.StatisticsOnConsoleNoOfFiles == 0)
        {
            log.Info(Statistics.ToString());
        }
        else if (options.StatisticsOnConsoleKey && Console.KeyAvailable)
        {
            // Reading the pressed key consumes it, so the next file does not log again for the
            // same press.
            Console.ReadKey();
            log.Info(Statistics.ToString());
        }

        // Excluded files are only logged; they are not written, listed or passed to statistics.
        if (restrictions.Excluded(sourceFile))
        {
            log.Debug($"Exclude file: {sourceFile}");

        }
        else
        {
            string relativeTargetDirectory = PathLib.GetRelativeDirectory(BackupLocation.Source, sourceFile);
            WriteFileResult writeFileResult = WriteFile(sourceFile, relativeTargetDirectory);
            FastFileInfo targetFile = writeFileResult.TargetFile;

            // The file list gets the target that the write produced, before statistics and any
            // restriction see it.
            backupFileListWriter.Write(targetFile);

            UpdateStatistics(writeFileResult);

            // handle restricted...
            if (options.ApplyRestrictions && restrictions.Restricted(fileEventArgs.File))
            {
                // The restriction runs after the write so that it covers the new target along with
                // the earlier backup directories.
                Restriction restriction = restrictions.GetRestriction(fileEventArgs.File);
                log.Debug($"Restrict: {restriction.StatementString} - {fileEventArgs.File}");
                FileAccess.ApplyRestriction(restriction,
                    new BackupFiles(sourceFile.Name, targetFile.FileInfo, backupWriter.TargetDirectory, previousBackupDirectories));
                Statistics.Restricted();
            }
        }
    }

    private WriteFileResult WriteFile(FileInfo sourceFile, string relativeTargetDirectory)
    {
        WriteFileResult writeFileResult;
        // Files matched by a file process are written by that process. The others are hashed here
        // and written directly, with their length and hash carried in FastFileInfo.
        if (restrictions.ToBeProcessed(sourceFile))
        {
            log.Debug($"Process file: {sourceFile}");
            FileProcess fileProcess = restrictions.GetFileProcess(sourceFile);
            writeFileResult = fileProcess.ProcessAndWriteFile(sourceFile, relativeTargetDirectory, backupWriter);
        }
        else
        {
            FastFileInfo fastSourceFile = new(sourceFile, sourceFile.Length, sourceFile.FileHashCode());
            writeFileResult = backupWriter.WriteFile(fastSourceFile, relativeTargetDirectory);
        }

        return writeFileResult;
    }

    private void Crawler_ExceptionThrown(ExceptionEventArgs exceptionEventArgs)
    {
        // LogString holds the path, the exception type with its message, and the stack trace as
        // separate lines; they are joined into one log entry.
        string errorString = string.Join(Environment.NewLine, new FileCrawlError(exceptionEventArgs).LogString);
        log.Error("ExceptionThrown: " + errorString);
        Statistics.Error(exceptionEventArgs);
    }
}
