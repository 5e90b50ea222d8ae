/*
 * Exercises the backup core against real temporary directories: BackupWriter with a copying
 * IFileAccess, file lists written and read back, dated backup folder names, the sectioned
 * source/target pair file, retention restrictions, restoring records from log text, JSON integer
 * conversion, the settings workbook, directory deletion and copying committed files between
 * locations. File hashes are computed here with MD5 and handed in through FastFileInfo. Most tests
 * own a TestDirectory that is disposed when the test ends.
 */
using Newtonsoft.Json;
using SimpleBackup.Core;
using SimpleBackup.Data;
using SimpleBackup.FileFilter;
using SimpleBackup.FileFilter.RestrictionItems;
using SimpleBackup.IO;
using SimpleBackup.IO.FileDirect;

namespace SimpleBackup.Tests;

public class BackupEngineTests
{
    /// <summary>
    /// Copies instead of linking, as the hard links of kernel32 are not on this machine.
    /// </summary>
    private class CopyingFileAccess : IFileAccess
    {
        /// <summary>
        /// Records the name of each file the writer asked to hard-link, so a test can see which
        /// files counted as unchanged.
        /// </summary>
        public List<string> Links { get; } = new();
        public void CreateIfNotExists(DirectoryInfo directory) => directory.CreateIfNotExists();
        /// <summary>
        /// The target folder is created first because a new backup run's folder may not exist yet;
        /// CopyTo without overwrite throws if the target file is already there.
        /// </summary>
        public void Copy(FileInfo sourceFile, FileInfo targetFile) { targetFile.Directory!.Create(); sourceFile.CopyTo(targetFile.FullName); }
        public void Delete(FileInfo file) => file.Delete();
        /// <summary>
        /// Links by copying the existing backup file to the new place, so reads from the newer
        /// run's folder still find real content.
        /// </summary>
        public void CreateHardLink(FileInfo file, FileInfo existingFile) { Links.Add(file.Name); Copy(existingFile, file); }
        /// <summary>
        /// Does nothing, so no restriction removes old backups during these tests.
        /// </summary>
        public void ApplyRestriction(Restriction restriction, BackupFiles backupFiles) { }
    }

    /// <summary>
    /// FileInfoExtensions.FileHashCode needs WindowsIdentity.User, which Mono lacks: the tests hash by themselves.
    /// </summary>
    private static FastFileInfo WithHashCode(FileInfo file)
    {
        // The hash is the uppercase hex of the MD5 of the whole file, two characters per byte,
        // read fully into memory; the tests rely on equal contents giving equal strings.
        using var md5 = System.Security.Cryptography.MD5.Create();
        return new FastFileInfo(file, file.Length, string.Concat(md5.ComputeHash(File.ReadAllBytes(file.FullName)).Select(b => b.ToString("X2"))));
    }

    private static WriteFileResult.BackupState[] BackupRun(BackupLocation location, DateTime time, CopyingFileAccess fileAccess)
    {
        // The writer is given the dated backup folders already under the target base, so a second
        // run can find the first run's copies.
        var writer = new BackupWriter(location, BackupSubDirectories.GetDirectories(location.TargetBase!), time, fileAccess);
        var fileList = new FileListWriter(writer.TargetDirectory, simulate: false);
        // Only top-level source files, in name order, so the returned states line up with a fixed
        // expected array; ToArray runs every WriteFile before any file-list line is written.
        var results = location.Source.GetFiles().OrderBy(file => file.Name).Select(file => writer.WriteFile(WithHashCode(file), "")).ToArray();
        foreach (var result in results)
        {
            fileList.Write(result.TargetFile);
        }
        // The list is closed only after all results are written.
        fileList.Close();
        return results.Select(result => result.State).ToArray();
    }

    [Fact]
    public void BackupLinksUnchangedAndCopiesChangedAndNewFiles()
    {
        using var test = new TestDirectory();
        test.File("src/changed.txt", "1");
        test.File("src/same.txt", "same");
        var location = new BackupLocation(test.Directory.SubDirectory("src"), test.Directory.SubDirectory("backup"));
        var fileAccess = new CopyingFileAccess();
        var first = new DateTime(2024, 1, 1, 10, 0, 0);

        // The first run finds no earlier backup, so both files are copied new.
        Assert.Equal(new[] { WriteFileResult.BackupState.CopiedNew, WriteFileResult.BackupState.CopiedNew }, BackupRun(location, first, fileAccess));
        // changed.txt gets different content and new.txt appears before a run one day later.
        test.File("src/changed.txt", "2");
        test.File("src/new.txt", "new");
        var states = BackupRun(location, first.AddDays(1), fileAccess);

        // In name order changed, new, same: the first two are copied and same.txt matches its
        // earlier copy, is reported Backed and is the only file that went through CreateHardLink.
        Assert.Equal(new[] { WriteFileResult.BackupState.CopiedNew, WriteFileResult.BackupState.CopiedNew, WriteFileResult.BackupState.Backed }, states);
        Assert.Equal(new[] { "same.txt" }, fileAccess.Links);
        // The second run writes into a folder named after its own time, one day after the first,
        // and that copy holds the new content.
        Assert.Equal("2", File.ReadAllText(location.TargetBase!.SubDirectory("2024-01-02_10-00-00").File("changed.txt").FullName));
    }

