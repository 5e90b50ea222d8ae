/*
 * Commits files of one location through an AdditionalBackup and logs whether each file was copied
 * or was already there. Backup_ does the actual commit and is virtual, so a subclass can change
 * how a file is committed while the logging stays. Dispose does nothing here and is virtual so a
 * subclass can release its own resources.
 */
using System.Reflection;
using SimpleBackup.Core;
using Sofa.Log;
using static SimpleBackup.Core.AdditionalBackup;

namespace SimpleBackup.Commands
{
    /// <summary>
    /// Commits files of a backup location: copies them into the _additional directory of its local backup.
    /// </summary>
    public class Committer : IDisposable
    {
        private static readonly ILogger log = LogManager.GetLogger(MethodBase.GetCurrentMethod()!.DeclaringType!.FullName);

        public AdditionalBackupLocation BackupLocation { get; }

        private readonly AdditionalBackup additionalBackup;

        public Committer(BackupLocation backupLocation)
        {
            // Committers matches files against the Source of this converted location.
            BackupLocation = backupLocation.ToAdditionalBackupLocation();
            additionalBackup = new AdditionalBackup(BackupLocation);
        }

        public BackupResult Backup(FileInfo sourceFile)
        {
            var result = Backup_(sourceFile);
            log.Info($"{(result.Copied ? "Committed" : "Already committed")}: {result.SourceFile.FullName} -> {result.TargetFile.FullName}");
            return result;
        }

        protected virtual BackupResult Backup_(FileInfo sourceFile) => additionalBackup.Backup(sourceFile);

        public virtual void Dispose()
        {
        }
    }
}
