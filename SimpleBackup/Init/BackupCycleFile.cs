/*
 * Reads and writes the text file that records a backup cycle's locations. Each location takes
 * three labelled lines, source, backup and relativeDirectory, followed by a blank line.
 * ReadLocations parses the groups back in that order, working on the lines with empty ones
 * removed, and stops at the first group that doesn't parse.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using SimpleBackup.Core;
using SimpleBackup.Util;

namespace SimpleBackup.Init
{
    internal class BackupCycleFile
    {
        /// <summary>
        /// This is an iterator, so the file is read only once the result is enumerated. A malformed
        /// group ends the sequence quietly instead of throwing.
        /// </summary>
        public static IEnumerable<BackupLocation> ReadLocations(FileInfo file)
        {
            var lines = File.ReadLines(file.FullName).ToArray();

            var enumerator = new ParseEnumerator(lines, ParseEnumerator.RemoveEmptyLine);

            while (enumerator.HasMoreItems)
            {
                var backupLocation = ParseBackupLocation(enumerator);

                if (backupLocation == null)
                {
                    yield break;
                }

                yield return backupLocation;
            }
        }

        private static BackupLocation ParseBackupLocation(ParseEnumerator enumerator)
        {
            // Takes the current line, marks it processed and returns the trimmed text after the
            // colon, so source: C:\Data gives C:\Data. Throws ParseException when the label
            // differs.
            string Read(string fieldName)
            {
                var line = enumerator.Current.Value;
                enumerator.Current.IsProcessed = true;

                if (!line.StartsWith(fieldName + ":"))
                {
                    throw new ParseException();
                }

                return line[(fieldName.Length + 1)..].Trim();
            }

            try
            {
                // C# evaluates constructor arguments and then the initializer, so Read sees
                // source, backup and relativeDirectory in the order that BackupLocationToLines
                // writes them. A file with the lines reordered fails to parse.
                return new BackupLocation(Read("source"), Read("backup"))
                {
                    RelativeDirectory = Read("relativeDirectory"),
                };
            }
            catch (ParseException)
            {
                // The null result makes ReadLocations stop enumerating.
                return null;
            }
        }

        public static void WriteLocations(FileInfo file, IEnumerable<BackupLocation> backupLocations)
        {
            var lines = backupLocations.SelectMany(BackupLocationToLines);

            // The file is written as UTF-8 and replaces any existing content.
            File.WriteAllLines(file.FullName, lines, Encoding.UTF8);
        }

        private static IEnumerable<string> BackupLocationToLines(BackupLocation backupLocation)
            => new[]
            {
                "source: " + backupLocation.Source.FullName,
                "backup: " + backupLocation.Backup.FullName,
                "relativeDirectory: " + backupLocation.RelativeDirectory,
                "",
            };

        /// <summary>
        /// Private marker that only aborts parsing of one group inside ParseBackupLocation.
        /// </summary>
        private class ParseException : System.Exception
        {
        }
    }
}
