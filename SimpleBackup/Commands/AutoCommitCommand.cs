/*
 * Runs until Enter is pressed. For each local backup location, a watcher hands changed files to
 * one shared set of tentative committers. Because of the using declaration, the committers are
 * disposed only when Run returns, after the watchers have been closed.
 */
using SimpleBackup.Commands.AutoCommit;

namespace SimpleBackup.Commands
{
    public class AutoCommitCommand : Command
    {
        public override string CommandString => "autocommit";

        protected override string Description =>
            "Watches the sources of the local backups and commits each changed file once it has settled; " +
            "a committed copy whose source vanishes within a minute is dropped again. Press Enter to stop.";

        protected override void Run()
        {
            var locations = Sections().ToLocalBackupLocations().ToArray();
            using var committers = new Committers(locations.Select(location => new TentativeCommitter(location)));
            var watchCommitters = new WatchCommitters(locations.Select(location => new WatchCommit(location, committers)));
            watchCommitters.Start();
            Console.WriteLine("Watching " + string.Join(", ", locations.Select(location => location.Source.FullName)) + ". Press Enter to stop.");
            // Blocks this thread while the watchers work.
            Console.ReadLine();
            watchCommitters.Close();
        }
    }
}
