/*
 * Reads one process statement from a shared ParseEnumerator. The first line carries the keyword,
 * the source file name pattern, the process file name pattern and an optional -unlock flag.
 * Tab-indented command lines follow it, each added to the FileProcess. Parsing stops at the first
 * line that does not fit, and that line is left unprocessed for the caller.
 */
using System;
using System.Linq;
using Sofa.CliArguments;
using Sofa.CliArguments.Util;
using SimpleBackup.Util;

namespace SimpleBackup.FileFilter
{
    internal class FileProcessParser
    {
        public FileProcess FileProcess { get; private set; }

        /// <summary>
        /// Set once a line turns up that does not belong to the statement; it ends the command
        /// loop.
        /// </summary>
        private bool parsingComplete = false;

        public FileProcessParser(ParseEnumerator enumerator) => Parse(enumerator);

        private void Parse(ParseEnumerator enumerator)
        {
            if (enumerator.HasMoreItems)
            {
                ParseStatementFirstLine(enumerator);
            }

            // The loop relies on marking IsProcessed to move the enumerator on, which
            // RestrictionFile.Read also checks through Position.
            while (enumerator.HasMoreItems && !parsingComplete)
            {
                ParseProcessCommand(enumerator);
            }
        }

        private void ParseStatementFirstLine(ParseEnumerator enumerator)
        {
            string keyword = null;
            string sourceFileNamePattern = null;
            string processFileNamePattern = null;
            bool onLockedFileOnly = false;
            var options = new Options
                {
                    new Option
                    {
                        OptionKeys = OptionKeys.Keyless,
                        OnOption = optionArgs =>
                        {
                            string[] words = optionArgs.Value.SplitConsiderDoubleQuotes();
                            keyword = words.Skip(0).FirstOrDefault();
                            sourceFileNamePattern = words.Skip(1).FirstOrDefault();
                            processFileNamePattern = words.Skip(2).FirstOrDefault();
                        }
                    },
                    new Option
                    {
                        OptionKeys = new OptionKeys("-unlock"),
                        OnOption = _ => onLockedFileOnly = true
                    }
                };
            // Unknown options are ignored, so other flags on the same line, such as -r, do not
            // cause a failure here.
            new ArgumentParser {ExceptionOnUnknownOption = false}.Parse(
                new Arguments
                {
                    AsString = enumerator.Current.Value
                }, options);

            // The keyword is compared without regard to case. Any other keyword leaves FileProcess
            // null and the line unprocessed.
            if (keyword.ToLower() == "process")
            {
                FileProcess = new FileProcess(sourceFileNamePattern, processFileNamePattern, 
                    onLockedFileOnly, GuidGen.NewGuid);
                enumerator.Current.IsProcessed = true;
            }
            else
            {
                parsingComplete = true;
            }
        }

        private void ParseProcessCommand(ParseEnumerator enumerator)
        {
            string line = enumerator.Current.Value;
            // Only a leading tab marks a command line. The tab is cut off and the rest is trimmed,
            // so a line indented with spaces ends the statement.
            if (line.StartsWith("\t"))
            {
                FileProcess.AddCommand(line[1..].Trim());
                enumerator.Current.IsProcessed = true;
            }
            else
            {
                parsingComplete = true;
            }
        }
    }
}
