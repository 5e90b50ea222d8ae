/*
 * Runs the program as a user would, through TestDirectory.Run, which returns the exit code and
 * console output for a set of arguments. Settings, source/target files and logs are placed under
 * the test directory. The tests check help and version output, that each invalid option set ends
 * with its message and starts no backup, log-level filtering, removing, restoring settings from
 * log files, and the status, commit and autocommit commands.
 */
using Newtonsoft.Json;
using SimpleBackup.Core;
using SimpleBackup.Data;

namespace SimpleBackup.Tests;

/// <summary>
/// The jobs through the start, as a user runs them.
/// </summary>
public class ProgramTests
{
    [Fact]
    public void HelpListsOptionsAndCommands()
    {
        using var home = new TestDirectory();
        // -h and an empty argument list both print the full help and exit with 0.
        foreach (var args in new[] { new[] { "-h" }, new string[0] })
        {
            var (exitCode, output) = home.Run(args);
            Assert.Equal(0, exitCode);
            Assert.Contains("-s <source directory>", output);
            Assert.Contains("--restore-settings <settings file to restore>", output);
            Assert.Contains("- autocommit", output);
        }
    }

    [Fact]
    public void VersionShowsNameAndVersion()
    {
        using var home = new TestDirectory();
        // The output starts with the name and a three-part version in parentheses.
        Assert.Matches(@"^SimpleBackup \(v\d+\.\d+\.\d+\)", home.Run("--version").Output);
    }

    [Theory]
    [InlineData("Use option --hide only together with option --gui.", "-s", "a", "-t", "b", "--hide")]
    [InlineData("--encvol cannot be combined with --autoenc", "-s", "a", "-t", "b", "--autoenc", "--encvol", "v")]
    [InlineData("--pass cannot be used without -u", "-s", "a", "-t", "b", "--pass", "x")]
    [InlineData("Source (-s) and/or target (-t) directory or source/target file (-f) missing.", "-s", "a")]
    [InlineData("Do not specify source (-s) and/or target (-t) directory together with source/target file (-f).", "-s", "a", "-f", "x")]
    [InlineData("Invalid value for --no-of-files: x", "-s", "a", "-t", "b", "--no-of-files", "x")]
    [InlineData("Backup options missing.", "--sim")]
    [InlineData("Use -i without any other directory specifications (without -s, -t, -f)", "-s", "a", "-i", "b")]
    [InlineData("Unknown option: --bogus", "--bogus")]
    [InlineData("Unknown log level: Verbose", "--log", "Verbose")]
    public void OptionCheckEndsWithItsMessage(string message, params string[] args)
    {
        using var home = new TestDirectory();
        var (_, output) = home.Run(args);
        Assert.Contains(message, output);
        Assert.DoesNotContain("Backup started", output);
        // Neither a backup start nor a settings workbook may follow a failed option check.
        Assert.False(home.SettingsDirectory.Exists && home.SettingsDirectory.GetFiles("*.xlsx").Any(), "no backup");
    }

    [Fact]
    public void LogLevelFiltersLowerLevels()
    {
        using var home = new TestDirectory();
        // The no-data message is logged below Warn, so Warn hides it and Debug shows it.
        Assert.DoesNotContain("No backup data found to remove.", home.Run("--log", "Warn", "--remove").Output);
        Assert.Contains("No backup data found to remove.", home.Run("--log", "Debug", "--remove").Output);
    }

    [Fact]
    public void RemoveWithNothingMarked()
    {
        using var home = new TestDirectory();
        var (exitCode, output) = home.Run("--remove");
        Assert.Equal(0, exitCode);
        Assert.Contains("No backup data found to remove.", output);
        // Even a remove with nothing to do leaves the settings workbook in place.
        Assert.True(home.SettingsDirectory.GetFiles("SimpleBackup2-Settings.xlsx").Any());
    }

    [Fact]
    public void RestoreSettingsAddsTheBackupsOfTheLogFiles()
    {
        using var home = new TestDirectory();
        var statistics = JsonConvert.SerializeObject(new BackupStatistics { StartTime = new DateTime(2024, 5, 6, 7, 8, 9) });
        // The start time in the statistics matches the time in the log file name; restoring reads
        // this file into a fresh database.
        home.File(".config/SimpleBackup2/SimpleBackup2-2024-05-06_07-08-09.log",
            $"Backup started, SourceDirectory = /data, TargetDirectory = /backup/data/2024-05-06_07-08-09, TargetVolumeLabel = Disk1\n{statistics}, 0 bytes/s\nBackup done\n");

        var (exitCode, output) = home.Run("--restore-settings");

        Assert.Equal(0, exitCode);
        Assert.Contains("Restoring from SimpleBackup2-2024-05-06_07-08-09.log", output);
        var record = Assert.Single(new Database(new FileInfo(Path.Combine(home.SettingsDirectory.FullName, "SimpleBackup2-Settings.xlsx"))).BackupRecords);
        Assert.Equal("Disk1", record.TargetVolumeLabel);
        Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9), record.StartTime);
    }

    [Fact]
    public void StatusShowsBackedUpAndCommittedCopies()
    {
        using var home = new TestDirectory();
        var source = home.Directory.CreateSubdirectory("src");
        home.File(".config/SimpleBackup2/SourceTarget/Default.txt", $"[Source]\n{source.FullName}\n[LocalBackup]\n{home.Directory.FullName}/local\n[Backup]\n{home.Directory.FullName}/backup\n");
        home.File("src/a.txt", "a");
        // A source's backups go under the base plus the source's full path, so local backups of
        // /x/src land in local/x/src.
        string targetBase = "local" + source.FullName;
        home.File($"{targetBase}/2024-01-02_03-04-05/a.txt", "a");
        home.File($"backup{source.FullName}/2024-01-03_03-04-05/a.txt", "a");
        // A committed copy in the _additional folder of the local location.
        home.File($"{targetBase}/_additional/a.txt.siba-0CC175B9C0F1B6A831C399E269772661", "a");

        // status resolves the file name against the working directory.
        home.WorkingDirectory = source;
        var output = home.Run("status", "a.txt").Output;

        Assert.Contains($"- backed up: {home.Directory.FullName}/{targetBase}/2024-01-02_03-04-05/a.txt", output);
        Assert.Contains($"- committed: {home.Directory.FullName}/{targetBase}/_additional/a.txt.siba-", output);
        Assert.Contains($"- backed up: {home.Directory.FullName}/backup{source.FullName}/2024-01-03_03-04-05/a.txt", output);

        // With only a Source section left, commit fails on the missing Backup section.
        home.File(".config/SimpleBackup2/SourceTarget/Default.txt", "[Source]\n/a\n");
        Assert.Contains("Section 'Backup' must contain one directory", home.Run("commit", "a.txt").Output);
    }

    [Fact]
    public void AutoCommitWatchesUntilEnterAndEachCommandHasHelp()
    {
        using var home = new TestDirectory();
        home.File(".config/SimpleBackup2/SourceTarget/Default.txt", $"[Source]\n{home.Directory.FullName}/src\n[LocalBackup]\n{home.Directory.FullName}/local\n[Backup]\n/backup\n");
        home.Directory.CreateSubdirectory("src");
        // With a pair file in place, autocommit prints the prompt to stop with Enter.
        Assert.Contains("Press Enter to stop.", home.Run("autocommit").Output);
        foreach (var command in new[] { "status", "commit", "autocommit" })
        {
            // Each command's -h names the command in its usage.
            Assert.Contains($"SimpleBackup {command}", home.Run(command, "-h").Output);
        }
    }
}
