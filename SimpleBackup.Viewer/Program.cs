/*
 * Exits with 0 on success, after help, or when the coordinator runs no backup, and with 1 when the
 * options are wrong or an exception escapes. With the GUI, the backup runs on a worker thread
 * while the form's message loop runs on the STA main thread. Both share one Status; once the loop
 * ends, the backup is told to stop and the thread is joined.
 */
using System.Reflection;
using SimpleBackup.Commands;
using SimpleBackup.Data;
using SimpleBackup.Init;
using Sofa.CliArguments;
using Sofa.Log;

namespace SimpleBackup.Viewer;

/// <summary>
/// The start: a command word goes to the <see cref="CommandProcessor"/>, anything else is a backup
/// run by the <see cref="BackupCoordinator"/>, with --gui beside the <see cref="MainForm"/>.
/// </summary>
static class Program
{
    private static readonly ILogger log = LogManager.GetLogger(MethodBase.GetCurrentMethod()!.DeclaringType!.FullName);

    [STAThread]
    static int Main(string[] args)
    {
        try
        {
            var commandLineOptions = new CommandLineOptions(args);
            LogConfig.Init(commandLineOptions.Global.LogLevel);

            var commandProcessor = new CommandProcessor();
            if (commandProcessor.Find(commandLineOptions.Command) != null)
            {
                // Passes the arguments from the command word onward, so CommandProcessor.Run finds
                // the command as the first element and anything before it is dropped.
                commandProcessor.Run(args.SkipWhile(arg => arg != commandLineOptions.Command).ToArray());
                return 0;
            }
            return Backup(args);
        }
        catch (OptionsExitException)
        {
            // Command.ShowHelp throws this after printing help, so it counts as success.
            return 0;
        }
        catch (OptionsException exception)
        {
            log.Error(exception.Message);
            return 1;
        }
        catch (Exception exception)
        {
            log.Error($"{exception.GetType()}: {exception.Message}");
            return 1;
        }
    }

    private static int Backup(string[] args)
    {
        var coordinator = new BackupCoordinator(args);
        if (!coordinator.NormalOperation)
        {
            return 0;
        }

        var options = coordinator.CommandLineBackupOptions;
        var status = new Status();

        if (options.MinimizeConsole)
        {
            ConsoleWindow.Minimize();
        }

        if (!options.OpenGui)
        {
            return RunBackup(coordinator, status);
        }

        var mainForm = new MainForm(status, options.HideGui, options.QuitGui);
        if (options.HideConsole)
        {
            mainForm.HideConsole();
        }
        int exitCode = 0;
        // exitCode is written on the backup thread and read only after Join, which makes the write
        // visible here.
        var backupThread = new Thread(() => exitCode = RunBackup(coordinator, status));
        backupThread.Start();
        // Blocks until the form closes.
        Application.Run(mainForm);

        // The window was closed through its menu: the backup stops too.
        status.StopBackup();
        // Waits for RunBackup to return, including its finally, before the exit code is read.
        backupThread.Join();
        return exitCode;
    }

    private static int RunBackup(BackupCoordinator coordinator, Status status)
    {
        try
        {
            coordinator.Start(status, () => { });
            return 0;
        }
        catch (Exception exception)
        {
            log.Error($"{exception.GetType()}: {exception.Message}");
            return 1;
        }
        finally
        {
            // Set in finally so the state becomes Finished whether the backup succeeded or threw.
            status.State = BackupState.Finished;
        }
    }
}
