/*
 * Checks the command-line parser and the option classes built on it. The Parse helper wires four
 * options that record their calls, so each case reads as the list of calls made and their values.
 * Other tests cover help layout, picking the command and global log level, the backup options, and
 * restriction-file lines that go through the same parser.
 */
using SimpleBackup.FileFilter;
using SimpleBackup.Init;
using SimpleBackup.IO.FileDirect;
using Sofa.CliArguments;
using Sofa.CliArguments.Util;

namespace SimpleBackup.Tests;

public class CliArgumentsTests
{
    private static List<string> Parse(string line, bool exceptionOnUnknownOption = false)
    {
        var calls = new List<string>();
        // Empty fires when the line has no arguments, Keyless takes words that belong to no key,
        // and --sim takes no value.
        var options = new Options
        {
            new Option { OptionKeys = OptionKeys.Empty, OnOption = _ => calls.Add("empty") },
            new Option { OptionKeys = OptionKeys.Keyless, OnOption = args => calls.Add("keyless=" + args.Value) },
            new Option { OptionKeys = new("-s", "--source"), OnOption = args => calls.Add("s=" + args.Value) },
            new Option { OptionKeys = new("--sim"), OnOption = _ => calls.Add("sim") }
        };
        new ArgumentParser { ExceptionOnUnknownOption = exceptionOnUnknownOption }.Parse(new Arguments { AsString = line }, options);
        return calls;
    }

    [Fact]
    public void ParserRules()
    {
        Assert.Equal(new[] { "a b", "c", "" }, "\"a b\" c \"\"".SplitConsiderDoubleQuotes());
        // The quoted value keeps its space and loses its quotes.
        Assert.Equal(new[] { "s=D:\\my data", "sim" }, Parse("--source \"D:\\my data\" --sim"));
        // x before --sim and the quoted words after it join into one keyless value with the inner
        // quotes kept, reported after sim.
        Assert.Equal(new[] { "sim", "keyless=x \"y z\"" }, Parse("x --sim \"y z\""));
        // Keyed options fire in list order (-s before --sim) whatever their order on the line, and
        // the keyless value comes last.
        Assert.Equal(new[] { "s=a", "sim", "keyless=b" }, Parse("--sim b -s a"));
        // With unknown options allowed, --unknown and the words after it fall into the keyless
        // value.
        Assert.Equal(new[] { "keyless=value status" }, Parse("--unknown value status"));
        Assert.Equal(new[] { "empty" }, Parse(""));
        Assert.Equal("Unknown option: --unknown", Assert.Throws<OptionsException>(() => Parse("--unknown", true)).Message);
    }

    [Fact]
    public void HelpOfAllOptions()
    {
        var options = new Options { new Option { OptionKeys = new("-i", "--init"), ParametersHelp = "<dir>", OptionHelp = "line 1\nline 2" } };
        // Keys are joined by a comma with the parameters after them, each help line is indented
        // four spaces, and every line ends with Environment.NewLine.
        Assert.Equal($"-i, --init <dir>{Environment.NewLine}    line 1{Environment.NewLine}    line 2{Environment.NewLine}", options.OptionHelp);
    }

    [Fact]
    public void CommandLineOptionsPickCommandAndLogLevel()
    {
        var options = new CommandLineOptions(new[] { "--log", "Debug", "status", "a.txt", "-h" });
        // Global --log and its value come first, and status is the first word after them.
        Assert.Equal("status", options.Command);
        Assert.Equal("Debug", options.Global.LogLevel);
        // With no command word, backup is the default.
        Assert.Equal("backup", new CommandLineOptions(new[] { "--sim" }).Command);
    }

    [Fact]
    public void BackupOptions()
    {
        // -1 after --no-of-files is read as its value, not as an option key.
        var options = new CommandLineBackupOptions(new[] { "-s", @"D:\Data", "-t", @"P:\Backup", "--sim", "--no-of-files", "-1", "--hidegui", "--gui" });
        Assert.Equal(@"D:\Data", options.SourceDirectory);
        Assert.Equal(@"P:\Backup", options.TargetDirectoryBase);
        Assert.True(options.Simulate && options.OpenGui && options.HideGui);
        Assert.Equal(-1, options.StatisticsOnConsoleNoOfFiles);
        // --restore-settings with no file leaves the file null.
        Assert.Null(new CommandLineBackupOptions(new[] { "--restore-settings" }).RestoreSettingsFile);
    }

    [Fact]
    public void SibaConfLinesParseThroughTheSameParser()
    {
        var directory = new DirectoryInfo(Path.GetTempPath());
        // The last line is tab-indented, making it a command under the process line.
        var restrictionFile = new RestrictionFile(new[]
        {
            "exclude -r *.tmp",
            "restrict -r \"a b.txt/d:3\"",
            "process -r *.doc %1.%guid1.pdf -unlock",
            "\tconvert %1 %2",
        }, directory, new FileAccessReadOnly());

        Assert.True(restrictionFile.Excluded(new FileInfo(Path.Combine(directory.FullName, "x.tmp"))));
        Assert.False(restrictionFile.Excluded(new FileInfo(Path.Combine(directory.FullName, "x.txt"))));
        // The quoted restriction keeps its space and comes back without quotes.
        Assert.Equal("a b.txt/d:3", restrictionFile.GetRestriction(new FileInfo(Path.Combine(directory.FullName, "a b.txt"))).StatementString);
        var fileProcess = restrictionFile.GetFileProcess(new FileInfo(Path.Combine(directory.FullName, "x.doc")));
        // -unlock makes the process apply to locked files only, and the indented line is its
        // single command.
        Assert.True(fileProcess.OnLockedFileOnly);
        Assert.Single(fileProcess.Commands);
    }
}
