/*
 * Pairs each local backup location with a backup location that has the same source directory.
 */
using SimpleBackup.IO;
using System.Collections.Generic;
using System.Linq;

namespace SimpleBackup.Core;

public class BackupCopyLocations
{
    public static IEnumerable<BackupCopyLocation> From(
        IEnumerable<BackupLocation> localBackupLocations, 
        IEnumerable<BackupLocation> backupLocations)
    {
        foreach (BackupLocation localBackupLocation in localBackupLocations)
        {
            // Only the first backup location with an equal source is used. Local locations without
            // a match yield nothing, and the pairs are produced lazily on each enumeration.
            BackupLocation backupLocation = 
                backupLocations.FirstOrDefault(backupLocation => 
                    backupLocation.Source.EqualTo(localBackupLocation.Source));

            if (backupLocation != null)
            {
                yield return new BackupCopyLocation(localBackupLocation, backupLocation);
            }
        }
    }
}
