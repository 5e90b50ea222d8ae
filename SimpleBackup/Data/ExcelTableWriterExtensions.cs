/*
 * Lets a DataTable2 write itself as a table with headers into a worksheet by forwarding to
 * ExcelTableWriter.
 */
using ExcelLib.Core;

namespace SimpleBackup.Data;

internal static class ExcelTableWriterExtensions
{
    public static void TableWithHeadersTo(this DataTable2 table, IWorksheet worksheet) =>
        ExcelTableWriter.TableWithHeadersTo(table, worksheet);
}
