/*
 * Kinds of backup run; Unknown is first, so it is the enum's default value.
 */
namespace SimpleBackup.Data
{
    public enum BackupOperation { Unknown, Normal, AdditionalOnly, Init, Remove, RestoreSettings}
}
