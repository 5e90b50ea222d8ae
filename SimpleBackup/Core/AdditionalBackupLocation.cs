using System.IO;

namespace SimpleBackup.Core;

/// <summary>
/// Places for source and backup files used only in <see cref="AdditionalBackup"/>
/// </summary>
public class AdditionalBackupLocation : BackupLocation
{
    public AdditionalBackupLocation(DirectoryInfo source, DirectoryInfo backup) : base(source, backup)
    {
        TargetSubDirectoryName = AdditionalBackup.additional;
    }
}
