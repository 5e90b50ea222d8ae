using System.Collections.Generic;

namespace ExcelLib.Core
{
    /// <summary>
    /// Rows of a DataTable
    /// </summary>
    public class Rows : DynamicList<Row>
    {
        /// <summary>
        /// Adds a list of field field values
        /// </summary>
        /// <param name="fieldValues">List of field field values</param>
        /// <returns>Data row for chaining of Add()</returns>
        public Row Add(params object[] fieldValues)
        {
            CheckInnerValuesNotEnumeration(fieldValues);
            return AddEnum(fieldValues);
        }

        public virtual Row AddEnum(IEnumerable<object> fieldValues)
        {
                var row = new Row();
                row.AddEnum(fieldValues);
                list.Add(row);
                return row;
        }
    }
}
