/*
 * Backs up files like its base Committer, but also queues each successful copy with its commit
 * time. A periodic task, started in the constructor, removes queue entries older than the
 * configured delay; if the source file has disappeared by then, it deletes the backup copy. A file
 * that is backed up and then removed within the delay window therefore leaves no copy behind.
 * Dispose cancels the periodic task before base disposal.
 */
using SimpleBackup.Core;
using SimpleBackup.Util;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using static SimpleBackup.Core.AdditionalBackup;

namespace SimpleBackup.Commands.AutoCommit
{
    public class TentativeCommitter : Committer
    {
        private readonly CancellationTokenSource cancelToken = new CancellationTokenSource();
        private readonly ConcurrentQueue<CommittedFile> committedFiles = new ConcurrentQueue<CommittedFile>();
        private TimeSpan timeToFinalCommit;

        public TentativeCommitter(BackupLocation backupLocation)
            : this(backupLocation, TimeSpan.FromSeconds(1), TimeSpan.FromMinutes(1))
        {
        }

        /// <summary>
        /// Tests set this to return DateTime.MaxValue, so queued entries never expire.
        /// </summary>
        private Func<DateTime> GetCommitTime { get; set; } = () => DateTime.Now;

        public TentativeCommitter(BackupLocation backupLocation, TimeSpan taskPeriod, TimeSpan timeToFinalCommit)
            : base(backupLocation)
        {
            PeriodicTask.Run(taskPeriod, cancelToken.Token, FinalCommitFiles);
            this.timeToFinalCommit = timeToFinalCommit;
        }

        private void FinalCommitFiles()
        {
            // Peeking first means the oldest entry is dequeued only once it has expired. The loop
            // stops at the first entry that is not yet old enough and leaves it for a later run.
            while (committedFiles.TryPeek(out var file) &&
                    file.CommitTime + timeToFinalCommit < DateTime.Now &&
                    committedFiles.TryDequeue(out var _))
            {
                // Refresh is needed because FileInfo caches Exists from when it was created or
                // last refreshed.
                file.SourceFile.Refresh();
                if (!file.SourceFile.Exists)
                {
                    file.TargetFile.Delete();
                }
            }
        }

        protected override BackupResult Backup_(FileInfo sourceFile)
        {
            var result = base.Backup_(sourceFile);

            if (result.Copied)
            {
                // Only copies that actually happened are queued, so they are the only ones a later
                // deletion can remove.
                committedFiles.Enqueue(new CommittedFile(sourceFile, result.TargetFile, GetCommitTime()));
            }

            return result;
        }

        public override void Dispose()
        {
            cancelToken.Cancel();
            base.Dispose();
            GC.SuppressFinalize(this);
        }
        private class CommittedFile
        {
            public CommittedFile(FileInfo sourceFile, FileInfo targetFile, DateTime commitTime)
            {
                SourceFile = sourceFile;
                TargetFile = targetFile;
                CommitTime = commitTime;
            }

            public FileInfo SourceFile { get; }
            public FileInfo TargetFile { get; }
            public DateTime CommitTime { get; }
        }

        public class TestAdapter
        {
            private readonly TentativeCommitter committer;

            public TestAdapter(TentativeCommitter committer)
            {
                this.committer = committer;

                // Zero delay plus a cancelled periodic task lets tests run FinalCommitFiles by
                // hand, and it expires every entry.
                committer.timeToFinalCommit = TimeSpan.Zero;
                committer.cancelToken.Cancel();
            }

            public void Backup(FileInfo sourceFile) => committer.Backup(sourceFile);

            public void FinalCommitFiles() => committer.FinalCommitFiles();

            public void CommitLater() => committer.GetCommitTime = () => DateTime.MaxValue;

            public int CommittedFilesQueueCount() => committer.committedFiles.Count;
        }

        public static TestAdapter GetTestAdapter(BackupLocation backupLocation) => new TestAdapter(new TentativeCommitter(backupLocation));
    }
}
