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
        new WorkbookModel().Add(new WorksheetModel("Files").AddColumn("Name", 20).AddColumn("Size", 10, "#,##0")).ApplyTo(workbook);
        table.TableWithHeadersTo(workbook.Worksheets["Files"]);
        workbook.Save();

        var read = ExcelTableReader.TableWithHeadersFrom(new EPPlusWorkbook(file).Worksheets["Files"]);
        Assert.True(read.EqualTo(table));
    }

    [Fact]
    public void LogManagerWritesAcceptedLevelsToItsTargets()
    {
        var writer = new StringWriter();
        var logManager = new SimpleLogManager().AddTarget(writer);
        logManager.Filter!.Accept(new LogLevelFilter(LogLevels.From("Warn"))).Deny(new GenericFilter(filterParams => filterParams.Name.StartsWith("Noisy")));
        var logger = logManager.GetLogger("App");

        logger.Info("info");
        logger.Warn("warn");
        logManager.GetLogger("Noisy.Part").Error("noise");

        Assert.Equal("warn" + Environment.NewLine, writer.ToString());
        Assert.Contains("App", logManager.LoggerNames.ToString() ?? "");
    }
}
