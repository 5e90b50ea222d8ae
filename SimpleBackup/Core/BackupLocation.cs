/*
 * Pairs a source directory with a backup root and derives the target paths: TargetBase is Backup
 * plus RelativeDirectory, and Target is TargetBase plus TargetSubDirectoryName. Each is null while
 * its part is unset. The path-mapping methods move a file's relative directory between Source and
 * Target.
 */
using System;
using System.IO;
using SimpleBackup.Util;
using SimpleBackup.IO;

namespace SimpleBackup.Core
{
    public class BackupLocation : IEquatable<BackupLocation>
    {
        public DirectoryInfo Source { get; }
        public DirectoryInfo Backup { get; }
        public DirectoryInfo? TargetBase => RelativeDirectory == null ? null : this.Backup.SubDirectory(RelativeDirectory);
        private string? relativeDirectory;
        public string? RelativeDirectory { get => relativeDirectory; set
            {
                // Null is allowed and makes TargetBase null; an empty string throws.
                this.relativeDirectory = value == "" ? throw new ArgumentException("Empty relativeDirectory not allowed") : value;
            }
        }
        public DirectoryInfo? Target => TargetSubDirectoryName == null ? null : this.TargetBase.SubDirectory(TargetSubDirectoryName);
        public string? TargetSubDirectoryName { get; set; }

        public BackupLocation(string source, string backup) : this(new DirectoryInfo(source), new DirectoryInfo(backup))
        {
        }

        public BackupLocation(DirectoryInfo source, DirectoryInfo backup)
        {
            this.Source = source;
            this.Backup = backup;

            // Goes through the setter, so if TrimRoot returns an empty string the constructor
            // throws ArgumentException.
            this.RelativeDirectory = source.TrimRoot();
        }

        public DirectoryInfo? GetTargetDirectory(FileInfo sourceFile)
        {
            // E.g. Source "C:\Data" and file "C:\Data\a\b.txt" give a relative path such as "a",
            // which is then appended under Target.
            string relative = PathLib.GetRelativeDirectory(this.Source, sourceFile.Directory);
            return this.Target.SubDirectory(relative);
        }

        public DirectoryInfo? GetTargetDirectory(DirectoryInfo sourceDirectory)
        {
            string relative = PathLib.GetRelativeDirectory(this.Source, sourceDirectory);
            return this.Target.SubDirectory(relative);
        }

        public FileInfo? GetTargetFile(FileInfo sourceFile) => GetTargetDirectory(sourceFile).File(sourceFile.Name);

        /// <summary>
        /// Inverse of GetTargetDirectory: the file's directory relative to Target is appended under
        /// Source.
        /// </summary>
        public DirectoryInfo? GetSourceDirectory(FileInfo targetFile)
        {
            string relative = PathLib.GetRelativeDirectory(this.Target, targetFile.Directory);
            return this.Source.SubDirectory(relative);
        }

        public FileInfo? GetSourceFile(FileInfo targetFile) => GetSourceDirectory(targetFile).File(targetFile.Name);
    
        /// <summary>
        /// Measures against Source when the file lies below it, otherwise against Target.
        /// </summary>
        public string GetRelativeDirectory(FileInfo sourceOrTargetFile) => PathLib.IsWithinSubDirectories(this.Source, sourceOrTargetFile) ? PathLib.GetRelativeDirectory(this.Source, sourceOrTargetFile) : PathLib.GetRelativeDirectory(this.Target, sourceOrTargetFile);

        /// <summary>
        /// Carries over Source, Backup and RelativeDirectory only; TargetSubDirectoryName is not
        /// copied.
        /// </summary>
        public AdditionalBackupLocation ToAdditionalBackupLocation()
        {
            return new AdditionalBackupLocation(this.Source, this.Backup)
            { 
                RelativeDirectory = this.RelativeDirectory 
            };
        }

        public bool Equals(BackupLocation? other) => Equal(this, other);
        /// <summary>
        /// Compares Source, Target and TargetBase, not Backup itself. A null location gives null
        /// for all three, so two nulls are equal and null against a non-null location is not.
        /// </summary>
        private static bool Equal(BackupLocation? left, BackupLocation? right) => Equal(left?.Source, right?.Source) && Equal(left?.Target, right?.Target) && Equal(left?.TargetBase, right?.TargetBase);
        private static bool Equal(FileSystemInfo? left, FileSystemInfo? right)
        {
            // Both null are equal; a null left against a non-null right is not.
            if (left == null && right == null)
                return true;
            else
                return left != null ? left.EqualTo(right) : false;
        }

        public override bool Equals(object? obj) => obj is BackupCopyLocation other ? this.Equals(other) : base.Equals(obj);
        public static bool operator ==(BackupLocation? left, BackupLocation? right) => Equal(left, right);
        public static bool operator !=(BackupLocation? left, BackupLocation? right) => !Equal(left, right);
        public override int GetHashCode() => FileSystemInfoComparer.Instance.GetHashCode(this.Source) ^ FileSystemInfoComparer.Instance.GetHashCode(this.Target!) ^ FileSystemInfoComparer.Instance.GetHashCode(this.TargetBase!);
        
        public override string ToString() => "Source: " + this.Source.FullName + ", Backup: " + this.Backup.FullName;
    }
}
