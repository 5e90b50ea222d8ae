using SimpleBackup.Core;
using SimpleBackup.Crawler;
using SimpleBackup.Init;
using Sofa.CliArguments;
using Sofa.CliArguments.Util;

namespace SimpleBackup.Commands
{
    /// <summary>
    /// A command of <see cref="CommandProcessor"/>: its word, its options (with -h) and its run.
    /// </summary>
    public abstract class Command
    {
        public abstract string CommandString { get; }
        protected abstract string Description { get; }

        /// <summary>The words after the command that belong to no option, e. g. the files.</summary>
        protected string[] Arguments { get; private set; } = Array.Empty<string>();

        public void Run(string[] args)
        {
            var options = new Options
            {
                new Option { OptionKeys = OptionKeys.Keyless, OnOption = optionArgs => Arguments = optionArgs.Value!.SplitConsiderDoubleQuotes() },
                new Option { OptionKeys = new("-h", "-help"), OnOption = optionArgs => ShowHelp(optionArgs.OptionHelp), OptionHelp = "shows help" }
            };
            options.Add(new GlobalOptions().Options);
            new ArgumentParser { ExceptionOnUnknownOption = true }.Parse(new Sofa.CliArguments.Arguments { AsArray = args }, options);
            Run();
        }

        protected abstract void Run();

        private void ShowHelp(string optionHelp)
        {
            Console.WriteLine($"SimpleBackup {CommandString}{Environment.NewLine}{Environment.NewLine}{Description}{Environment.NewLine}{Environment.NewLine}{optionHelp}");
            throw new OptionsExitException();
        }

        /// <summary>
        /// The sections of the default source/target file.
        /// </summary>
        protected static BackupLocationSections Sections() =>
            new SourceTargetPairFileReader(Settings.SourceTargetPairFileDefault).GetSections();

        /// <summary>
        /// The files the arguments name, relative to the current directory, wildcards allowed.
        /// </summary>
        protected IEnumerable<FileInfo> Files()
        {
            var files = new List<FileInfo>();
            foreach (string argument in Arguments)
            {
                var crawler = new DirLikeFileCrawler(new DirectoryInfo(Environment.CurrentDirectory), argument);
                crawler.FileFound += fileEventArgs => files.Add(fileEventArgs.File);
                crawler.Start();
            }
            return files;
        }
    }
}