    [Fact]
    public void SimulatedBackupWritesNothing()
    {
        using var test = new TestDirectory();
        // No earlier backup folders and a read-only file access; neither the writer nor the
        // simulating file list may create the backup directory.
        var writer = new BackupWriter(new BackupLocation(test.Directory, test.Directory.SubDirectory("backup")), new DirectoryInfo[0], DateTime.Now, new FileAccessReadOnly());
        writer.WriteFile(WithHashCode(test.File("a.txt", "a")), "");
        var fileList = new FileListWriter(writer.TargetDirectory, simulate: true);
        fileList.Write(new FastFileInfo(writer.TargetDirectory.File("a.txt"), 1, "X"));
        fileList.Close();
        Assert.False(test.Directory.SubDirectory("backup").Exists);
    }

    [Fact]
    public void FileListRoundTripAndVersion()
    {
        using var test = new TestDirectory();
        var writer = new FileListWriter(test.Directory, simulate: false);
        // A subdirectory and a space in the name check that both survive writing and reading.
        writer.Write(new FastFileInfo(test.Directory.SubDirectory("sub").File("a b.txt"), 12, "ABC"));
        writer.Close();

        // Entries are keyed by the path relative to the list's directory, joined with the platform
        // separator, and hold size and hash.
        Assert.Equal((12L, "ABC"), new FileListReader(test.Directory).Files[Path.Combine("sub", "a b.txt")]);
        Assert.Equal(2, FileListReader.GetFileListVersion(test.Directory));
        // Overwriting the list with a bare path line makes it a version-1 list, whose entry
        // carries no size or hash and reads as null.
        test.File(FileList.FileName, "sub/a b.txt\n");
        Assert.Equal(1, FileListReader.GetFileListVersion(test.Directory));
        Assert.Null(new FileListReader(test.Directory).Files["sub/a b.txt"]);
        // A directory without a list is an IOException, not version zero.
        Assert.ThrowsAny<IOException>(() => FileListReader.GetFileListVersion(test.Directory.SubDirectory("none")));
    }

    [Fact]
    public void SubDirectoryNamesRoundTripNewestFirst()
    {
        using var test = new TestDirectory();
        var time = new DateTime(2024, 12, 31, 23, 59, 58);
        // The folder name keeps the time to the second, so it converts back to the same DateTime.
        Assert.Equal(time, BackupSubDirectories.GetDateTime(BackupSubDirectories.GetSubdirectoryName(time)));
        // Now has no milliseconds, matching the name's resolution.
        Assert.Equal(0, BackupSubDirectories.Now.Millisecond);
        foreach (var name in new[] { "2024-01-02_00-00-00", "2023-12-31_00-00-00", AdditionalBackup.additional, "2024-01-10_00-00-00" })
        {
            test.Directory.CreateSubdirectory(name);
        }
        // The additional-backup folder is left out and the dated folders come newest first.
        Assert.Equal(new[] { "2024-01-10_00-00-00", "2024-01-02_00-00-00", "2023-12-31_00-00-00" }, BackupSubDirectories.GetDirectories(test.Directory).Select(directory => directory.Name));
    }

