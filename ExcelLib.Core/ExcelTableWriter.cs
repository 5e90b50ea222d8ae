using System;
using System.Collections.Generic;
using System.Linq;

namespace ExcelLib.Core
{
    public class ExcelTableWriter : IExcelTableProperties
    {
        public bool HasHeader { get; set; } = true;
        public bool FreezeHeader { get; set; } = false;
        public bool AutoFilter { get; set; } = false;

        /// <summary>
        /// Gets or sets the Excel row number of the header.
        /// </summary>
        public int HeaderRow { get; set; } = 1;
        public int FirstColumn { get; set; } = 1;
        public int FirstDataRow
            => HasHeader ? HeaderRow + 1 : HeaderRow;

        public int LastDataRow
            => FirstDataRow + Table.Rows.Count() - 1;

        public DataTable2 Table { get; }

        public string DateTimeDefaultFormat { get; set; }
            = "ddd, dd.MM.yyyy";

        /// <summary>
        /// Initializes a new instance of the <see cref="ExcelTableWriter"/>
        /// class. Value of table.
        /// </summary>
        /// <param name="table">The value of table</param>
        public ExcelTableWriter(DataTable2 table)
        {
            Table = table;
        }

        /// <summary>
        /// Writes the table to the worksheet. 
        /// Warning, don't use too many different formatting for 
        /// one Field potentially. Each new format in the file can grow the 
        /// number of kBytes by ~4 kB, so if you write your tables cell by cell,
        /// with a new format each, the Excel file may grow
        /// </summary>
        /// <param name="worksheet">The worksheet.</param>
        public void WriteTo(IWorksheet worksheet)
        {
            CheckAutoFilterWithHeaderOnly();
            if (HasHeader)
            {
                WriteRow(worksheet, HeaderRow, Table.Columns, Table.Columns);
                FreezePanesOnOff(worksheet);
            }

            int rowNo = FirstDataRow;
            foreach (Row row in Table.Rows)
            {
                WriteRow(worksheet, rowNo, row, Table.Columns);
                rowNo++;
            }

            // Excel file will be able to activate filter when opened
            AutoFilterOnOff
                (worksheet, Table.Rows.Count(), Table.Columns.Count());
        }

        /// <summary>
        /// Turns the freeze header on or off depending on FreezeHeader.
        /// </summary>
        /// <param name="worksheet">The worksheet.</param>
        private void FreezePanesOnOff(IWorksheet worksheet)
        {
            if (worksheet is IFormat format)
            {
                if (FreezeHeader) format.FreezePanes(HeaderRow + 1, 1);
            }
        }

        /// <summary>
        /// Turns the auto filter on or off depending on AutoFilter.
        /// </summary>
        /// <param name="worksheet">The worksheet.</param>
        /// <param name="noOfDataRows">The no of data rows.</param>
        /// <param name="noOfColumns">The no of columns.</param>
        private void AutoFilterOnOff
            (IWorksheet worksheet, int noOfDataRows, int noOfColumns)
        {
            if (worksheet is IFormat format)
            {
                format.SetAutoFilter(HeaderRow, FirstColumn,
                    FirstDataRow + noOfDataRows - 1,
                    FirstColumn + noOfColumns - 1, AutoFilter);
            }
        }

        /// <summary>
        /// Checks the AutoFilter is only used when HasHeader is true.
        /// </summary>
        /// <exception cref="ArgumentException"></exception>
        private void CheckAutoFilterWithHeaderOnly()
        {
            if (AutoFilter && !HasHeader)
            {
                throw new ArgumentException(
                    "AutoFilter (AutoFilter = true) only allowed if header " +
                    "available (HasHeader = true)");
            }
        }

        /// <summary>
        /// Writes the row of Fields with individual format to row with number rowNo.
        /// </summary>
        /// <param name="worksheet">The worksheet.</param>
        /// <param name="rowNo">The row no.</param>
        /// <param name="fields">The fields.</param>
        /// <param name="columns">The columns (for address formats).</param>
        private void WriteRow
            (IWorksheet worksheet, int rowNo, 
            IEnumerable<Field> fields, 
            Columns columns = null)
        {
            int colNo = FirstColumn;
            int fieldNo = 0;
            foreach (Field field in fields)
            {
                ExcelFormat originalFormat = field.Format;
                field.Format =
                    ExcelFormat.Combine(field.Format, columns?[fieldNo].ColumnFormat);
                worksheet[rowNo, colNo] = field;
                field.Format = originalFormat;
                colNo++;
                fieldNo++;
            }
        }

        /// <summary>
        /// Writes to worksheet.
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="worksheet"></param>
        /// <param name="freezeHeader">if set to <c>true</c> will freeze header.</param>
        public static void TableWithHeadersTo
            (DataTable2 table, IWorksheet worksheet, bool freezeHeader = false)
        {
            var writer = new ExcelTableWriter(table) { HasHeader = true, FreezeHeader = freezeHeader };
            writer.WriteTo(worksheet);
        }
    }
}
