/*
 * Loads the siba.conf rules of one backup source directory. It answers, for files and folders in
 * that directory or below it, whether they are excluded, which restriction applies and which file
 * process applies. Rule lines start with exclude, include, restrict or process. A -r flag makes a
 * rule also apply in subdirectories, while rules without it apply only to the directory itself. A
 * process rule hands the enumerator to FileProcessParser, which also reads the tab-indented
 * command lines after it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SimpleBackup.IO;
using SimpleBackup.IO.FileDirect;
using SimpleBackup.Util;
using Sofa.CliArguments;
using Sofa.CliArguments.Util;

namespace SimpleBackup.FileFilter
{
    public class RestrictionFile
    {
        public const string SIBA_CONF = "siba.conf";

        /// <summary>
        /// Each list keeps the rules in file order, and lookups take the first match.
        /// </summary>
        private readonly List<RestrictionItem<string>> exclusions = new List<RestrictionItem<string>>();
        internal IEnumerable<RestrictionItem<string>> Inclusions => inclusions;
        private readonly List<RestrictionItem<string>> inclusions = new List<RestrictionItem<string>>();
        private readonly List<RestrictionItem<Restriction>> restrictions = 
            new List<RestrictionItem<Restriction>>();
        private readonly List<RestrictionItem<FileProcess>> fileProcesses =
            new List<RestrictionItem<FileProcess>>();

        private readonly DirectoryInfo directory;
        private readonly IFileAccess fileAccess;

        private FileInfo RestrictionFileInfo => directory.File(SIBA_CONF);

        public RestrictionFile(DirectoryInfo directory, IFileAccess fileAccess)
        {
            this.directory = directory;
            this.fileAccess = fileAccess;
            // Without a siba.conf file all lists stay empty, so nothing is excluded, restricted or
            // processed.
            if (RestrictionFileInfo.Exists)
            {
                Read(RestrictionFileInfo);
            }
        }

        public RestrictionFile(IEnumerable<string> lines, DirectoryInfo directory, IFileAccess fileAccess)
        {
            this.directory = directory;
            this.fileAccess = fileAccess;
            Read(lines);
        }

        /// <summary>
        /// Splits the line into words, taking double quotes into account. The first word is the
        /// keyword, compared without regard to case, and the remaining words joined with spaces
        /// form the argument, which is empty when there are none. The -r flag counts only where
        /// recursiveAccepted is true, so include rules are never recursive.
        /// </summary>
        private static bool StartsWith(string line, string keywordExpected, out string argument, 
            out bool recursive, bool recursiveAccepted = true)
        {
            string keywordActual = null;
            string argument_ = null;
            bool recursive_ = false;
            var options = new Options
            {
                new Option
                {
                    OptionKeys = OptionKeys.Keyless,
                    OnOption = optionArgs =>
                    {
                        string[] words = optionArgs.Value.SplitConsiderDoubleQuotes();
                        keywordActual = words.Skip(0).FirstOrDefault();
                        argument_ = words.Skip(1).JoinWithSpaces();
                    }
                },
                new Option
                {
                    OptionKeys = new OptionKeys("-r"),
                    OnOption = _ => recursive_ = true
                }
            };
            new ArgumentParser { ExceptionOnUnknownOption = false }.Parse(
                new Arguments
                {
                    AsString = line
                }, options);

            argument = argument_?.Trim() ?? "";
            recursive = recursive_ && recursiveAccepted;
            return keywordActual.ToLower() == keywordExpected.ToLower();
        }

        private void Read(FileInfo fileInfo) =>
            Read(File.ReadAllLines(fileInfo.FullName, System.Text.Encoding.UTF8));

        private void Read(IEnumerable<string> lines)
        {
            var enumerator = new ParseEnumerator(lines, RemoveCommentsAndWhiteSpace);
            while (enumerator.HasMoreItems)
            {
                string line = enumerator.Current.Value;
                // The position is saved so that a pass which consumed nothing can be detected,
                // since such a pass would otherwise loop forever.
                int oldPosition = enumerator.Position;
                if (StartsWith(line, "exclude", out string argument, out bool recursive))
                {
                    exclusions.Add(new RestrictionItem<string>(argument, recursive));
                    enumerator.Current.IsProcessed = true;
                }
                else if (StartsWith(line, "include", out argument, out recursive, recursiveAccepted: false))
                {
                    inclusions.Add(new RestrictionItem<string>(argument, recursive));
                    enumerator.Current.IsProcessed = true;
                }
                else if (StartsWith(line, "restrict", out argument, out recursive))
                {
                    restrictions.Add(new RestrictionItem<Restriction>(new Restriction(argument, fileAccess),
                        recursive));
                    enumerator.Current.IsProcessed = true;
                }
                else if (StartsWith(line, "process", out argument, out recursive))
                {
                    // The parser starts at this same line and marks it and its command lines as
                    // processed itself.
                    var fileProcess = new FileProcessParser(enumerator).FileProcess;
                    fileProcesses.Add(new RestrictionItem<FileProcess>(fileProcess, recursive));
                }
                else
                {
                    // Unrecognized lines are skipped without an error.
                    enumerator.Current.IsProcessed = true;
                }
                if (enumerator.HasMoreItems && enumerator.Position == oldPosition)
                {
                    // The reported line number is 1-based.
                    throw new ArgumentException($"Parsing restriction file '{RestrictionFileInfo.FullName}' "
                        + $"failed (presumably because of a coding error) at line {enumerator.Position+1}");
                }
            }
        }

        /// <summary>
        /// Returns null for lines that are empty or whitespace-only, or whose trimmed text starts
        /// with #. Other lines are cut at the first # and trimmed at the end. Leading tabs are kept
        /// because FileProcessParser uses them to find command lines. For example, a tab followed
        /// by copy %1 x # note yields the tab followed by copy %1 x.
        /// </summary>
        internal static string RemoveCommentsAndWhiteSpace(string line)
        {
            if (string.IsNullOrWhiteSpace(line.Trim('\t'))) return null;
            if (line.Trim().StartsWith("#")) return null;

            int indexBeginOfComment = line.IndexOf('#');
            return indexBeginOfComment > 0 ? line.Substring(0, indexBeginOfComment).TrimEnd() : line.TrimEnd();
        }

        private static readonly char[] WILDCARDS = new [] { '*', '?' };

        /// <summary>
        /// Inside the directory itself, a non-empty include list decides alone, and anything not
        /// included counts as excluded. Otherwise the exclusions apply, and in subdirectories only
        /// those with -r.
        /// </summary>
        public bool Excluded(FileSystemInfo fileSysInfo)
        {
            PathLib.CheckWithinSubDirectories(directory, fileSysInfo);
            bool inner = PathLib.IsWithinDirectory(directory, fileSysInfo);
            if (inner && inclusions.Any())
            {
                return !Included(fileSysInfo);
            }

            var recursiveExclusions = inner ? exclusions : exclusions.Where(Recursive);
            
            foreach (string sibaEntry in recursiveExclusions.Select(GetValue))
            {
                // For siba.conf itself, the first wildcard entry reached ends the check as not
                // excluded. So only a literal entry listed before any wildcard can exclude it.
                if (fileSysInfo.Name.ToLower() == SIBA_CONF.ToLower() && sibaEntry.IndexOfAny(WILDCARDS) != -1)
                {
                    return false;
                }
                if (FilesEqual(sibaEntry, fileSysInfo.Name)) return true;
            }

            return false;
        }

        private static bool Recursive<T>(RestrictionItem<T> item) => item.Recursive;
        private static T GetValue<T>(RestrictionItem<T> item) => item.Value;

        private bool Included(FileSystemInfo fileSysInfo)
        {
            PathLib.CheckWithinSubDirectories(directory, fileSysInfo);

            // siba.conf always counts as included, so an include list never excludes the rule
            // file.
            if (fileSysInfo.Name.ToLower() == SIBA_CONF.ToLower()) return true;

            var effectiveInclusions = PathLib.IsWithinDirectory(directory, fileSysInfo)
                ? inclusions
                : Enumerable.Empty<RestrictionItem<string>>();

            foreach (string sibaEntry in effectiveInclusions.Select(GetValue))
            {
                if (FilesEqual(sibaEntry, fileSysInfo.Name)) return true;
            }

            return false;
        }

        public bool Restricted(FileInfo file) => GetRestriction(file) != null;

        /// <summary>
        /// Rules without -r apply only to files directly in the directory. The first restriction
        /// whose pattern matches the file name wins, and null is returned when none matches.
        /// </summary>
        public Restriction GetRestriction(FileInfo file)
        {
            PathLib.CheckWithinSubDirectories(directory, file);

            var effectiveRestrictions = PathLib.IsWithinDirectory(directory, file)
                ? restrictions
                : restrictions.Where(Recursive);

            return effectiveRestrictions
                .Select(GetValue).FirstOrDefault(restriction => restriction.RefersTo(file.Name));
        }

        public bool ToBeProcessed(FileInfo file) => GetFileProcess(file) != null;

        /// <summary>
        /// This is the same lookup as GetRestriction, run over the process rules; the first
        /// matching FileProcess wins.
        /// </summary>
        public FileProcess GetFileProcess(FileInfo file)
        {
            PathLib.CheckWithinSubDirectories(directory, file);

            var effectiveFileProcesses = PathLib.IsWithinDirectory(directory, file)
                ? fileProcesses
                : fileProcesses.Where(Recursive);

            return effectiveFileProcesses.Select(GetValue)
                .FirstOrDefault(fileProcess => fileProcess.RefersTo(file.Name));
        }

        /// <summary>
        /// Note the argument order: the siba entry is the pattern that the file name is matched
        /// against.
        /// </summary>
        public static bool FilesEqual(string sibaEntry, string fileName) =>
            fileName.FileNameMatches(sibaEntry);
    }

    /// <summary>
    /// Pairs a parsed rule value with whether the rule also applies in subdirectories.
    /// </summary>
    internal class RestrictionItem<T>
    {
        public T Value { get; }
        public bool Recursive { get; }

        public RestrictionItem(T value, bool recursive)
        {
            Value = value;
            Recursive = recursive;
        }
    }
}
