namespace ExcelLib.Core
{
    /// <summary>
    /// Functionalities for Worksheet to write to.
    /// A format depends on the number of rows and columns that
    /// do have different Formats
    /// </summary>
    public interface IFormat
    {
        /// <summary>
        /// Freezes the panes.
        /// </summary>
        /// <param name="rowNo">The row no.</param>
        /// <param name="colNo">The column no.</param>
        void FreezePanes(int rowNo, int colNo);
        void SetAutoFilter(int fromRow, int fromCol, int toRow, int toCol, bool filterValue);
    }

    public interface IExcelTableProperties
    {
        int HeaderRow { get; set; }
        int FirstColumn { get; }
        int FirstDataRow { get; }
        int LastDataRow { get; }
    }
}
