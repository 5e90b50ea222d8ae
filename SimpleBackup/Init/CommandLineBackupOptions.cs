/*
 * Turns the backup command line into typed settings. The constructor registers one Option per
 * switch, each with a callback that writes a property, appends the --log option from
 * GlobalOptions, runs the parser, and then calls VerifyOptions to check the final combination.
 * Several callbacks read properties that earlier callbacks set, so which combinations are accepted
 * depends on the order in which the parser runs them. BackupOperation records the chosen mode: -s,
 * -t and -f set it to Normal, while -i, --restore-settings, -ao and --remove each set their own
 * mode. Invalid input surfaces as OptionsException, and help or --version end parsing with
 * OptionsExitException.
 */
using Sofa.CliArguments;
using SimpleBackup.Data;
using SimpleBackup.Users;
using log = Sofa.Log.LogManager;

namespace SimpleBackup.Init;

/// <summary>
/// Holds the result of one parse. Every value is fixed once the constructor returns, except
/// StatisticsOnConsoleNoOfFiles, which has a public setter, and BackupOperation, which can be set
/// within the assembly.
/// </summary>
public class CommandLineBackupOptions
{
    /// <summary>
    /// Receives the keyless argument unchanged and stays "backup" when no keyless value is
    /// assigned.
    /// </summary>
    public string Command { get; private set; } = "backup";
    public GlobalOptions Global { get; }

    /// <summary>
    /// Without -f, both -s and -t must be given; with -f, neither may be given, as VerifyOptions
    /// enforces.
    /// </summary>
    public string? SourceDirectory { get; private set; } = null;
    public string? TargetDirectoryBase { get; private set; } = null;
    public string? SourceTargetPairFile { get; private set; } = null;
    public string? EncryptedVolume { get; private set; } = null;
    public bool AutoDetectEncryptedVolume { get; private set; } = false;
    public bool AdjustDriveLetter { get; private set; } = false;
    public bool IgnoreFileListV1 { get; private set; } = false;
    /// <summary>
    /// Stays -1 unless --no-of-files supplies a value that long.TryParse accepts.
    /// </summary>
    public long StatisticsOnConsoleNoOfFiles { get; set; } = -1;
    public UserCredentials2? UserCredentials { get; private set; } = null;
    /// <summary>
    /// Set to true by -u and to false by --no-rights-check, so when both are given, the callback
    /// that runs last decides.
    /// </summary>
    public bool CheckFileAccessRights { get; private set; } = false;

    public string? PrepareTargetDirectoryBaseBase { get; private set; } = null;
    public bool PrepareTargetDirectoryRecursively { get; private set; } = false;

    public bool RestoreSettings { get; private set; } = false;
    public string? RestoreSettingsFile { get; private set; } = null;

    public bool Simulate { get; private set; } = false;

    public bool MinimizeConsole { get; private set; } = false;
    public bool HideConsole { get; private set; } = false;

    public bool OpenGui { get; private set; } = false;
    public bool HideGui { get; private set; } = false;
    public bool QuitGui { get; private set; } = false;

    /// <summary>
    /// Stays Unknown until an option picks a mode, and VerifyOptions rejects Unknown. Each
    /// mode-setting callback overwrites the previous choice, so if -s runs after -ao, the result is
    /// Normal.
    /// </summary>
    public BackupOperation BackupOperation { get; internal set; } = BackupOperation.Unknown;

