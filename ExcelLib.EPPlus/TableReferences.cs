/*
 * Builds A1-style addresses for the cells of a table placed by an ExcelTableWriter, for use in
 * formulas. Zero-based table indexes are offset by the writer's header row, first data row and
 * first column. Unknown columns or rows yield "#REF!" instead of an exception; only a missing
 * Writer throws.
 */
using OfficeOpenXml;
using System;
using ExcelLib.Core;

namespace ExcelLib.EPPlus
{
    // AtExample:
    // https://stackoverflow.com/questions/14388507/using-epplus-retrieving-the-cell-reference

    public class TableReferences
    {
        private const string noRef = "#REF!";

        public ExcelTableWriter? Writer { get; set; }

        private ExcelTableWriter Writer_ =>
            Writer ?? throw new ArgumentException("Writer == null. Assign a value before calling AtHeader(...) or At(...)");

        private DataTable2 Table => Writer_.Table;

        public string AtHeader(string columnValue)
        {
            int columnIndex = Table.Columns.IndexOf(columnValue);
            if (columnIndex == -1) return noRef;
            // Example: header row 1, first column 2 and column index 0 give GetAddress(1, 2),
            // which is "B1".
            return ExcelCellBase.GetAddress(Writer_.HeaderRow, columnIndex + Writer_.FirstColumn);
        }

        public string At(Row row, string columnValue)
        {
            var rowIndex = IndexOf(row);
            if (rowIndex == -1) return noRef;
            int columnIndex = Table.Columns.IndexOf(columnValue);
            if (columnIndex == -1) return noRef;
            // Example: row index 2, first data row 2, column index 1 and first column 1 give
            // GetAddress(4, 2), which is "B4".
            return ExcelCellBase.GetAddress(rowIndex + Writer_.FirstDataRow, columnIndex + Writer_.FirstColumn);
        }

        public string At(string columnValue)
        {
            int columnIndex = Table.Columns.IndexOf(columnValue);
            if (columnIndex == -1) return noRef;
            // Gives a column letter only; example: column index 0 with first column 1 gives "A".
            return ExcelCellBase.GetAddressCol(columnIndex + Writer_.FirstColumn, false);
        }

        /// <summary>
        /// Counts position in Table.Rows, comparing with ==.
        /// </summary>
        private int IndexOf(Row row)
        {
            int rowIndex = 0;
            foreach (Row currentRow in Table.Rows)
            {
                if (currentRow == row) return rowIndex;
                ++rowIndex;
            }
            return -1;
        }
    }
}
