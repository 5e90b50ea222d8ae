using System.Collections.Generic;

namespace ExcelLib.Core
{
    /// <summary>
    /// Functionalities for Worksheet to read from
    /// </summary>
    public interface IWorksheet
    {
        /// <summary>
        /// Gets or sets the cell with row and column number.
        /// Consideres Field and format also.
        /// </summary>
        /// <param name="rowNo">The row no (starting from zero).</param>
        /// <param name="colNo">The col no.</param>
        /// <returns></returns>
        object this[int rowNo, int colNo] { get; set; }
        Field Cell(int rowNo, int colNo);

        public int FirstRow { get; }
        public int LastRow { get; }

        public int FirstColumn { get; }
        public int LastColumn { get; }

        /// <summary>
        /// Gets the empty rows starting from row number <paramref name="startRowNo"/>.
        /// </summary>
        /// <param name="startRowNo">The row no from where to start to search for empty rows.</param>
        /// <returns>All the empty row numbers</returns>
        IEnumerable<int> GetEmptyRows(int startRowNo);
    }

    /// <summary>
    /// Interface to be implemented by import implementations
    /// </summary>
    public interface IColumns
    {
        Columns Columns { get; }
    }
}
