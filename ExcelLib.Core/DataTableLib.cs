using System;
using System.Collections.Generic;
using System.Linq;

namespace ExcelLib.Core
{
    /// <summary>
    /// Library class for DataTable functionalities 
    /// like remove duplicates, convert data types ...
    /// </summary>
    public class DataTableLib
    {
        /// <summary>
        /// Removes all but one of any duplicate rows. 
        /// Two rows are duplicates if they contain the same values in all columns.
        /// </summary>
        /// <param name="table">The table where to remove duplicate rows from</param>
        public static void RemoveDuplicates(DataTable2 table)
        {
            var stringRowCounts = GetKeyList(table);
            for (int rowNo = table.Rows.Count() - 1; rowNo >= 0; rowNo--)
            {
                Row row = table.Rows[rowNo];
                var key = GetKey(row);
                if (stringRowCounts[key]-- > 1)
                    table.Rows.RemoveAt(rowNo);
            }
        }

        /// <summary>
        /// Counts how often each row key occurs in <paramref name="table"/>.
        /// </summary>
        /// <param name="table">The table whose rows are counted.</param>
        /// <returns>A sorted list of row keys with their counts.</returns>
        private static SortedList<string, int> GetKeyList(DataTable2 table)
        {
            var stringRowCounts = new SortedList<string, int>();
            foreach (Row row in table.Rows)
            {
                var key = GetKey(row);
                if (!stringRowCounts.ContainsKey(key))
                {
                    stringRowCounts.Add(key, 0);
                }
                stringRowCounts[key]++;
            }

            return stringRowCounts;
        }

        /// <summary>
        /// Gets a table with a given <paramref name="table"/> without rows that are in <paramref name="baseTable"/>
        /// </summary>
        /// <param name="table">The table whose rows are checked</param>
        /// <param name="baseTable">The base table that has all the rows</param>
        /// <returns>Table with the rows missing in the base table</returns>
        public static DataTable2 MissingInBaseTable(DataTable2 table, DataTable2 baseTable)
        {
            var missingRowsTable = new DataTable2();
            foreach (Column column in table.Columns)
                missingRowsTable.Columns.Add(column.ColumnName);

            var stringBaseRowCounts = GetKeyList(baseTable);
            foreach (Row row in table.Rows)
            {
                var key = GetKey(row);
                if (!stringBaseRowCounts.ContainsKey(key))
                {
                    missingRowsTable.Rows.Add(row.ToArray());
                }
            }

            return missingRowsTable;
        }

        /// <summary>
        /// Gets a key for sorting and comparison
        /// </summary>
        /// <param name="row">The <see cref="Row"/> to create key for.</param>
        /// <returns></returns>
        private static string GetKey(Row row)
        => string.Join("-|-", row.Select(field => field.Value));

        /// <summary>
        /// Shows table data in console
        /// </summary>
        /// <param name="table">Source table</param>
        public static void Dump(DataTable2 table)
        {
            Console.WriteLine(
                string.Join("; ", table.Columns.Select(column => column.ColumnName)));
            foreach (Row row in table.Rows)
            {
                Console.WriteLine(string.Join("; ", row.Select(field => field.Value)));
            }
        }
    }
}
