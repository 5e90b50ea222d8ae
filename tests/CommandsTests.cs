/*
 * Tests the commit side. A Committer subclass that records file names instead of backing up shows
 * Committers sending a file only to committers whose location holds it. Two timing tests drive
 * SettledFileWatcher over a real StandardFileSystemWatcher, with a 300 ms settle time, calling
 * ProcessSettledFiles every 100 ms.
 */
using SimpleBackup.Commands;
using SimpleBackup.Core;
using SimpleBackup.IO;
using Sofa.FileWatch;
using static SimpleBackup.Core.AdditionalBackup;

namespace SimpleBackup.Tests;

public class CommandsTests
{
    private class RecordingCommitter : Committer
    {
        public List<string> Files { get; } = new();

        public RecordingCommitter(BackupLocation backupLocation) : base(backupLocation) { }

        /// <summary>
        /// Skips real copying; the result pairs the source with itself.
        /// </summary>
        protected override BackupResult Backup_(FileInfo sourceFile)
        {
            Files.Add(sourceFile.Name);
            return new BackupResult(sourceFile, sourceFile, true);
        }
    }

    [Fact]
    public void CommittersPickTheLocationsHoldingTheFile()
    {
        using var test = new TestDirectory();
        var a = new RecordingCommitter(new BackupLocation(test.Directory.CreateSubdirectory("a"), test.Directory.SubDirectory("local")));
        var b = new RecordingCommitter(new BackupLocation(test.Directory.CreateSubdirectory("b"), test.Directory.SubDirectory("local")));
        var committers = new Committers(new Committer[] { a, b });

        // x.txt lies under a's source, so only a backs it up; y.txt lies under neither and gives
        // an empty result.
        Assert.Single(committers.Backup(test.File("a/x.txt", "x")));
        Assert.Empty(committers.Backup(test.File("c/y.txt", "y")));
        Assert.Equal(new[] { "x.txt" }, a.Files);
        Assert.Empty(b.Files);
    }

    [Fact]
    public void SettledFileWatcherReportsASettledFileOnce()
    {
        using var test = new TestDirectory();
        using var standardWatcher = new StandardFileSystemWatcher(test.Directory, true);
        var watcher = new SettledFileWatcher(standardWatcher) { SettleTime = TimeSpan.FromMilliseconds(300) };
        var reported = new List<string>();
        watcher.Changed += (_, e) => reported.Add(e.FullPath);
        standardWatcher.EnableRaisingEvents = true;

        var file = test.File("a.txt", "1");
        // Creating and then appending raises several events for one file, and the test expects a
        // single report.
        File.AppendAllText(file.FullName, "2");
        // Up to 50 passes 100 ms apart, stopping once anything is reported; the extra pass after
        // the loop would show a second report.
        for (int i = 0; i < 50 && reported.Count == 0; i++)
        {
            Thread.Sleep(100);
            watcher.ProcessSettledFiles();
        }
        watcher.ProcessSettledFiles();

        Assert.Equal(new[] { file.FullName }, reported);
    }

    [Fact]
    public void SettledFileWatcherDropsVanishedFilesAndGoesOnAfterAFailedHandler()
    {
        using var test = new TestDirectory();
        using var standardWatcher = new StandardFileSystemWatcher(test.Directory, true);
        var watcher = new SettledFileWatcher(standardWatcher) { SettleTime = TimeSpan.FromMilliseconds(300) };
        var reported = new List<string>();
        watcher.Changed += (_, e) =>
        {
            reported.Add(e.Name);
            // The first handler call throws, to check that the other file is still reported.
            if (reported.Count == 1) throw new IOException("locked");
        };
        standardWatcher.EnableRaisingEvents = true;

        test.File("a.txt", "a");
        test.File("b.txt", "b");
        // A file created and deleted at once must not be reported.
        File.Delete(test.File("gone.tmp", "x").FullName);
        for (int i = 0; i < 50 && reported.Count < 2; i++)
        {
            Thread.Sleep(100);
            watcher.ProcessSettledFiles();
        }
        // Waits past the settle time so that a late report would still show in the last pass.
        Thread.Sleep(500);
        watcher.ProcessSettledFiles();

        // Sorted, as the two files may be reported in either order.
        Assert.Equal(new[] { "a.txt", "b.txt" }, reported.OrderBy(name => name));
    }
}
