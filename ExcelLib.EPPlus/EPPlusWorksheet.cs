/*
 * Adapts an EPPlus worksheet to IWorksheet and IFormat using EPPlus's 1-based row and column
 * numbers. Reads go through CellToField and writes through FieldToCell, so formulas,
 * apostrophe-escaped text and dates follow the same conventions both ways. Writing a Column value
 * also applies its column format before the cell is written. Bounds come from the sheet's used
 * Dimension, and -1 is returned for each bound when the sheet is empty.
 */
using ExcelLib.Core;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using System.Collections.Generic;

namespace ExcelLib.EPPlus
{
    public class EPPlusWorksheet : IWorksheet, IFormat
    {
        public ExcelWorksheet Worksheet { get; }

        internal EPPlusWorksheet(ExcelWorksheet worksheet)
        {
            Worksheet = worksheet;
        }


        #region IWorksheet members
        /// <summary>
        /// The getter returns formulas as '=...' text; the setter accepts a plain value, a Field or
        /// a Column.
        /// </summary>
        public object this[int rowNo, int colNo]
        {
            get
            {
                ExcelRange cell = Worksheet.Cells[rowNo, colNo];
                return new CellToField(cell).Value;
            }
            set
            {
                // Column styling is applied before the cell write, so the field's own format,
                // applied afterwards, sets the cell's style on top of it.
                if (value is Column column) SetColumnFormat(colNo, column);
                FieldToCell fieldToCell = new FieldToCell(value);
                fieldToCell.WriteTo(Worksheet.Cells[rowNo, colNo]);
            }
        }

        public Field Cell(int rowNo, int colNo)
        {
            ExcelRange cell = Worksheet.Cells[rowNo, colNo];
            return new CellToField(cell).Field;
        }

        public bool Empty => Worksheet.Dimension == null;

        public int FirstRow => Worksheet.Dimension?.Start.Row ?? -1;
        public int LastRow => Worksheet.Dimension?.End.Row ?? -1;

        public int FirstColumn => Worksheet.Dimension?.Start.Column ?? -1;
        public int LastColumn => Worksheet.Dimension?.End.Column ?? -1;


        /// <summary>
        /// Yields each empty row from startRowNo up to one past LastRow, so the row just after the
        /// data is included; an empty sheet yields nothing. Example: data in rows 1 to 3 with row 2
        /// blank and startRowNo 1 yields 2 and then 4.
        /// </summary>
        public IEnumerable<int> GetEmptyRows(int startRowNo)
        {
            if (Empty) yield break;

            int currentRowNo = startRowNo;
            while (currentRowNo <= LastRow + 1)
            {
                if (RowIsEmpty(currentRowNo)) yield return currentRowNo;
                ++currentRowNo;
            }
        }

        /// <summary>
        /// Rows past LastRow count as empty without reading cells; other rows are checked only
        /// across the used column range.
        /// </summary>
        private bool RowIsEmpty(int rowNo)
        {
            if (rowNo > LastRow) return true;
            for (int colNo = FirstColumn; colNo <= LastColumn; ++colNo)
            {
                if (!ExcelFormat.IsExcelValueEmpty(this[rowNo, colNo])) return false;
            }
            return true;
        }


        public void FreezePanes(int rowNo, int colNo)
        {
            Worksheet.View.FreezePanes(rowNo, colNo);
        }

        /// <summary>
        /// Reversed ranges are ignored without error.
        /// </summary>
        public void SetAutoFilter(int fromRow, int fromCol, int toRow, int toCol, bool filterValue)
        {
            if (toRow < fromRow) return;
            if (toCol < fromCol) return;
            Worksheet.Cells[fromRow, fromCol, toRow, toCol].AutoFilter = filterValue;
        }


        #region Column formatting
        /// <summary>
        /// Width and alignment are set on every call, but the full column style only while the
        /// header cell in row 1 is still empty.
        /// </summary>
        private void SetColumnFormat(int colNo, Column column)
        {
            SetColumnFormatAlways(colNo, column.ColumnFormat);
            SetColumnFormatOnEmptyColumn(colNo, column.ColumnFormat);
        }

        private void SetColumnFormatAlways(int colNo, ExcelColumnFormat columnFormat)
        {
            if (columnFormat == null) return;

            if (columnFormat.ColumnWidth.HasValue)
            {
                Worksheet.Column(colNo).Width = columnFormat.ColumnWidth.Value;
            }

            FieldToCell.SetAlignment(Worksheet.Column(colNo).Style, columnFormat.HorizontalAlignment);

            // Every formatted column is forced to top vertical alignment.
            Worksheet.Column(colNo).Style.VerticalAlignment = ExcelVerticalAlignment.Top;
        }

        private void SetColumnFormatOnEmptyColumn(int colNo, ExcelColumnFormat columnFormat)
        {
            // A FULLY EMPTY COLUMN HAS ITS HEADER CELL EMPTY
            if (ExcelFormat.IsExcelValueEmpty(Worksheet.Cells[1, colNo].Value))
            {
                FieldToCell.SetStyle(Worksheet.Column(colNo).Style, columnFormat);
            }
        }
        #endregion


        public void Clear()
        {
            Worksheet.Cells.Clear();
        }

        #endregion
    }
}
