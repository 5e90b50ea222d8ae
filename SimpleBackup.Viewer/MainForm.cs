/*
 * Shows the progress of a backup held in a shared Status object by refreshing labels, the gauge
 * chart and the tray icon on each timer tick. The tick handler switches the timer off and renders
 * the status on the UI thread. The timer is switched back on only after rendering, so refreshes
 * never overlap. After each refresh it checks whether the state has just turned from Running to
 * Finished, and then closes or restores the window. Closing the window only hides it to the tray,
 * unless the exit came through Close or the backup's cancellation token is set.
 */
using SimpleBackup.Crawler;
using SimpleBackup.Data;
using SimpleBackup.Init;
using SimpleBackup.Util;
using SimpleBackup.Viewer.Properties;
using System.Drawing;
using System.Reflection;

namespace SimpleBackup.Viewer;

public partial class MainForm : Form
{
    private readonly Status status;
    private readonly bool startMinimized;
    private readonly bool closeWhenFinished;

    /// <summary>
    /// Set only by the Close override; FormClosing reads it to tell a real exit from a close that
    /// should just hide the window.
    /// </summary>
    private bool closingAllowed = false;
    /// <summary>
    /// Starts as Running so that a backup already Finished on the first tick still counts as a
    /// transition and triggers close or restore once.
    /// </summary>
    private BackupState lastBackupState = BackupState.Running;

    public MainForm(Status status, bool startMinimized, bool closeWhenFinished)
    {
        this.status = status;
        this.startMinimized = startMinimized;
        this.closeWhenFinished = closeWhenFinished;

        this.InitializeComponent();
        this.Text = Caption();
        InitTrayIconContextMenu();

        // A form created minimized goes straight to the tray here.
        SynchronizeWindowState();
    }

    private static string Caption()
    {
        Version? version = Assembly.GetEntryAssembly().GetName().Version!;
        string buildString = $"{version.Major}.{version.Minor}.{version.Build}";
        return $"SimpleBackup (v{buildString})";
    }

    private void MainForm_Shown(object sender, EventArgs e)
    {
        if (this.startMinimized)
        {
            MinimizeToTray();
        }
    }

    private void MainForm_Resize(object sender, EventArgs e)
    {
        SynchronizeWindowState();
    }

    private void ExitToolStripMenuItem_Click(object sender, EventArgs e)
    {
        this.Close();
    }

    /// <summary>
    /// Hides Form.Close, so only calls made through this class set the flag; a call through a Form
    /// reference skips it.
    /// </summary>
    new private void Close()
    {
        this.closingAllowed = true;
        base.Close();
    }

    private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
    {
        // An explicit exit or a cancelled backup lets the window close and shows the console
        // again; anything else is cancelled and hidden to the tray.
        if (this.closingAllowed || this.status.CancellationToken.IsCancellationRequested)
        {
            ConsoleWindow.Show();
        }
        else
        {
            e.Cancel = true;
            MinimizeToTray();
        }
    }

    public void HideConsole()
    {
        // Unchecking the menu item and reusing UpdateConsoleVisibility keeps the check mark and
        // the console in step.
        this.consoleToolStripMenuItem.CheckState = CheckState.Unchecked;
        UpdateConsoleVisibility();
    }

    private void UpdateConsoleVisibility()
    {
        if (this.consoleToolStripMenuItem.Checked)
        {
            ConsoleWindow.Show();
        }
        else
        {
            ConsoleWindow.Hide();
        }
    }

    /// <summary>
    /// CheckOnClick is set on this item, so Checked is already toggled when this runs.
    /// </summary>
    private void ConsoleToolStripMenuItem_Click(object sender, EventArgs e) => UpdateConsoleVisibility();

