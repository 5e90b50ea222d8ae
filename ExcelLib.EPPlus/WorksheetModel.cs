/*
 * Describes the columns a worksheet must have and brings a sheet up to that model. Applying to a
 * sheet reads it into a table with its header row and adds the model columns whose names are
 * missing. Only then is the whole table written back with a frozen header. A sheet that already
 * holds all the names is left untouched, and the result tells callers whether anything was
 * written.
 */
using ExcelLib.Core;
using System.Collections.Generic;
using System.Linq;

namespace ExcelLib.EPPlus
{
    public class WorksheetModel : IColumns
    {
        public string WorksheetName { get; }
        public Columns Columns { get; } = new Columns();

        public WorksheetModel(string worksheetName)
        {
            WorksheetName = worksheetName;
        }

        public WorksheetModel(string worksheetName, params object[] columns) : this(worksheetName)
        {
            Columns.Add(columns);
        }

        /// <summary>
        /// Width and the optional number format go into the new column's ColumnFormat; returns this
        /// for chaining.
        /// </summary>
        public WorksheetModel AddColumn(string name, int width, string valueFormat = null)
        {
            Column column = new() { ColumnName = name };
            column.ColumnFormat.ColumnWidth = width;
            column.ColumnFormat.ValueFormat = valueFormat;
            Columns.Add(column);
            return this;
        }

        public bool ApplyTo(DataTable2 table)
        {
            bool hasChanged = false;
            // Columns are added only when at least one name is missing, and AddIfNotExists
            // receives all model columns.
            if (!ColumnNamesAllInB(Columns, table.Columns))
            {
                table.Columns.AddIfNotExists(Columns.ToArray());
                hasChanged = true;
            }
            return hasChanged;
        }

        public bool ApplyTo(EPPlusWorksheet worksheet)
        {
            bool hasChanged = false;
            var table = ExcelTableReader.TableWithHeadersFrom(worksheet);
            if (ApplyTo(table))
            {
                ExcelTableWriter writer = new ExcelTableWriter(table)
                {
                    HasHeader = true,
                    FreezeHeader = true
                };
                writer.WriteTo(worksheet);
                hasChanged = true;
            }
            return hasChanged;
        }

        /// <summary>
        /// Names are compared as exact strings. Sorting throws ArgumentException if columnsB holds
        /// two columns with the same name, because SortedList rejects duplicate keys.
        /// </summary>
        private static bool ColumnNamesAllInB(Columns columnsA, Columns columnsB)
        {
            var sortedB = Sort(columnsB);
            return columnsA.All(columnA => sortedB.ContainsKey(columnA.ColumnName));
        }

        private static SortedList<string, Column> Sort(IEnumerable<Column> columns)
        {
            var sorted = new SortedList<string, Column>();
            columns.ToList().ForEach(column => sorted.Add(column.ColumnName, column));
            return sorted;
        }
    }
}
