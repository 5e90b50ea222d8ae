using SimpleBackup.FileFilter.RestrictionItems;
using SimpleBackup.IO;
using SimpleBackup.IO.FileDirect;
using SimpleBackup.Util;

namespace SimpleBackup.FileFilter;

public class Restrictions
{
    private readonly DirectoryInfo sourceBaseDirectory;
    private readonly SortedList2<DirectoryInfo, RestrictionFile> restrictions;

    public Restrictions(DirectoryInfo sourceBaseDirectory, IFileAccess fileAccess)
    {
        this.sourceBaseDirectory = sourceBaseDirectory;
        restrictions = new(comparer: FileSystemInfoComparer.Instance)
        {
            DefaultValue = directory => new RestrictionFile(directory, fileAccess),
        };
    }

    private IEnumerable<RestrictionFile> GetRestrictionFiles(DirectoryInfo directory)
    {
        var backupBaseRestrictions = from dir in directory.ParentsUntil(sourceBaseDirectory)
                                     select restrictions[dir];

        return backupBaseRestrictions;
    }

    // Overriding inherited restrictions (i.e. specifying new rules for this very directory), does not make sense,
    // as a simple file copy process cannot do this - the backup destination that it uses was already determined
    // somewhere far away, based on hundreds of other restrictions ;)
    public bool Excluded(DirectoryInfo sourceDirectory)
    {
        // Skip the first RESTRICTION_FILE_NAME check for the backup base directory:
        // We're currently backing it up, so we cannot rely on it anymore...
        if (sourceDirectory.Parent == null)
            return false;

        return GetRestrictionFiles(sourceDirectory).Any(restriction => restriction.Excluded(sourceDirectory));
    }

    private IEnumerable<RestrictionFile> GetRestrictionFiles(FileInfo file) => GetRestrictionFiles(file.Directory!);

    public bool Excluded(FileInfo file) => GetRestrictionFiles(file).Any(restriction => restriction.Excluded(file));

    public bool Restricted(FileInfo file) => GetRestrictionFiles(file).Any(restriction => restriction.Restricted(file));

    public Restriction GetRestriction(FileInfo file) => GetRestrictionFiles(file).First(restriction => restriction.Restricted(file)).GetRestriction(file);

    public bool ToBeProcessed(FileInfo file) => GetRestrictionFiles(file).Any(restriction => restriction.ToBeProcessed(file));

    public FileProcess GetFileProcess(FileInfo file) => GetRestrictionFiles(file).First(restriction => restriction.ToBeProcessed(file)).GetFileProcess(file);
}