    private void MainForm_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.KeyCode == Keys.Escape)
        {
            MinimizeToTray();
        }
    }

    private void RefreshTimer_Tick(object sender, EventArgs e)
    {
        // Disabling first stops a slow refresh from stacking ticks; ShowStatus re-enables the
        // timer at its end, even after an exception.
        this.refreshTimer.Enabled = false;
        ShowStatus();
        CloseOrShowNormalWhenFinished();
    }

    private void CloseOrShowNormalWhenFinished()
    {
        var state = status.State;
        // Only the Running to Finished edge counts, so close or restore happens once, not on every
        // later tick.
        bool anyFinished = this.lastBackupState == BackupState.Running && state == BackupState.Finished;
        if (anyFinished)
        {
            if (this.closeWhenFinished)
            {
                Close();
            }
            else
            {
                ShowNormal();
            }
        }

        this.lastBackupState = state;
    }

    private void ErrorsToFile(FileInfo errorsFile)
    {
        // Each error's LogString lines are flattened, so one error may take several lines; the
        // file is overwritten each time.
        File.WriteAllLines(errorsFile.FullName, status.Errors
            .SelectMany(error => new FileCrawlError(error).LogString)
        );
    }

    private void ShowStatus()
    {
        try
        {
            // Invoke runs the body on the UI thread and waits; any exception, including an unknown
            // state, is caught below and its message is shown in the current-file label.
            this.Invoke(()=>
            {
                switch (this.status.State)
                {
                    case BackupState.Running:
                        IconState = IconStateEnum.Running; break;
                    case BackupState.Finished:
                        IconState = IconStateEnum.Finished; break;
                    default:
                        throw new ArgumentException($"Unknown backup state: {status.State}");
                }

                SetTrayIconText();


                var sum = new StatusSum(this.status);

                this.statusChart.Percentage = sum.Percentage;
                this.statusChart.DiskSize = StatusSum.ToGBytes(this.status.DiskSizeBytes);
                this.statusChart.DiskUsed = StatusSum.ToGBytes(this.status.DiskUsedBytes);
                this.statusChart.BackedUp = StatusSum.ToGBytes(sum.NewBytesBackedUp);

                this.noOfFilesLabel.Text = $"{sum.NoOfFiles:n0}/{sum.NoOfFilesEstimated:n0}";
                this.noOfNewExistingFilesLabel.Text = $"{sum.NoOfNewFiles:n0} + {sum.NoOfExistingFiles:n0}";
                this.megaBytesLabel.Text = $"{sum.MBytesBackedUp:n0}/{sum.MBytesBackedUpEstimated:n0}";

                // Blank until the elapsed time is positive, avoiding division by zero; 600 MB over
                // 120 s shows 5.000.
                this.megabytesSecLabel.Text = !(sum.Duration.TotalSeconds > 0) ? "" :
                    $"{sum.MBytesBackedUp / sum.Duration.TotalSeconds:n3}";
                this.errorsLabel.Text = $"{sum.NoOfErrors:n0}";

                // Expected total time is elapsed time divided by AverageDone: 00:30:00 at 0.25
                // gives 02:00:00; at zero, only the elapsed time is shown.
                TimeSpan averageDuration = sum.AverageDone == 0 ? sum.Duration : sum.Duration / sum.AverageDone;
                this.durationLabel.Text = sum.AverageDone == 0 ? $"{sum.Duration:hh\\:mm\\:ss}" :
                    $"{sum.Duration:hh\\:mm\\:ss}/{averageDuration:hh\\:mm\\:ss}";
                // Start time followed by the expected end, start plus the expected total.
                this.until.Text = sum.AverageDone == 0 ? "" : $"{sum.StartTime} - {sum.StartTime + averageDuration:HH\\:mm\\:ss}";
                this.diskLabel.Text = $"{StatusSum.ToGBytes(this.status.DiskSizeBytes):n0}/{StatusSum.ToGBytes(this.status.DiskUsedBytes):n0}/{StatusSum.ToGBytes(sum.NewBytesBackedUp):n3}";

                this.currentFileLabel.Text =
                    new[]
                    {
                            this.status.State.ToString(),
                            BackupLocationText,
                            this.status.CurrentStatistics?.LastSourceFileBackedUp
                    }.NotEmpty().NewLineDelimitedString();
            });
        }
        catch (Exception ex)
        {
            this.currentFileLabel.Text = ex.Message;
        }
        this.refreshTimer.Enabled = true;
    }

    private string? BackupLocationText {
        get {
            var source = this.status?.CurrentStatistics?.BackupLocation?.Source;
            var backup = this.status?.CurrentStatistics?.BackupLocation?.Backup;
            // Null unless both source and backup are known, so callers can drop the line.
            return source == null || backup == null ? null :
                    source.FullName + " → " + backup.FullName;
        }
    }

    private void SetTrayIconText()
    {
        string text = new[]
        {
                "SimpleBackup",
                BackupLocationText
            }.NotEmpty().NewLineDelimitedString()!;
        // NotifyIcon.Text takes at most 63 characters on .NET Framework.
        this.trayIcon.Text = text.Substring(0, Math.Min(text.Length, 63));
    }

    private void ErrorsLabel_Click(object sender, EventArgs e)
    {
        // Rewrites the error list into the configured file before opening it with Process2.Start.
        var errorsFile = Settings.ErrorsFile;
        ErrorsToFile(errorsFile);
        Process2.Start(errorsFile.FullName);
    }

    private void TrayIcon_Click(object sender, EventArgs e)
    {
        ShowNormal();
    }

    private void InitTrayIconContextMenu()
    {
        ContextMenuStrip menu = new ContextMenuStrip();
        // Goes through the Close override, so the tray Exit really closes the form.
        menu.Items.Add("Exit", null, (_, _) => Close());
        trayIcon.ContextMenuStrip = menu;
    }

    private enum IconStateEnum
    {
        Running,
        Finished
    }

    private IconStateEnum IconState
    {
        set
        {
            try
            {
                // The window and the tray always get the same icon for a state.
                switch (value)
                {
                    case IconStateEnum.Running:
                        this.Icon = Resources.BackupIconRunning;
                        this.trayIcon.Icon = Resources.BackupIconRunning;
                        break;
                    case IconStateEnum.Finished:
                        this.Icon = Resources.BackupIconFinished;
                        this.trayIcon.Icon = Resources.BackupIconFinished;
                        break;
                }
            }
            catch (NullReferenceException) { }
        }
    }

    private void SynchronizeWindowState()
    {
        switch (this.WindowState)
        {
            case FormWindowState.Minimized:
                MinimizeToTray();
                break;
            case FormWindowState.Normal:
                break;
        }
    }

    private void ShowNormal()
    {
        base.Show();
        // Setting Normal after Show restores a minimized window; Activate then brings it to the
        // front.
        this.WindowState = FormWindowState.Normal;
        base.Activate();
    }

    private void MinimizeToTray()
    {
        // The tray icon is made visible before hiding, so the window stays reachable through a
        // tray click.
        this.trayIcon.Visible = true;
        Hide();
    }
}
