/*
 * Lets a row or column list be indexed by column name through a table's columns, adding an unknown
 * name as a new last column.
 */
using System;
using System.Linq;

namespace ExcelLib.Core
{
    public static class FieldExtensions
    {
        public static FieldAccessor<T> By<T>(this Fields<T> fields, IColumns icolumns)
            where T : Field, new()
        {
            return new FieldAccessor<T>(fields, icolumns);
        }
    }

    public class FieldAccessor<T> where T: Field, new()
    {
        private readonly Fields<T> fields;
        private readonly IColumns icolumns;

        public FieldAccessor(Fields<T> fields, IColumns icolumns)
        {
            this.fields = fields;
            this.icolumns = icolumns;

        }

        public T this[string columnName]
        {
            get => fields[IndexOf(columnName)];
            set => fields[IndexOf(columnName)] = value;
        }

        private int IndexOf(string columnName)
        {
            var index = icolumns.Columns.IndexOf(columnName);
            // An unknown name is appended, so its index is the count taken before adding; with
            // three columns it gets index 3.
            if (index == -1)
            {
                index = icolumns.Columns.Count();
                icolumns.Columns.Add(columnName);
            }

            return index;
        }
    }
}