    [Fact]
    public void PairFileSectionsAndFormatErrors()
    {
        using var test = new TestDirectory();
        // Each source is joined under the Backup and LocalBackup bases, so /data/a becomes
        // /backup/data/a and /local/data/a.
        var sections = new SourceTargetPairFileReader(test.File("pairs.txt", "[Source]\n/data/a\n/data/b\n[LocalBackup]\n/local\n[Backup]\n/backup\n")).GetSections();
        Assert.Equal(new[] { "/backup/data/a", "/backup/data/b" }, sections.ToBackupLocations().Select(location => location.TargetBase!.FullName));
        Assert.Equal(new[] { "/local/data/a", "/local/data/b" }, sections.ToLocalBackupLocations().Select(location => location.TargetBase!.FullName));
        // A line of the older form, source and target separated by a semicolon, still gives one
        // backup location.
        Assert.Single(new SourceTargetPairFileReader(test.File("old.txt", "/data/a;/backup\n")).GetSections().ToBackupLocations());

        // A file holding only a blank line fails with this exact message.
        Assert.Equal("No directories found.", Assert.Throws<ArgumentException>(() => new SourceTargetPairFileReader(test.File("e.txt", "\n")).GetSections()).Message);
        // Two directories under Backup are rejected, as are two under LocalBackup below.
        Assert.Contains("'Backup' must contain one directory", Assert.Throws<ArgumentException>(() => new SourceTargetPairFileReader(test.File("b.txt", "[Backup]\n/x\n/y\n")).GetSections()).Message);
        Assert.Contains("'LocalBackup' must contain zero or one", Assert.Throws<ArgumentException>(() => new SourceTargetPairFileReader(test.File("l.txt", "[LocalBackup]\n/x\n/y\n[Backup]\n/z\n")).GetSections()).Message);
    }

    private static BackupFiles BackupFilesOn(TestDirectory test, params string[] dates)
    {
        // Every file is ten bytes; the first date is the current backup and the rest, in the given
        // order, its previous backups.
        var files = dates.Select((date, i) => new BackupFile(test.File($"f{i}.txt", new string('x', 10)), DateTime.Parse(date))).ToArray();
        return new BackupFiles("f.txt", files[0], files.Skip(1).ToArray());
    }

    [Fact]
    public void RestrictionPeriodsAndSize()
    {
        using var test = new TestDirectory();
        var daily = new RestrictionPeriodDaily { MaxCopies = 2 };
        var backupFiles = BackupFilesOn(test, "2024-01-05 10:00", "2024-01-05 08:00", "2024-01-04", "2024-01-03", "2024-01-02");
        // The current copy and the first previous copy fall on the same day; with two copies
        // allowed, the expected marks delete that same-day previous copy, keep the one of the day
        // before and delete the two older ones.
        daily.MarkFilesToBeDeleted(backupFiles);
        Assert.Equal(new[] { true, false, true, true }, backupFiles.PreviousBackupFiles.Select(file => file.ToBeDeleted[daily]));

        // Key s with 25b builds a size restriction; with ten-byte files the expected marks fit a
        // running total where 10 + 10 = 20 stays within 25 and a third file would reach 30.
        var size = (RestrictionSize)RestrictionItem.CreateFromKeyValue("s", "25b")!;
        backupFiles = BackupFilesOn(test, "2024-01-05", "2024-01-04", "2024-01-03");
        size.MarkFilesToBeDeleted(backupFiles);
        Assert.Equal(new[] { false, true }, backupFiles.PreviousBackupFiles.Select(file => file.ToBeDeleted[size]));
        // An unaccepted value gives null rather than an exception.
        Assert.Null(RestrictionItem.CreateFromKeyValue("s", "3 tb"));
        // dd:2 makes the statement invalid, while repeating d in a.txt/d/d gives one item, not
        // two.
        Assert.False(new RestrictionStatement("a.txt/dd:2").StatementValid);
        Assert.Single(new RestrictionStatement("a.txt/d/d").RestrictionItems);
    }

    [Fact]
    public void SettingsRestorerReadsBackupsFromLogText()
    {
        string statistics = JsonConvert.SerializeObject(new BackupStatistics { StartTime = new DateTime(2024, 2, 3, 4, 5, 6) });
        // The first backup has a statistics line and a done line, the second only start and done;
        // only the first becomes a log part, and the mount line before it supplies the disk.
        string logText =
            "VeraCrypt: Mounting \\Device\\Harddisk1\\Partition2 (serial number S123) as drive X:\n" +
            $"Backup started, SourceDirectory = /data, TargetDirectory = /backup/data, TargetVolumeLabel = Disk\n{statistics}, 0 bytes/s\nBackup done\n" +
            "Backup started, SourceDirectory = /other, TargetDirectory = /backup/other, TargetVolumeLabel = Disk\nBackup done\n";

        var logPart = Assert.Single(SettingsRestorer.LogTextToLogParts(logText));

        Assert.Equal("/data", logPart.BackupRecord.SourceDirectory.FullName);
        Assert.Equal(new DateTime(2024, 2, 3, 4, 5, 6), logPart.BackupRecord.StartTime);
        // Tool name, serial number and partition are all taken from the mount line.
        Assert.Equal(("VeraCrypt", "S123", "Partition2"), (logPart.BackupHardDisk!.EncryptionTool, logPart.BackupHardDisk.SerialNo, logPart.BackupHardDisk.Volume));
    }

