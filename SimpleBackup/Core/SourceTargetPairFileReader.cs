namespace SimpleBackup.Core;

/// <summary>
/// Reads a source/target file: directories, one per line, in the sections [Source], [TrimSource],
/// [LocalBackup] and [Backup]; a line "source;target" adds to [Source] and [Backup].
/// </summary>
public class SourceTargetPairFileReader
{
    private readonly FileInfo file;

    public SourceTargetPairFileReader(FileInfo file)
    {
        this.file = file;
    }

    public BackupLocationSections GetSections()
    {
        BackupLocationSections sections = new();
        foreach (string line in File.ReadAllLines(file.FullName).Select(line => line.Trim()).Where(line => line.Length > 0))
        {
            if (BackupLocationSections.IsSection(line))
            {
                sections.SetCurrentSection(line);
            }
            else if (line.Split(';') is [var source, var backup])
            {
                sections.Source.Directories.Add(new DirectoryInfo(source.Trim()));
                sections.Backup.Directories.Add(new DirectoryInfo(backup.Trim()));
            }
            else
            {
                sections.Current.Directories.Add(new DirectoryInfo(line));
            }
        }
        sections.CheckFormat();
        return sections;
    }
}
