/*
 * Collects the directories read from a sectioned file. Current names the section that receives
 * directories; it starts at None and SetCurrentSection moves it. CheckFormat checks the section
 * counts, and the To...BackupLocations methods pair every source with every backup directory.
 * Trim-source entries shorten each pair's relative directory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SimpleBackup.Util;

namespace SimpleBackup.Core
{
    public class BackupLocationSections
    {        
        public BackupLocationSection Current { get; private set; }
        public BackupLocationSection None { get; } = new BackupLocationSection();
        public BackupLocationSection Source { get; } = new BackupLocationSection();
        public BackupLocationSection TrimSource { get; } = new BackupLocationSection();
        public BackupLocationSection LocalBackup { get; } = new BackupLocationSection();
        public BackupLocationSection Backup { get; } = new BackupLocationSection();

        public BackupLocationSections()
        {
            this.Current = this.None;
        }

        public void SetCurrentSection(string sectionName)
        {
            // Matching ignores case and surrounding whitespace; an unknown name selects None, so
            // later directories land there and are ignored.
            this.Current = sectionName.Trim().ToLower() switch
            {
                "[source]" => this.Source,
                "[trimsource]" => this.TrimSource,
                "[localbackup]" => this.LocalBackup,
                "[backup]" => this.Backup,
                _ => this.None,
            };
        }

        /// <summary>
        /// Trimmed text must be one bracketed token without whitespace: "[Source]" matches, "[Trim
        /// Source]" does not.
        /// </summary>
        public static bool IsSection(string sectionName) => sectionName.Trim().RegexMatches("^\\[\\S*\\]$");

        public void CheckFormat()
        {
            // All three sections being empty throws first, before the more specific count checks.
            if (!this.Source.Directories.Any() && 
                !this.LocalBackup.Directories.Any() && 
                !this.Backup.Directories.Any()) throw new ArgumentException("No directories found.");
            
            if (this.Backup.Directories.Count != 1)
                throw new ArgumentException($"Section 'Backup' must contain one directory, but contains {this.Backup.Directories.Count} directories.");
            
            if (this.LocalBackup.Directories.Count > 1)
                throw new ArgumentException($"Section 'LocalBackup' must contain zero or one directories, but contains {this.LocalBackup.Directories.Count} directories.");
        }

        public IEnumerable<BackupLocation> ToBackupLocations() => ToBackupLocations(this.Source, this.TrimSource, this.Backup);
        public IEnumerable<BackupLocation> ToLocalBackupLocations() => ToBackupLocations(this.Source, this.TrimSource, this.LocalBackup);
        public IEnumerable<BackupLocation> ToAllBackupLocations() => ToLocalBackupLocations().Concat(ToBackupLocations());

        /// <summary>
        /// Lazy cross product: two sources and one backup directory yield two locations, read from
        /// the sets at enumeration time.
        /// </summary>
        private static IEnumerable<BackupLocation> ToBackupLocations(BackupLocationSection sourceSection, BackupLocationSection trimSourceSection, BackupLocationSection backupSection)
        {
            foreach (var source in sourceSection.Directories)
                foreach (var backup in backupSection.Directories)
                {
                    BackupLocation backupLocation = new(source, backup);

                    // The first trim-source directory that contains the source supplies the
                    // relative path, replacing the TrimRoot default; with no match the default
                    // stays.
                    string? relativeDirectory = trimSourceSection
                        .Directories
                        .Where(trimSourceDirectory => PathLib.IsWithinSubDirectories(trimSourceDirectory, source))
                        .Select(trimSourceDirectory => PathLib.GetRelativeDirectory(trimSourceDirectory, source))
                        .FirstOrDefault();

                    if (relativeDirectory != null)
                        backupLocation.RelativeDirectory = relativeDirectory;

                    yield return backupLocation;
                }
            
        }
    }
}