    public CommandLineBackupOptions(string[] args)
    {
        var options = new Options();
        // The entry with OptionKeys.Empty shows the full help; Help.ShowExit throws
        // OptionsExitException, so parsing stops there.
        options.Add(new Option { OptionKeys = OptionKeys.Empty, OnOption = (optionArgs) => Help.ShowExit(optionArgs.OptionHelp) });
        // The keyless value is stored whole in Command, whereas CommandLineOptions keeps only its
        // first word.
        options.Add(new Option { OptionKeys = OptionKeys.Keyless, OnOption = (optionArgs) => Command = optionArgs.Value });
        options.Add(new Option { OptionKeys = new("-h", "-help"), OnOption = (optionArgs) => Help.ShowExit(optionArgs.OptionHelp), OptionHelp = "shows help" });
        // Prints the name and version, then throws OptionsExitException so that no backup runs.
        options.Add(new Option { OptionKeys = new("--version"), OnOption = (optionArgs) => { Console.WriteLine(ApplicationInfo.NameVersion);  throw new OptionsExitException(); }, OptionHelp = "shows the application version" });
        // -s, -t and -f each switch the mode to Normal, which also overrides an earlier -ao, -i,
        // --remove or --restore-settings.
        options.Add(new Option {
            OptionKeys        = new("-s")
        ,   OnOption          = (optionArgs) => { SourceDirectory = optionArgs.Value; BackupOperation = BackupOperation.Normal; }
        ,   ParametersHelp    = "<source directory>"
        ,   OptionHelp        = "(s)ource directory, e. g. D:\\Daten"
        });
        options.Add(new Option {
            OptionKeys        = new("-t")
        ,   OnOption          = (optionArgs) => { TargetDirectoryBase = optionArgs.Value; BackupOperation = BackupOperation.Normal; }
        ,   ParametersHelp    = "<target directory>"
        ,   OptionHelp        = "(t)arget directory, e. g. P:\\Backup\\Daten"
        });
        options.Add(new Option {
            OptionKeys        = new("-f")
        ,   OnOption          = (optionArgs) => { SourceTargetPairFile = optionArgs.Value; BackupOperation = BackupOperation.Normal; }
        ,   ParametersHelp    = "<file name>"
        ,   OptionHelp        = "path of the (f)ile containing pairs of source and target directories. Place each source/target directory pair at a separate line and delimit source from target directory by a semicolon."
        });
        // Sets only a flag; the --encvol callback reads it to refuse the combination.
        options.Add(new Option {
            OptionKeys        = new("--autoenc")
        ,   OnOption          = (_) => AutoDetectEncryptedVolume = true
        ,   OptionHelp        = "Autodetect the encrypted volume to be used by TrueCrypt/VeraCrypt. " +
                                $"Use for that purpose the values stored in the settings file {Settings.SettingsFile.FullName}. " +
                                $"Omit this parameter if you do not want to use TrueCrypt/VeraCrypt. " +
                                "You should not combine it with --encvol. --autoenc takes precedence.\n" +
                                "Example: SimpleBackup -f backupFiles.txt --autoenc"
        });
        options.Add(new Option {
            OptionKeys        = new("--encvol")
        ,   OnOption          = (optionArgs) =>
                                {
                                    EncryptedVolume = optionArgs.Value;
                                    // EncryptedVolume is stored before the check. The conflict is
                                    // caught only if the --autoenc callback has already run,
                                    // because the check reads AutoDetectEncryptedVolume as it
                                    // stands at that moment.
                                    if (AutoDetectEncryptedVolume) throw new OptionsException("--encvol cannot be combined with --autoenc");
                                }
        ,   ParametersHelp    = "<volume>"
        ,   OptionHelp        = "The encrypted volume to be used by TrueCrypt. " +
                                $"Omit this parameter if you do not want to use TrueCrypt/VeraCrypt. " +
                                "You should not combine it with --autoenc. --autoenc takes precedence.\n" +
                                "Example: SimpleBackup -f backupFiles.txt --encvol \\Device\\Harddisk2\\Partition1"
        });
        options.Add(new Option {
            OptionKeys        = new("--adjust-drive")
        ,   OnOption          = (_) => AdjustDriveLetter = true
        ,   OptionHelp        = "Adjusts the backup drive letter if needed, e. g. G:\\Backup -> H:\\Backup. " +
                                "The drive letter is adjusted if all of these conditions apply: The target drive is not encrypted, " +
                                "it is an external drive, the external drive is the only known external drive, " +
                                "the backup directory does not exist. \"Known\" means that this drive has already been used for " +
                                "a backup cycle and therefore is listed in the settings file."
        });
        options.Add(new Option {
            OptionKeys        = new("--ignore-v1")
        ,   OnOption          = (_) => IgnoreFileListV1 = true
        ,   OptionHelp        = "Ignores files previously backed if they are stored in file lists (files.siba) that do not " +
                                "yet contain fileHashCodes for fast file comparison (v1)."
        });
        options.Add(new Option {
            OptionKeys        = new("--no-of-files")
        ,   OnOption          = (optionArgs) =>
                                {
                                    // Non-numeric input such as "abc" throws OptionsException;
                                    // "500" stores 500.
                                    if (!long.TryParse(optionArgs.Value, out var result))
                                        throw new OptionsException("Invalid value for --no-of-files: " + optionArgs.Value);
                                    StatisticsOnConsoleNoOfFiles = result;
                                }
        ,   ParametersHelp    = "<no of files>"
        ,   OptionHelp        = "The number of files until the statistics shall be dumped to the Console; -1 disables " +
                                "this function and is the default value."
        });
        options.Add(new Option {
            OptionKeys        = new("-u", "--user")
        ,   OnOption          = (optionArgs) => { UserCredentials = UserCredentials2.From(optionArgs.Value); CheckFileAccessRights = true; }
        ,   ParametersHelp    = @"<domain\username:password>"
        ,   OptionHelp        = @"The (u)ser to be used for the backup process, format: domain\username:password. This user must have at least read/write access to the target directory and read access to the source directory."
        });
        options.Add(new Option {
            OptionKeys        = new("--pass")
        ,   OnOption          = (optionArgs) =>
                                {
                                    // --pass needs credentials from -u to be in place already. It
                                    // keeps their Domain and UserName and replaces only the
                                    // password, e.g. when the password contains a colon that -u
                                    // cannot carry.
                                    if (UserCredentials == null) throw new OptionsException("--pass cannot be used without -u");
                                    var password = optionArgs.Value;
                                    UserCredentials = new UserCredentials2(UserCredentials.Domain, UserCredentials.UserName, password);
                                }
        ,   ParametersHelp    = "<password>"
        ,   OptionHelp        = "The password to be used together with the user (-u) for the backup process. Use this " +
                                "options if the password contains a colon and therefore cannot be passed with -u domain\\username:password."
        });
        options.Add(new Option {
            OptionKeys        = new("--no-rights-check")
        ,   OnOption          = (_) => CheckFileAccessRights = false
        ,   OptionHelp        = "Disables the check for appropriate file access rights. This check is performed before the " +
                                "backup process starts and only if there is a user defined with the option -u."
        });
        options.Add(new Option {
            OptionKeys        = new("-i", "--init")
        ,   OnOption          = (optionArgs) =>
                                {
                                    // The mode and directory are assigned before the checks, so
                                    // the state is already changed when an exception is thrown. A
                                    // null or empty value is rejected.
                                    BackupOperation = BackupOperation.Init;
                                    PrepareTargetDirectoryBaseBase = optionArgs.Value;
                                    if (string.IsNullOrEmpty(PrepareTargetDirectoryBaseBase))
                                        throw new OptionsException("Name of target directory base missing.");
                                    // Only -s, -t or -f callbacks that ran earlier are caught
                                    // here; one that runs later sets BackupOperation back to
                                    // Normal instead.
                                    if (SourceDirectory != null || TargetDirectoryBase != null || SourceTargetPairFile != null)
                                        throw new OptionsException("Use -i without any other directory specifications (without -s, -t, -f)");
                                }
        ,   ParametersHelp    = "<backup directory to initialize>"
        ,   OptionHelp        = "(I)nitializes the target directory base, e. g. P:\\Backup, with file access rights - full control " +
                                "for the backup process user and read/execute for everyone. Use this option always together with the option -u." +
                                "\nExample: SimpleBackup -i P:\\Backup"
        });
        options.Add(new Option {
            OptionKeys          = new("--restore-settings")
        ,   OnOption            = (optionArgs) =>
                                
                                {
                                    // Like -i, this refuses directories only if their callbacks
                                    // already ran. Unlike -i, RestoreSettingsFile takes the value
                                    // as given, with no emptiness check.
                                    BackupOperation = BackupOperation.RestoreSettings;
                                    RestoreSettings = true;
                                    RestoreSettingsFile = optionArgs.Value;
                                    if (SourceDirectory != null || TargetDirectoryBase != null || SourceTargetPairFile != null)
                                        throw new OptionsException("Use --restore-settings without any other directory specifications (without -s, -t, -f)");
                                }
        ,   ParametersHelp    = "<settings file to restore>"
        ,   OptionHelp        = "Restores the settings file with the data from the log files located in the same directory as the settings file. " +
                                "Only adds the records missing in the settings file. Creates a new settings file if it is corrupt or if it is missing. " +
                                $"If the file name is not specified, takes the default settings file {Settings.SettingsFile}.\n" +
                                $"Example: SimpleBackup --restore-settings D:\\temp\\SimpleBackup2\\SimpleBackup2-Settings.xlsx"
        });
        // -ao only sets the mode; VerifyOptions applies the same directory rules to it as to
        // Normal.
        options.Add(new Option {
            OptionKeys          = new("-ao", "--additional-only")
        ,   OnOption            = (_) => BackupOperation = BackupOperation.AdditionalOnly
        ,   OptionHelp          = "Performs an additional backup only. It only saves commited files. " +
                                  "These are files backed up with the commit or autocommit command."
        });
        // --remove needs no directories here, and VerifyOptions accepts it without further checks.
        options.Add(new Option {
            OptionKeys          = new("--remove")
        ,   OnOption            = (_) => BackupOperation = BackupOperation.Remove
        ,   OptionHelp          = "Removes backup data in the target directory. " +
                                  $"Mark the backup sets to be removed in the settings file {Settings.SettingsFile.FullName} with the keyword 'remove' in the column BackupOperation."
        });
        options.Add(new Option {
            OptionKeys          = new("--sim")
        ,   OnOption            = (_) => Simulate = true
        ,   OptionHelp          = "Simulates the backup process, i. e. does all except writing files to the backup disk"
        });
        options.Add(new Option {
            OptionKeys          = new("--minimize")
        ,   OnOption            = (_) => MinimizeConsole = true
        ,   OptionHelp          = "Minimizes the console on startup"
        });
        options.Add(new Option {
            OptionKeys          = new("--gui")
        ,   OnOption            = (_) => OpenGui = true
        ,   OptionHelp          = "Opens a GUI to show the backup progress"
        });
        // --hide, --hidegui and --quitgui each require that the --gui callback has already set
        // OpenGui; otherwise they throw.
        options.Add(new Option {
            OptionKeys          = new("--hide")
        ,   OnOption            = (_) => { if (!OpenGui) throw new OptionsException("Use option --hide only together with option --gui."); HideConsole = true; }
        ,   OptionHelp          = "Hides the console on startup. Works only if there is a GUI (--gui). Use the GUI menu to show the console when it is hidden."
        });
        options.Add(new Option {
            OptionKeys          = new("--hidegui")
        ,   OnOption            = (_) => { if (!OpenGui) throw new OptionsException("Use option --hidegui only together with option --gui."); HideGui = true; }
        ,   OptionHelp          = "Hides the GUI on startup by sending it to the tray. Works only if there is a GUI (--gui)."
        });
        options.Add(new Option {
            OptionKeys          = new("--quitgui")
        ,   OnOption            = (_) => { if (!OpenGui) throw new OptionsException("Use option --quitgui only together with option --gui."); QuitGui = true; }
        ,   OptionHelp          = "Automatically closes the GUI after the backup process has finished. Works only if there is a GUI (--gui)."
        });

        // Global is created here so that its --log option takes part in the same parse. The
        // getter-only property can be assigned only in the constructor.
        Global = new GlobalOptions();
        options.Add(Global.Options);

        // Unknown option keys are set to raise an exception here, unlike CommandLineOptions, which
        // tolerates them.
        var argumentParser = new ArgumentParser { ExceptionOnUnknownOption = true };
        var arguments = new Arguments { AsArray = args };
        argumentParser.Parse(arguments, options);
        
        // Verification runs after all callbacks because it judges the final combination rather
        // than single options.
        VerifyOptions();
    }

