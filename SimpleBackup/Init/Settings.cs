/*
 * Holds the fixed locations of the settings, log and source/target pair files, all below a
 * SimpleBackup2 folder in the user's application data folder, plus a constant port number.
 */
using SimpleBackup.Core;
using SimpleBackup.IO;

namespace SimpleBackup.Init;

public class Settings
{
    public const int SimpleBackupPortNo                             = 5204;

    public static DirectoryInfo SettingsDirectory                   { get; } = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)).SubDirectory("SimpleBackup2");
    public static FileInfo SettingsFile                             { get; } = SettingsDirectory.File("SimpleBackup2-Settings.xlsx");
    public static FileInfo SettingsFileBackup                       { get; } = SettingsDirectory.File("SimpleBackup2-Settings_backup.xlsx");
    /// <summary>
    /// Computed once when the class is first used, so one process writes to a single log file whose
    /// name comes from BackupSubDirectories.GetNewName.
    /// </summary>
    public static FileInfo LogFile                                  { get; } = SettingsDirectory.File($"SimpleBackup2-{BackupSubDirectories.GetNewName()}.log");
    public static FileInfo ErrorsFile                               { get; } = SettingsDirectory.File("SimpleBackup2-Errors.log");
    public static DirectoryInfo SourceTargetPairFilesDirectory      { get; } = SettingsDirectory.SubDirectory("SourceTarget");
    public static FileInfo SourceTargetPairFileDefault              { get; } = SourceTargetPairFilesDirectory.File("Default.txt");
}
