/*
 * Tests the main window through reflection: Tick calls its private refresh-timer handler directly,
 * and FormControl reads private control fields by name, so no real timer is awaited. Renaming that
 * handler or any field used here breaks the tests at run time with a null reference, not at
 * compile time.
 */
using System.Reflection;
using System.Windows.Forms;
using SimpleBackup.Core;
using SimpleBackup.Data;
using SimpleBackup.IO;
using SimpleBackup.Viewer;

namespace SimpleBackup.Tests;

/// <summary>
/// The window; needs a display (Xvfb).
/// </summary>
public class MainFormTests
{
    private static void Tick(MainForm form) =>
        typeof(MainForm).GetMethod("RefreshTimer_Tick", BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(form, new object[] { form, EventArgs.Empty });

    private static Control FormControl(MainForm form, string name) =>
        (Control)typeof(MainForm).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(form)!;

    private static string LabelText(MainForm form, string name) => FormControl(form, name).Text;

    [Fact]
    public void LabelsShowTheStatus()
    {
        var statistics = new BackupStatistics { StartTime = DateTime.Now.AddMinutes(-1), NoOfFilesEstimated = 4 };
        // 3 MiB per file, so two results give 6 MB.
        var file = new FastFileInfo(new FileInfo("/data/a.txt"), 3 * 1024 * 1024, "X");
        statistics.BackedUp(new WriteFileResult(file, file) { State = WriteFileResult.BackupState.CopiedNew });
        statistics.BackedUp(new WriteFileResult(file, file) { State = WriteFileResult.BackupState.Backed });
        var status = new Status { DiskSizeBytes = 100L << 30, DiskUsedBytes = 40L << 30, CurrentStatistics = statistics };
        status.StatisticsList.Add(statistics);
        using var form = new MainForm(status, false, false);
        // Reading Handle creates the window handle, so the controls exist before Tick.
        _ = form.Handle;

        Tick(form);

        // Two of the four estimated files are done, one new and one existing.
        Assert.Equal("2/4", LabelText(form, "noOfFilesLabel"));
        Assert.Equal("1 + 1", LabelText(form, "noOfNewExistingFilesLabel"));
        Assert.Equal("6/6", LabelText(form, "megaBytesLabel"));
        Assert.Equal("0", LabelText(form, "errorsLabel"));
        // 100 and 40 come from the disk sizes given in GiB.
        Assert.Equal("100/40/0.003", LabelText(form, "diskLabel"));
        Assert.StartsWith("Running\n", LabelText(form, "currentFileLabel"));

        var chart = FormControl(form, "statusChart");
        // The chart is given a size before its DiskUsed is read.
        chart.Size = new System.Drawing.Size(200, 150);
        Assert.Equal(40d, chart.GetType().GetProperty("DiskUsed")!.GetValue(chart));
    }

    [Fact]
    public void FinishedClosesWithQuitGuiAndRestoresWithout()
    {
        var status = new Status();
        // With the third argument true the form closes on Finished; with the second true the first
        // Tick hides the form.
        using var quitting = new MainForm(status, false, true);
        using var staying = new MainForm(status, true, false);
        quitting.Show();
        staying.Show();
        Application.DoEvents();

        Tick(quitting);
        Tick(staying);
        Assert.True(quitting.Visible);
        Assert.False(staying.Visible);

        status.State = BackupState.Finished;
        Tick(quitting);
        Tick(staying);
        // Closing may dispose the form, so either disposed or hidden passes.
        Assert.True(quitting.IsDisposed || !quitting.Visible);
        Assert.True(staying.Visible);
        staying.Hide();
        // Once hidden again by hand, a further Finished tick does not show it.
        Tick(staying);
        Assert.False(staying.Visible);
    }
}
