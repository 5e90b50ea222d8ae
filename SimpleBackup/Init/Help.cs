/*
 * Builds the complete usage text and logs it at Info level, then throws OptionsExitException so
 * the caller stops instead of continuing, which means ShowExit never returns normally. The text
 * combines the version, sample calls, the settings file path, the option help passed in by the
 * parser, and one line per command listed by a newly created CommandProcessor.
 */
using System.Reflection;
using Sofa.CliArguments;
using Sofa.Log;

namespace SimpleBackup.Init;

class Help
{
    /// <summary>
    /// The logger is named after this class's full name, read through reflection.
    /// </summary>
    private static readonly ILogger log = LogManager.GetLogger(MethodBase.GetCurrentMethod()!.DeclaringType!.FullName);

    public static void ShowExit(string fullOptionHelp)
    {
        var helpAboutCommands = string.Join(
            Environment.NewLine,
            new SimpleBackup.Commands.CommandProcessor().Commands.Select(command => $"- {command.CommandString}")
        );
        log.Info($$"""
            {{ApplicationInfo.NameVersion}}

            SimpleBackup -s D:\Data -t P:\Backup\Data -u domain\SimpleBackup:password --gui
            SimpleBackup -f backupFiles.txt --autoenc --gui
            SimpleBackup -f backupFiles.txt --encvol \Device\Harddisk2\Partition1

            SimpleBackup creates backups by copying files from source to target directories. To save disk space, it creates a 
            new file on the target device only if it has changed since the last backup cycle. Else only creates a hardlink to 
            the previously file backed up.

            Settings file: {{Settings.SettingsFile.FullName}}

            {{fullOptionHelp}}

            SimpleBackup also provides some commands:

            {{helpAboutCommands}}

            SimpleBackup status abc.txt

            Show specific help with SimpleBackup <command> -h, e. g. SimpleBackup status -h.

            """);
        throw new OptionsExitException();
    }
}
