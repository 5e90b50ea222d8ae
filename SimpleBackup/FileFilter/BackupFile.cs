using SimpleBackup.FileFilter.RestrictionItems;

namespace SimpleBackup.FileFilter;

/// <summary>
/// A file and the information how which
/// restriction items would delete it.
/// </summary>
public class BackupFile
{
    public FileInfo File { get; }
    public DateTime BackupDate { get; }
    public SortedList<RestrictionItem, bool> ToBeDeleted = new(new RestrictionItemComparer());

    public BackupFile(FileInfo file, DateTime backupDate)
    {
        File = file;
        BackupDate = backupDate;
    }

    /// <summary>
    /// `true` if all restriction items would delete this file.
    /// </summary>
    public bool ToBeDeletedByAllRestrictionItems => ToBeDeleted.Any() && ToBeDeleted.All(toBeDeleted => toBeDeleted.Value);

    public override string ToString()
    {
        return $"{File.Name}, backed up {BackupDate}";
    }
}