    /// <summary>
    /// An int and a long property, so the converter is checked on both integer sizes.
    /// </summary>
    private class Sizes
    {
        public int Count { get; set; }
        public long Size { get; set; }
    }

    [Fact]
    public void IntegersWithGroupSeparatorsRoundTrip()
    {
        var converter = new SimpleBackup.Util.FormatIntegerConverter();
        // 5678901234 exceeds the int range of 2147483647, so the long must come back without
        // passing through Int32.
        string json = JsonConvert.SerializeObject(new Sizes { Count = 1234, Size = 5678901234 }, converter);
        var read = JsonConvert.DeserializeObject<Sizes>(json, converter)!;
        Assert.Equal((1234, 5678901234L), (read.Count, read.Size));
    }

    [Fact]
    public void DatabaseAddUpdateRemove()
    {
        using var test = new TestDirectory();
        var settingsFile = test.File("settings.xlsx");
        // Each check opens a new Database on the same file, so Add, Update, AddIfNotExists and
        // Remove must each have saved it.
        var database = new Database(settingsFile);
        var record = new BackupRecord { TargetVolumeLabel = "Disk", SourceDirectory = new DirectoryInfo("/data"), TargetDirectory = new DirectoryInfo("/backup/data"), StartTime = new DateTime(2024, 1, 1) };
        database.Add(record);
        record.TargetVolumeLabel = "Disk2";
        // Update must replace the stored record, not add a second: the reopened file holds one
        // record with the new label.
        database.Update(record);
        database.AddIfNotExists(new BackupHardDisk { SerialNo = "S1", Volume = "Partition1" });

        var reopened = new Database(settingsFile);
        Assert.Equal("Disk2", Assert.Single(reopened.BackupRecords).TargetVolumeLabel);
        Assert.Equal("S1", Assert.Single(reopened.KnownBackupHardDisks()).SerialNo);
        reopened.Remove(reopened.BackupRecords.Single());
        Assert.Empty(new Database(settingsFile).BackupRecords);
    }

    [Fact]
    public void DirectoryDeleterRemovesAllAndCounts()
    {
        using var test = new TestDirectory();
        test.File("run/a.txt", "a");
        test.File("run/sub/b.txt", "b");
        var deleter = new DirectoryDeleter(test.Directory.SubDirectory("run"));
        Assert.True(deleter.Success);
        // Two files, and two directories: run/sub and run itself.
        Assert.Equal((2L, 2L), (deleter.FilesPassed, deleter.DirectoriesPassed));
        Assert.False(test.Directory.SubDirectory("run").Exists);
    }

    [Fact]
    public void AdditionalOnlyBackupCopiesCommittedFiles()
    {
        using var test = new TestDirectory();
        var source = test.Directory.CreateSubdirectory("src");
        var local = new BackupLocation(source, test.Directory.SubDirectory("local"));
        var backup = new BackupLocation(source, test.Directory.SubDirectory("backup"));
        test.File("src/a.txt", "a");
        // A file already committed to the local location's additional folder, named after the
        // source file plus a .siba- suffix.
        var committed = local.ToAdditionalBackupLocation().Target!.CreateIfNotExists().File("a.txt.siba-0CC175B9C0F1B6A831C399E269772661");
        File.WriteAllText(committed.FullName, "a");

        // Both locations share the source, and one copy location results.
        var copyLocation = Assert.Single(BackupCopyLocations.From(new[] { local }, new[] { backup }));
        var backupCopy = new BackupCopy(copyLocation);
        backupCopy.Do();

        // Do copies the committed file into the backup location's additional folder and counts it
        // once.
        Assert.Single(backup.ToAdditionalBackupLocation().Target!.GetFiles("a.txt.siba-*"));
        Assert.Equal(1, backupCopy.Statistics.NoOfFiles);

        // A second committed file with .bak before the suffix must not count as a backup of a.txt.
        File.WriteAllText(committed.Directory!.File("a.txt.bak.siba-0CC175B9C0F1B6A831C399E269772661").FullName, "a");
        Assert.Single(new AdditionalBackup(local.ToAdditionalBackupLocation()).GetBackupFiles(source.File("a.txt")));
        // A trailing slash on the source and the target given as a string still give the same hash
        // code.
        Assert.Equal(local.GetHashCode(), new BackupLocation(source.FullName + "/", local.Backup.FullName).GetHashCode());
    }
}
