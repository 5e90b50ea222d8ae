/*
 * Places a DataTable2 on an EPPlus worksheet using the header row, first column and data rows
 * given by the table properties. A column name is turned into its zero-based index in the table
 * and shifted by FirstColumn to get the worksheet column, and every range and the sum formula are
 * built from that. The properties are read each time a range is built, so LastDataRow must already
 * hold the last data row; ExcelTableReader sets it in ReadFrom.
 */
using ExcelLib.Core;
using OfficeOpenXml;
using System;
using System.Linq;

namespace ExcelLib.EPPlus
{
    public class EPPlusDirect
    {
        private readonly DataTable2 table;
        private readonly IExcelTableProperties properties;

        public ExcelWorksheet Worksheet { get; }


        public EPPlusDirect(DataTable2 table, EPPlusWorksheet worksheet, IExcelTableProperties properties)
        {
            this.table = table;
            Worksheet = worksheet.Worksheet;
            this.properties = properties;
        }

        private int ColumnIndex(string columnName)
        {
            var columnIndex = table.Columns.IndexOf(columnName);
            // An unknown name throws here instead of producing column FirstColumn - 1.
            if (columnIndex == -1) throw new ArgumentException(string.Format("Column name '{0}' not found", columnName));
            return columnIndex;
        }

        private int ColumnNumber(string columnName)
        {
            // Example: with FirstColumn 2, a column at index 3 is worksheet column 5.
            return properties.FirstColumn + ColumnIndex(columnName);
        }

        public ExcelRange HeaderRange()
        {
            // The last column is FirstColumn plus the column count minus one, e.g. 3 columns from
            // column 2 span columns 2 to 4.
            return Worksheet.Cells[properties.HeaderRow, properties.FirstColumn, properties.HeaderRow, properties.FirstColumn + table.Columns.Count() - 1];
        }

        public ExcelRange DataRange(string columnName)
        {
            var columnNo = ColumnNumber(columnName);
            return Worksheet.Cells[properties.FirstDataRow, columnNo, properties.LastDataRow, columnNo];
        }

        public ExcelRange DataRange(Column column)
        {
            // Finds the column by the text of its header value.
            return DataRange(column.Value.ToString());
        }

        public ExcelRange DataRange(int row, int col)
        {
            return Worksheet.Cells[row, col];
        }

        public ExcelRange AddSum(string columnName)
        {
            int colNumber = ColumnNumber(columnName);

            var newRow = properties.LastDataRow + 1;

            var range = Worksheet.Cells[newRow, colNumber];
            // The formula goes one row below the last data row and sums the column's data range,
            // e.g. data rows 2 to 10 in column C give =sum(C2:C10) in C11.
            range.Formula = string.Format("=sum({0})", DataRange(columnName).Address);

            return range;
        }
    }
}
