/*
 * Watches a backup location's source through a SettledFileWatcher and backs up each changed or
 * moved-to file through the given Committers. Start begins settle processing and then enables raw
 * events, and Close disables events and then stops the timer. WatchCommitters starts and closes a
 * fixed set of these watchers together.
 */
using System.Linq;
using Sofa.FileWatch;
using SimpleBackup.Core;
using System.Collections.Generic;
using System.IO;

namespace SimpleBackup.Commands.AutoCommit
{
    internal class WatchCommit
    {
        private readonly StandardFileSystemWatcher standardFileSystemWatcher;
        private readonly SettledFileWatcher watcher;
        private readonly SettleTimer settleTimer = new SettleTimer();

        public WatchCommit(BackupLocation backupLocation, Committers committers)
        {
            standardFileSystemWatcher = new StandardFileSystemWatcher(backupLocation.Source, true);
            watcher = new SettledFileWatcher(standardFileSystemWatcher);
            watcher.Changed += (sender, e) =>
            {
                var file = new FileInfo(e.FullPath);
                committers.Backup(file);
            };
            watcher.Moved += (sender, e) =>
            {
                var file = new FileInfo(e.FullPath);
                committers.Backup(file);
            };
        }

        public void Start()
        {
            // Settle processing starts before events are enabled, so events are handled as soon as
            // they arrive.
            settleTimer.PeriodicallyProcess(watcher);
            standardFileSystemWatcher.EnableRaisingEvents = true;
        }

        public void Close()
        {
            standardFileSystemWatcher.EnableRaisingEvents = false;
            settleTimer.Close();
        }
    }

    internal class WatchCommitters
    {
        private readonly IEnumerable<WatchCommit> watchCommitters;

        public WatchCommitters(IEnumerable<WatchCommit> watchCommitters)
        {
            // ToArray keeps one set of instances for both Start and Close. A lazily projected
            // sequence could create new watchers on each enumeration.
            this.watchCommitters = watchCommitters.ToArray();
        }

        public void Start()
        {
            foreach (var watcher in watchCommitters)
            {
                watcher.Start();
            }
        }

        public void Close()
        {
            foreach (var watcher in watchCommitters)
            {
                watcher.Close();
            }
        }
    }
}
