using System.Collections.Generic;
using System.Linq;

namespace ExcelLib.Core
{
    /// <summary>
    /// Dynamic list of Column in DataTable
    /// </summary>
    public class Columns : Fields<Column>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Columns"/> class.
        /// </summary>
        public Columns() 
        {
            AcceptIdenticalFields = false;
        }

        /// <summary>
        /// Gets the index of the column with the given name.
        /// </summary>
        /// <param name="fieldName">Name of the field to find</param>
        /// <returns>Zero base index of a field</returns>
        public int IndexOf(string fieldName) 
        {
            int i = 0;
            foreach (Column column in list)
            {
                if (column.ColumnName == fieldName)
                    return i;
                i++;
            }
            return -1;
        }

        /// <summary>
        /// Adds the fields and makes the column names unique.
        /// </summary>
        /// <param name="enumerable">Instance of Fields or any Enumerable</param>
        public override void AddEnum(IEnumerable<object> enumerable)
        {
            base.AddEnum(enumerable);
            MakeColumnNamesUnique();
        }

        /// <summary>
        /// Determines whether a column with the given name exists.
        /// </summary>
        /// <param name="columnName">Name of Column to search</param>
        /// <returns><c>true</c> if given Column exists, <c>false</c> otherwise</returns>
        public bool Contains(string columnName)
            => this.Any(column => column.ColumnName == columnName);


        /// <summary>
        /// Makes the column names unique.
        /// </summary>
        private void MakeColumnNamesUnique()
        {
            var columnNames = new SortedList<string, object>();
            foreach (Column column in this)
            {
                int i = 0;
                while (columnNames.ContainsKey(NumberedColumnName(column, i)))
                    i++;
                column.ColumnName = NumberedColumnName(column, i);
                columnNames.Add(column.ColumnName, default);
            }
        }

        /// <summary>
        /// Numbereds the name of the column.
        /// </summary>
        /// <param name="column">The column.</param>
        /// <param name="i">The i.</param>
        /// <returns></returns>
        private static string NumberedColumnName(Column column, int i)
            => i == 0 ? column.ColumnName : column.ColumnName + i.ToString();


        /// <summary>
        /// Adds the if not exists.
        /// </summary>
        /// <param name="fieldValues">The field values.</param>
        public void AddIfNotExists(params object[] fieldValues)
        {
            CheckInnerValuesNotEnumeration(fieldValues);
            AddEnum(
                from fieldValue in fieldValues
                where !this.Any(
                    field =>
                        field.ColumnName == FieldFrom(fieldValue).ColumnName)
                select fieldValue);
        }
    }
}
