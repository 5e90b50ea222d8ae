using System.Collections.Generic;
using System.Linq;

namespace ExcelLib.Core
{
    public class ExcelTableReader : IExcelTableProperties
    {
        public bool HasHeader { get; set; } = true;
        public int HeaderRow { get; set; } = 1;
        public int FirstColumn { get; set; } = 1;
        public int FirstDataRow
            => HasHeader ? HeaderRow + 1 : HeaderRow;

        public int LastDataRow { get; private set; } = -1;

        private readonly DataTable2 table;


        /// <summary>
        /// Initializes a new instance of the <see cref="ExcelTableReader"/> 
        /// class for the given table.
        /// </summary>
        /// <param name="table">The table to read into.</param>
        public ExcelTableReader(DataTable2 table)
        {
            this.table = table;
        }

        /// <summary>
        /// Gets the Excel row numbers of the header rows. 
        /// Normally only one header row due to not having any empty rows 
        /// following each other before the data starts.
        /// In that case the array has only one element. 
        /// Useful to find out which lines were offered as header.
        /// </summary>
        /// <param name="worksheet">The worksheet.</param>
        /// <returns>Excel row numbers of the header rows</returns>
        public IEnumerable<int> GetHeaderRows(
            IWorksheet worksheet)
        {
            var emptyRows = new SortedList<int, object>();
            foreach (var emptyRow in
                     worksheet.GetEmptyRows(HeaderRow))
                emptyRows.Add(emptyRow, default);

            if (emptyRows.FirstOrDefault().Key != HeaderRow)
                yield return HeaderRow;
            for (int excelRowNo = HeaderRow;
                 excelRowNo <= emptyRows.Last().Key; excelRowNo++)
            {
                if (emptyRows.ContainsKey(excelRowNo - 1) &&
                    !emptyRows.ContainsKey(excelRowNo))
                    yield return excelRowNo;
            }
        }

        /// <summary>
        /// Reads the table from the worksheet.
        /// </summary>
        /// <param name="worksheet">The worksheet.</param>
        public void ReadFrom(IWorksheet worksheet)
        {
            table.Clear();
            LastDataRow =
                worksheet.GetEmptyRows(HeaderRow).FirstOrDefault() - 1;
            int noOfDataRows = LastDataRow - FirstDataRow + 1;
            int noOfColumns = worksheet.LastColumn - FirstColumn + 1;

            if (HasHeader)
            {
                ReadHeader(worksheet, noOfColumns);
            }
            else
            {
                for (int columnNo = 0; columnNo < noOfColumns; columnNo++)
                {
                    var columnName = $"Header{columnNo + 1}";
                    table.Columns.Add(columnName);
                }
            }

            for (int excelRowNo = FirstDataRow;
                 excelRowNo < FirstDataRow + noOfDataRows; excelRowNo++)
            {
                var dataRow = GetRow(worksheet, excelRowNo, noOfColumns);
                table.Rows.AddEnum(dataRow);
            }
        }


        /// <summary>
        /// Gets the data row.
        /// </summary>
        /// <param name="worksheet">The worksheet.</param>
        /// <param name="excelRowNo">The excel row no.</param>
        /// <param name="noOfColumns">The no of columns.</param>
        /// <returns></returns>
        private List<Field> GetRow
            (IWorksheet worksheet, int excelRowNo, int noOfColumns)
        {
            var result = new List<Field>();
            for (int excelColumnNo = FirstColumn;
                 excelColumnNo < FirstColumn + noOfColumns; excelColumnNo++)
            {
                result.Add(
                    worksheet.Cell(excelRowNo, excelColumnNo)
                    );
            }
            return result;
        }

        /// <summary>
        /// Reads the header.
        /// </summary>
        /// <param name="worksheet">The worksheet.</param>
        /// <param name="noOfColumns">The no of columns.</param>
        private void ReadHeader(IWorksheet worksheet, int noOfColumns)
        {
            table.Columns.Clear();
            foreach (var field in GetRow(worksheet, HeaderRow, noOfColumns))
            {
                Column column;
                if (ExcelFormat.IsExcelValueEmpty(field.Value))
                {
                    column = new EmptyColumn();
                }
                else
                {
                    column = new Column { Value = field.Value, Format = null };
                }
                table.Columns.Add(column);
            }
        }


        /// <summary>
        /// Reads a table with headers from the worksheet.
        /// </summary>
        /// <param name="worksheet">The worksheet.</param>
        /// <returns>The table</returns>
        public static DataTable2 TableWithHeadersFrom(IWorksheet worksheet)
        {
            var table = new DataTable2();
            var reader = new ExcelTableReader(table) { HasHeader = true };
            reader.ReadFrom(worksheet);
            return table;
        }
    }
}
