namespace SimpleBackup.FileFilter.RestrictionItems;

/// <summary>
/// Has no special attributes. It's presence instructs the backup process to create a hard link for the associated file instead of copying it if it hasn't changed.
/// </summary>
public class RestrictionHardLinked : RestrictionItem
{
    public override int OrderNo { get; } = 20;

    public RestrictionHardLinked() : base("hardLinked") { }

    public override bool TrySetValue(string value) => false;

    public override void MarkFilesToBeDeleted(BackupFiles backupFiles) { }
}
