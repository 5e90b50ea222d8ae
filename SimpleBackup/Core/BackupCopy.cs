/*
 * Builds a copy that holds only the files changed since the latest backup. Do takes that backup's
 * time as a cut-off and copies or re-stamps each source file written at or after it. It then
 * crawls the copy and deletes files older than the cut-off or whose source no longer exists. The
 * order matters, because the first pass sets fresh write times that let current files survive the
 * second.
 */
using SimpleBackup.Crawler;
using SimpleBackup.IO;
using System;
using System.IO;
using System.Linq;

namespace SimpleBackup.Core;

public class BackupCopy
{
    public BackupStatistics Statistics { get; } = new();

    private readonly BackupCopyLocation location;

    public BackupCopy(BackupCopyLocation location)
    {
        this.location = location;
    }

    public void Do()
    {
        Statistics.StartTime = DateTime.Now;
        // The first directory returned is taken as the latest backup, and its name gives the
        // cut-off time. With no backup directory the cut-off is null.
        DirectoryInfo? lastBackupDirectory = BackupSubDirectories.GetDirectories(location.TargetBase).FirstOrDefault();
        DateTime? newerThan = lastBackupDirectory != null ? BackupSubDirectories.GetDateTime(lastBackupDirectory.Name) : null;

        BackupFiles(newerThan);
        RemoveFilesNotUsedAnymore(newerThan);

        Statistics.StopTime = DateTime.Now;
    }

    private void BackupFiles(DateTime? newerThan)
    {
        FileCrawler crawler = new(location.Source);
        crawler.FileFound += (FileEventArgs fileEventArgs) =>
        {
            FileInfo sourceFile = fileEventArgs.File;

            // Files last written before the cut-off are skipped; with no cut-off every file is
            // copied.
            if (newerThan is { } lastBackupTime && !(sourceFile.LastWriteTime >= lastBackupTime))
            {
                return;
            }

            FileInfo targetFile = location.GetTargetFile(sourceFile);
            bool copied;
            if (targetFile.Exists)
            {
                // An existing copy keeps its content but gets the source's write time, which is at
                // or after the cut-off, so RemoveFilesNotUsedAnymore keeps it.
                targetFile.LastWriteTime = sourceFile.LastWriteTime;
                copied = false;
            }
            else
            {
                targetFile.Directory.CreateIfNotExists();
                sourceFile.CopyTo(targetFile.FullName);
                copied = true;
            }

            Statistics.BackedUp(new WriteFileResult(new FastFileInfo(sourceFile), new FastFileInfo(targetFile))
                { State = copied ? WriteFileResult.BackupState.Copied : WriteFileResult.BackupState.Backed });
        };

        crawler.DirectoryFound += _ => Statistics.DirectoryFound();
        crawler.ExceptionThrown += Statistics.Error;

        crawler.Start();
    }

    private void RemoveFilesNotUsedAnymore(DateTime? olderThan)
    {
        FileCrawler crawler = new(location.Target);
        crawler.FileFound += (FileEventArgs fileEventArgs) =>
        {
            FileInfo targetFile = fileEventArgs.File;
            FileInfo sourceFile = location.GetSourceFile(targetFile);

            // This reads as (cut-off set and copy older) or source missing, so a copy whose source
            // is gone is deleted even without a cut-off.
            if (olderThan is { } lastBackupTime && targetFile.LastWriteTime < lastBackupTime || !sourceFile.Exists)
            {
                targetFile.Delete();
            }
        };

        crawler.ExceptionThrown += Statistics.Error;

        crawler.Start();
    }
}
