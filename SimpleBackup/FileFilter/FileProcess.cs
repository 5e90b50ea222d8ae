/*
 * Runs a configured list of shell commands that turn a source file into a processed file in a
 * writeable temp folder. It hands that file to an IBackupWriter under the source file's name and
 * then deletes it. Placeholders in the commands and in the process file name pattern are filled
 * from one shared arguments table. %1 holds the current source file name, and %guid1 to %guid9
 * hold values from the injected generator, some of which are regenerated when the process file
 * name is already taken. With the unlock option the file is first written as it is, and processing
 * is used only when that attempt throws.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using SimpleBackup.Core;
using SimpleBackup.IO;
using SimpleBackup.Util;

namespace SimpleBackup.FileFilter
{
    public class FileProcess
    {
        /// <summary>
        /// Placeholder values, keyed without the leading percent sign. %1 is filled on each call in
        /// DoCommands, so an instance keeps state between calls.
        /// </summary>
        private readonly Dictionary<string, string> arguments;

        public string SourceFileNamePattern { get; }
        public string ProcessFileNamePattern { get; }
        public bool OnLockedFileOnly { get; }

        /// <summary>
        /// Injected generator for the guid placeholder values. It is called nine times in the
        /// constructor and again whenever a process file name collides.
        /// </summary>
        private Func<string> NewGuid { get; }

        public IEnumerable<string> Commands => commands;
        private readonly List<string> commands = new();

        public FileProcess(string sourceFileNamePattern, string processFileNamePattern, 
            bool onLockedFileOnly, Func<string> newGuid)
        {
            SourceFileNamePattern = sourceFileNamePattern;
            ProcessFileNamePattern = processFileNamePattern;
            OnLockedFileOnly = onLockedFileOnly;
            NewGuid = newGuid;

            arguments = new Dictionary<string, string>
            {
                {"1", null},
                {"guid1", NewGuid()},
                {"guid2", NewGuid()},
                {"guid3", NewGuid()},
                {"guid4", NewGuid()},
                {"guid5", NewGuid()},
                {"guid6", NewGuid()},
                {"guid7", NewGuid()},
                {"guid8", NewGuid()},
                {"guid9", NewGuid()}
            };
        }

        public WriteFileResult ProcessAndWriteFile(FileInfo sourceFile, 
            string relativeTargetDirectory, IBackupWriter backupWriter)
        {
            // Local helper for the processing path. The result names the original source file but
            // carries the length and hash that the writer reported for what it wrote.
            WriteFileResult WriteFile()
            {
                FastFileInfo processed = DoCommands(sourceFile);
                var writeFileResult = backupWriter.WriteFile(processed, sourceFile.Name, relativeTargetDirectory);
                // The processed copy is removed only when its name differs from the source's, so a
                // pattern that expands to the bare source name leaves its file in place.
                if (processed.FileInfo.Name != sourceFile.Name)
                {
                    processed.FileInfo.Delete();
                }
                return new WriteFileResult(
                    new FastFileInfo(sourceFile, writeFileResult.SourceFile.FileLength, 
                        writeFileResult.SourceFile.FileHashCode),
                    writeFileResult.TargetFile);
            }

            WriteFileResult writeFileResult;
            if (OnLockedFileOnly)
            {
                try
                {
                    var fastSourceFileInfo =
                        new FastFileInfo(sourceFile, sourceFile.Length, sourceFile.FileHashCode());
                    writeFileResult =
                        backupWriter.WriteFile(fastSourceFileInfo, fastSourceFileInfo.FileInfo.Name,
                            relativeTargetDirectory);
                }
                catch (Exception)
                {
                    // Any exception from hashing or writing the unprocessed source switches to the
                    // processing path.
                    writeFileResult = WriteFile();
                }
            }
            else
            {
                writeFileResult = WriteFile();
            }

            return writeFileResult;
        }

        public bool RefersTo(string sourceFileName) => 
            sourceFileName != null && sourceFileName.FileNameMatches(SourceFileNamePattern);

        public void AddCommand(string command) => commands.Add(command);

        private FastFileInfo DoCommands(FileInfo sourceFile) =>
            DoCommands(sourceFile, new DirectoryInfo(FileLib.GetWriteableTempDirectory()));

        private FastFileInfo DoCommands(FileInfo sourceFile, DirectoryInfo workingDirectory)
        {
            // This is set before the process file name is expanded, because that pattern and every
            // command may refer to %1.
            arguments["1"] = sourceFile.Name;

            // The process file name is fixed once, before any command runs. The commands are
            // expected to create that file.
            var processFile = GetNonExistentProcessFile(workingDirectory);
            foreach (string command_ in Commands)
            {
                string command;
                // Commands run with the source file's folder as working directory. When the temp
                // folder is elsewhere, references to %1.%guid are prefixed with the temp folder
                // path so they point at the process file.
                if (sourceFile.Directory.EqualTo(workingDirectory))
                {
                    command = command_;
                }
                else
                {
                    command = ExpandProcessFile(command_, workingDirectory);
                }

                string expandedCommand = DoCommand(command, sourceFile, out var exitCode);
                // The first failing command stops the sequence, so later commands do not run. The
                // expanded command text is reported in the exception.
                if (exitCode != 0)
                {
                    throw new ArgumentException($"Process '{expandedCommand}' not successful, exit code = {exitCode}");
                }
            }

            // FileInfo caches its state from before the commands ran; Refresh makes it see the
            // file they wrote.
            processFile.FileInfo.Refresh();
            processFile.CalculateMissingFileLengthAndHashCode();
            return processFile;
        }

        private string DoCommand(string command, FileInfo sourceFile, out int exitCode)
        {
            string expandedCommand = ExpandCommandArguments(command);
            // Each command runs through cmd.exe /c with a hidden window and the source file's
            // folder as working directory.
            using var process = new OtherUserProcess
            {
                StartInfo = new ProcessStartInfo
                {
                    FileName = "cmd.exe",
                    Arguments = "/c " + expandedCommand,
                    UseShellExecute = false,
                    WindowStyle = ProcessWindowStyle.Hidden, // Prevent window from being shown
                    WorkingDirectory = sourceFile.Directory.FullName
                }
            };

            try
            {
                process.Start();
                // Waits at most 10 seconds (10000 ms) for the command to finish.
                process.WaitForExit(10000);
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                // Start failures are rethrown as ArgumentException, carrying the expanded command
                // text.
                throw new ArgumentException("Could not process '" + expandedCommand + "': " + ex.Message);
            }

            exitCode = process.ExitCode;
            return expandedCommand;
        }

        private FastFileInfo GetNonExistentProcessFile(DirectoryInfo directory)
        {
            // Up to 10 names are tried. On a collision only the guid placeholders that appear in
            // the pattern get fresh values, so a pattern with no guid placeholder produces the
            // same name each time and ends in the IOException.
            for (int iteration = 0; iteration < 10; iteration++)
            {
                FastFileInfo fastProcessFileInfo = new FastFileInfo(directory.File(ExpandArguments(ProcessFileNamePattern)));
                if (fastProcessFileInfo.FileInfo.Exists)
                {
                    var guidParameters = new[] {1, 2, 3, 4, 5, 6, 7, 8, 9}
                        .Select(no => "guid" + no)
                        .Where(guidParameter => ProcessFileNamePattern.Contains("%" + guidParameter));
                    foreach (var guidParameter in guidParameters)
                    {
                        arguments[guidParameter] = NewGuid();
                    }
                    continue;
                }

                return fastProcessFileInfo;
            }

            throw new IOException("Expanding of '" + ProcessFileNamePattern + "' failed: No name found for processSourceFile that does not already exist.");
        }

        /// <summary>
        /// This is a plain text replace of the literal %1.%guid prefix only. For example, with temp
        /// folder T, %1.%guid2 becomes T\%1.%guid2 before the placeholders are expanded.
        /// </summary>
        private static string ExpandProcessFile(string command, DirectoryInfo workingDirectory) => command
            .Replace("%1.%guid", Path.Combine(workingDirectory.FullName, "%1.%guid"));

        /// <summary>
        /// Replaces every placeholder as plain text and is used for the process file name. Unlike
        /// ExpandCommandArguments, it applies no cmd escaping.
        /// </summary>
        private string ExpandArguments(string command)
        {
            foreach (var argument in arguments)
            {
                command = command.Replace("%" + argument.Key, argument.Value);
            }

            return command;
        }

        /// <summary>
        /// Expands %1 with cmd escaping that depends on quoting, then replaces the guid
        /// placeholders as plain text. Outside double quotes, a caret and the character after it
        /// are copied untouched, so an escaped ^%1 stays literal. Quote characters toggle the
        /// quoted state and are kept in the output. Example: for source a&amp;b.txt, the command
        /// copy %1 "%1.bak" becomes copy a^&amp;b.txt "a&amp;b.txt.bak".
        /// </summary>
        private string ExpandCommandArguments(string command)
        {
            string sourceFileName = arguments["1"];
            var builder = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < command.Length; i++)
            {
                char c = command[i];
                if (!quoted && c == '^' && i + 1 < command.Length)
                {
                    builder.Append(c).Append(command[i + 1]);
                    i++;
                    continue;
                }
                if (c == '"')
                {
                    quoted = !quoted;
                }
                if (c == '%' && i + 1 < command.Length && command[i + 1] == '1')
                {
                    builder.Append(quoted ? sourceFileName : EscapeForCmd(sourceFileName));
                    i++;
                    continue;
                }
                builder.Append(c);
            }

            string expanded = builder.ToString();
            foreach (var argument in arguments.Where(argument => argument.Key != "1"))
            {
                expanded = expanded.Replace("%" + argument.Key, argument.Value);
            }

            return expanded;
        }

        /// <summary>
        /// Puts a caret before each character from the set ^ &amp; | &lt; &gt; ( ) and the double
        /// quote. For example, a(1).txt becomes a^(1^).txt.
        /// </summary>
        private static string EscapeForCmd(string value)
        {
            var builder = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                if ("^&|<>()\"".IndexOf(c) >= 0)
                {
                    builder.Append('^');
                }
                builder.Append(c);
            }

            return builder.ToString();
        }
    }
}
