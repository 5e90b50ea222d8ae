/*
 * Commits each file named on the command line to every local backup whose source directory
 * contains it, using one Committer per local location. A file outside all sources is committed
 * nowhere.
 */
namespace SimpleBackup.Commands
{
    public class CommitCommand : Command
    {
        public override string CommandString => "commit";

        protected override string Description =>
            "Commits files: copies them into the _additional directory of each local backup whose source holds them.\n" +
            "Example: SimpleBackup commit abc.txt *.docx";

        protected override void Run()
        {
            using var committers = new Committers(Sections().ToLocalBackupLocations().Select(location => new Committer(location)));
            foreach (var file in Files())
            {
                committers.Backup(file);
            }
        }
    }
}
