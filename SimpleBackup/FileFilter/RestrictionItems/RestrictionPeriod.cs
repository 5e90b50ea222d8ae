/*
 * Age-based retention: subclasses define what counts as the same period. After a backup, previous
 * backups are walked in the order PreviousBackupFiles yields them and marked for deletion under
 * this item.
 */
namespace SimpleBackup.FileFilter.RestrictionItems;

public abstract class RestrictionPeriod : RestrictionItem
{
	protected abstract bool SamePeriod(DateTime dateA, DateTime dateB);

    public RestrictionPeriod(string key) : base(key) { }

    /// <summary>
    /// A null value keeps the constructor's default MaxCopies and counts as valid; non-integers are
    /// rejected, and -1 disables the copy limit.
    /// </summary>
    public override bool TrySetValue(string value)
    {
        if(value == null)
            return true;

        if(int.TryParse(value, out int maxCopies))
        {
            MaxCopies = maxCopies;
            return true;
        }

        return false;
    }

    public int MaxCopies { get; set; }

	public override string ToString()
	{
		return $"{Key}:{MaxCopies}";
	}

    public override void MarkFilesToBeDeleted(BackupFiles backupFiles)
    {
        BackupFile thisBackupFile = backupFiles.CurrentBackupFile; // Always present (i.e. not null), as ToBeDeleted is only called AFTER the backup process has begun
        thisBackupFile.ToBeDeleted.Add(this, false);

        // Counts kept periods, starting at 1 for the current backup. Daily example, MaxCopies 3,
        // current Monday 10:00: Monday 08:00 is deleted, Sunday is kept (2), Saturday is kept (3),
        // and Friday is deleted.
        int keepCountdown = 1;
        foreach (var lastBackupFile in backupFiles.PreviousBackupFiles)
        {
            // Entry added only if absent, since Dictionary.Add throws on a duplicate key.
            if(!lastBackupFile.ToBeDeleted.ContainsKey(this))
                lastBackupFile.ToBeDeleted.Add(this, false);

            if(thisBackupFile == null)
            {
                lastBackupFile.ToBeDeleted[this] = false;
                keepCountdown++;
            }
            else if(SamePeriod(lastBackupFile.BackupDate, thisBackupFile.BackupDate))
            {
                lastBackupFile.ToBeDeleted[this] = true;
            }
            else if(MaxCopies != -1 && keepCountdown >= MaxCopies)
            {
                lastBackupFile.ToBeDeleted[this] = true;
            }
            else
            {
                lastBackupFile.ToBeDeleted[this] = false;
                keepCountdown++;
            }

            // Advances even for files marked for deletion, so each file is compared with its
            // direct predecessor in the walk.
            thisBackupFile = lastBackupFile;
        }
    }
}
