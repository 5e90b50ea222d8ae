/*
 * Hands a file to each committer whose location source contains it, and disposes all committers
 * together.
 */
using SimpleBackup.Util;
using static SimpleBackup.Core.AdditionalBackup;

namespace SimpleBackup.Commands
{
    /// <summary>
    /// One committer per backup location; a file goes to those whose source holds it.
    /// </summary>
    public class Committers : IDisposable
    {
        private readonly IEnumerable<Committer> committers;

        public Committers(IEnumerable<Committer> committers)
        {
            // Materialized once, so committers created by a Select are built a single time rather
            // than on every enumeration.
            this.committers = committers.ToArray();
        }

        /// <summary>
        /// ToArray makes the commits happen now; a lazy query would commit nothing when the result
        /// is ignored, as in CommitCommand.
        /// </summary>
        public IEnumerable<BackupResult> Backup(FileInfo sourceFile) =>
            committers.Where(committer => PathLib.IsWithinSubDirectories(committer.BackupLocation.Source, sourceFile))
                .Select(committer => committer.Backup(sourceFile))
                .ToArray();

        public void Dispose()
        {
            foreach (var committer in committers)
            {
                committer.Dispose();
            }
        }
    }
}
