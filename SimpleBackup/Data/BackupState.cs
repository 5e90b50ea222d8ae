/*
 * Backup progress state: Running until the run finishes, then Finished.
 */
namespace SimpleBackup.Data
{
    public enum BackupState { Running, Finished }
}
