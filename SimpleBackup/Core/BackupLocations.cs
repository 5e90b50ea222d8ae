/*
 * Builds backup locations from command-line options: first a direct source/target pair, then the
 * pairs listed in a source-target pair file.
 */
namespace SimpleBackup.Core
{
    using System.Collections.Generic;
    using System.IO;
    using SimpleBackup.IO;
    using SimpleBackup.Init;

    class BackupLocations
    {       
        internal static IEnumerable<BackupLocation> From(CommandLineBackupOptions options)
        {
            // The direct pair is yielded only when both directories are given.
            if (options.SourceDirectory != null && options.TargetDirectoryBase != null)
                yield return new BackupLocation(options.SourceDirectory, options.TargetDirectoryBase);

            if (options.SourceTargetPairFile != null)
            {
                FileInfo sourceTargetPairFile = GetSourceTargetPairFile(options.SourceTargetPairFile);

                // A missing pair file yields nothing rather than throwing.
                if (sourceTargetPairFile.Exists)
                {
                    foreach (var location in From(sourceTargetPairFile))
                        yield return location;
                }
            }
        }

        /// <summary>
        /// A path that exists is used as given; otherwise the name is looked up in
        /// Settings.SourceTargetPairFilesDirectory.
        /// </summary>
        private static FileInfo GetSourceTargetPairFile(string sourceTargetPairFile) => File.Exists(sourceTargetPairFile) ? new FileInfo(sourceTargetPairFile) : Settings.SourceTargetPairFilesDirectory.File(sourceTargetPairFile);
        private static IEnumerable<BackupLocation> From(FileInfo sourceTargetPairFile)
        {
            SourceTargetPairFileReader reader = new (sourceTargetPairFile);            
            return reader.GetSections().ToBackupLocations();
        }
    }
}
