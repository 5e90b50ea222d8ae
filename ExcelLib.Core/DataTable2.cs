using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

namespace ExcelLib.Core
{
    public interface IDataTable
    {
        public Rows Rows { get; }
        public Columns Columns { get; }

        public void Clear();
    }


    /// <summary>
    /// Models a table of data like a data-base table or a excel worksheet.
    /// It has a list of fields that define the columns, and a list of rows
    /// that contain the content can be accessed by [,] 
    /// for example: table[3, 7] or table[3, "IdentityNumber"]
    /// </summary>
    public class DataTable2 : IDataTable, IColumns
    {
        /// <summary>
        /// List of Rows
        /// </summary>
        public Rows Rows { get; } = new();
        /// <summary>
        /// List of Columns
        /// </summary>
        public Columns Columns { get; } = new();

        /// <summary>
        /// Removes all columns and rows.
        /// </summary>
        public void Clear() 
        {
            Columns.Clear();
            Rows.Clear();
        }


        /// <summary>
        /// Determines whether the specified <see cref="System.Object" />, is equal to this instance.
        /// </summary>
        /// <param name="otherTable">The other instance  of a table to compare.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public bool EqualTo(DataTable2 otherTable)
        {
            int noRows = Rows.Count();

            if (this.Rows.Count() != otherTable.Rows.Count())
                return false;

            if (this.Columns.Count() != otherTable.Columns.Count())
                return false;

            if (!ItemValueStringsEqual(Columns, otherTable.Columns))
                return false;

            for (int i = 0; i < noRows; i++)
            {
                if (!ItemValueStringsEqual(this.Rows[i], otherTable.Rows[i]))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Compares the value strings of two lists of fields.
        /// </summary>
        /// <typeparam name="T">The type of the fields</typeparam>
        /// <param name="dataRow1">The first data row of Fields.</param>
        /// <param name="dataRow2">The second data row of Fields.</param>
        /// <returns>true if valueStrings are equal</returns>
        private bool ItemValueStringsEqual<T>(Fields<T> dataRow1, Fields<T> dataRow2) where T : Field, new()
        {
            for (int i = 0; i < Columns.Count(); i++)
            {
                if (dataRow1[i].Value?.ToString() != dataRow2[i].Value?.ToString())
                    return false;
            }
            return true;
        }
    }
}
