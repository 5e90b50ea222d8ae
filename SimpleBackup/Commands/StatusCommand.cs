/*
 * For each file named on the command line, prints its path and then, for every backup location
 * whose source holds it, each existing copy in a backup cycle and each committed copy with its
 * write time. Locations come from all sections, not only the local backups, converted to their
 * additional form.
 */
using SimpleBackup.Core;
using SimpleBackup.IO;

namespace SimpleBackup.Commands
{
    public class StatusCommand : Command
    {
        public override string CommandString => "status";

        protected override string Description =>
            "Shows where files are backed up and their committed copies.\n" +
            "Example: SimpleBackup status abc.txt";

        protected override void Run()
        {
            var locations = Sections().ToAllBackupLocations().Select(location => location.ToAdditionalBackupLocation()).ToArray();
            foreach (var file in Files())
            {
                Console.WriteLine(file.FullName);
                foreach (var location in locations.Where(location => Util.PathLib.IsWithinSubDirectories(location.Source, file)))
                {
                    // The file's directory relative to the source, e.g. for source D:\src and a
                    // file in D:\src\docs, its copy is looked for in each cycle's docs
                    // sub-directory.
                    string relativeDirectory = Util.PathLib.GetRelativeDirectory(location.Source, file.Directory);
                    // Cycles come newest first, and a missing target directory yields none.
                    foreach (var backupDirectory in BackupSubDirectories.GetDirectories(location.TargetBase!))
                    {
                        var backupFile = backupDirectory.SubDirectory(relativeDirectory).File(file.Name);
                        if (backupFile.Exists)
                        {
                            Console.WriteLine($"- backed up: {backupFile.FullName}");
                        }
                    }
                    foreach (var committedFile in new AdditionalBackup(location).GetBackupFiles(file))
                    {
                        Console.WriteLine($"- committed: {committedFile.FullName} ({committedFile.LastWriteTime})");
                    }
                }
            }
        }
    }
}
