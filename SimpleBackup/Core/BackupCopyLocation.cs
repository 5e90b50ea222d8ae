namespace SimpleBackup.Core;

/// <summary>
/// The committed files of a local backup (its _additional directory) as the source, and the
/// _additional directory of the backup as the target; used by the additional-only backup (-ao).
/// </summary>
public class BackupCopyLocation : BackupLocation
{
    public BackupCopyLocation(BackupLocation localBackupLocation, BackupLocation backupLocation)
        : base(localBackupLocation.ToAdditionalBackupLocation().Target!, backupLocation.Backup)
    {
        RelativeDirectory = backupLocation.RelativeDirectory;
        TargetSubDirectoryName = AdditionalBackup.additional;
    }
}
