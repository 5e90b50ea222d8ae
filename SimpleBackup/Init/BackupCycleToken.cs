/*
 * Marks a backup cycle as in progress by writing its backup locations to a token file. The file is
 * also tracked in a shared static list until Dispose removes it from that list and deletes it.
 */
using SimpleBackup.Core;
using SimpleBackup.IO;
using System;
using System.Collections.Generic;
using System.IO;

namespace SimpleBackup.Init;

class BackupCycleToken : IDisposable {

    /// <summary>
    /// Token files written but not yet disposed; the list is static, so it is shared by every
    /// instance.
    /// </summary>
    private static readonly List<FileInfo> unreleasedTokenFiles = new();

    public static IEnumerable<FileInfo> UnreleasedTokenFiles => unreleasedTokenFiles;

    private readonly FileInfo backupCycleTokenFile;

    public BackupCycleToken(FileInfo backupCycleTokenFile, IEnumerable<BackupLocation> backupLocations) {
        this.backupCycleTokenFile = backupCycleTokenFile;
        BackupCycleFile.WriteLocations(backupCycleTokenFile, backupLocations);
        unreleasedTokenFiles.Add(backupCycleTokenFile);
    }

    public void Dispose() {
        unreleasedTokenFiles.Remove(backupCycleTokenFile);
        backupCycleTokenFile.DeleteIfExists();
    }
}
