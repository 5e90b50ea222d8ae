/*
 * Tests the libraries the program builds on: a DataTable2 written to and read back from an EPPlus
 * workbook, adding and removing worksheets, the table serializer's typed round trip, and
 * SimpleLogManager's level and name filters. The last test checks that a dropped log manager
 * leaves the console writer usable.
 */
using ExcelLib.Core;
using ExcelLib.EPPlus;
using SimpleBackup.Data;
using Sofa.Log;

namespace SimpleBackup.Tests;

public class LibrariesTests
{
    [Fact]
    public void TableToWorkbookAndBack()
    {
        using var test = new TestDirectory();
        var file = test.File("book.xlsx");
        var table = new DataTable2();
        table.Columns.AddIfNotExists("Name", "Size");
        table.Rows.Add("a.txt", 12.0);
        table.Rows.Add("b.txt", 3.0);

        var workbook = new EPPlusWorkbook(file);
        // The model sets column widths and a number format on the Files sheet before data is
        // written into it.
        new WorkbookModel().Add(new WorksheetModel("Files").AddColumn("Name", 20).AddColumn("Size", 10, "#,##0")).ApplyTo(workbook);
        table.TableWithHeadersTo(workbook.Worksheets["Files"]);
        workbook.Save();

        var read = ExcelTableReader.TableWithHeadersFrom(new EPPlusWorkbook(file).Worksheets["Files"]);
        Assert.True(read.EqualTo(table));

        // Reading a missing name adds that sheet; with Files removed, Last ends up at index 1.
        _ = workbook.Worksheets["Other"];
        workbook.Worksheets.Remove("Files");
        _ = workbook.Worksheets["Last"];
        Assert.Equal("Last", workbook.Worksheets[1].Worksheet.Name);
    }

    [Fact]
    public void SerializedTableKeepsTypes()
    {
        using var test = new TestDirectory();
        var table = new DataTable2();
        table.Columns.AddIfNotExists("Text", "Flag", "Size", "Price");
        table.Rows.Add("a", true, 3L, 2.5m);
        table.Rows.Add("c", false, 4L, 1m);
        // Setting a field under a new column name adds the column to the table.
        table.Rows.First().By(table)["New"] = new Field { Value = "d" };
        table.SerializeTo(test.File("table.txt").FullName);

        var read = TableSerializer.DeserializeFrom(test.File("table.txt").FullName);
        // Values come back as string, bool, long and decimal, not as text.
        Assert.Equal(new object[] { "a", true, 3L, 2.5m, "d" }, read.Rows.First().Select(field => field.Value));
        Assert.Equal("New", read.Columns.Last().ColumnName);
    }

    [Fact]
    public void LogManagerWritesAcceptedLevelsToItsTargets()
    {
        var writer = new StringWriter();
        var logManager = new SimpleLogManager().AddTarget(writer);
        // Accept keeps Warn and above; Deny then drops loggers whose name starts with Noisy, even
        // at Error.
        logManager.Filter!.Accept(new LogLevelFilter(LogLevels.From("Warn"))).Deny(new GenericFilter(filterParams => filterParams.Name.StartsWith("Noisy")));
        var logger = logManager.GetLogger("App");

        logger.Info("info");
        logger.Warn("warn");
        logManager.GetLogger("Noisy.Part").Error("noise");

        // Only the message and a newline are written, with no level or logger name.
        Assert.Equal("warn" + Environment.NewLine, writer.ToString());
        Assert.Contains("App", logManager.LoggerNames.ToString() ?? "");
    }

    [Fact]
    public void AnUnusedLogManagerLeavesTheConsoleOpen()
    {
        var original = Console.Out;
        var console = new StringWriter();
        Console.SetOut(console);
        try
        {
            // The manager is created on another thread and dropped; after a forced collection and
            // its finalizers the console must still accept writes.
            var thread = new Thread(() => new SimpleLogManager().AddTarget(Console.Out));
            thread.Start();
            thread.Join();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Console.Out.WriteLine("still open");
        }
        finally
        {
            Console.SetOut(original);
        }
        Assert.Equal("still open" + Environment.NewLine, console.ToString());
    }
}