    /// <summary>
    /// Checks only the directory arguments of the chosen mode; Init, Remove and RestoreSettings
    /// pass without further checks.
    /// </summary>
    private void VerifyOptions()
    {
        switch (BackupOperation)
        {
            case BackupOperation.Unknown:
                // Reached when no option set a mode, e.g. when only --sim or --log is given.
                throw new OptionsException("Backup options missing.\nCall SimpleBackup -h if you need any help.");
            case BackupOperation.Normal:
            case BackupOperation.AdditionalOnly:
                // Without -f, both directories are needed, so "-s D:\Data" alone throws.
                if (SourceTargetPairFile == null)
                {
                        if (SourceDirectory == null || TargetDirectoryBase == null)
                        throw new OptionsException("Source (-s) and/or target (-t) directory or source/target file (-f) missing.\n" +
                                                    "Call SimpleBackup -h if you need any help.");
                } else
                {
                    // With -f, neither -s nor -t may be present, so "-f pairs.txt -t P:\Backup"
                    // throws.
                    if (SourceDirectory != null || TargetDirectoryBase != null)
                        throw new OptionsException("Do not specify source (-s) and/or target (-t) directory together with source/target file (-f).\n" +
                                                    "Call SimpleBackup -h if you need any help.");
                }
                break;
            case BackupOperation.Init:
                break;
            case BackupOperation.Remove:
                break;
            case BackupOperation.RestoreSettings:
                break;
        }
    }
}
