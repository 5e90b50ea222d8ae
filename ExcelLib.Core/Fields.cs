using System;
using System.Collections.Generic;
using System.Linq;

namespace ExcelLib.Core
{
    /// <summary>
    /// Base class for dynamic list of Field
    /// </summary>
    /// <typeparam name="T">Derived class of Field, like Column</typeparam>
    public class Fields<T> : DynamicList<T>
        where T : Field, new()
    {
        /// <summary>
        /// Gets or sets a value indicating whether [accept identical fields].
        /// So you can add the same field more than once.
        /// </summary>
        /// <value>
        /// <c>true</c> if [accept identical fields]; otherwise, <c>false</c>.
        /// </value>
        public bool AcceptIdenticalFields { get; set; } = true;

        /// <summary>
        /// Adds the specified field values.
        /// </summary>
        /// <param name="fieldValues">The field values.</param>
        /// <exception cref="ArgumentException">Adding the same field more than once not allowed. If that was intended, add a clone instead.</exception>
        public void Add(params object[] fieldValues)
        {
            CheckInnerValuesNotEnumeration(fieldValues);
            AddEnum(fieldValues);
        }

        /// <summary>
        /// Adds the enum.
        /// </summary>
        /// <param name="enumerable">The enumerable.</param>
        public virtual void AddEnum(IEnumerable<object> enumerable)
        {
            enumerable.ToList().ForEach(
                fieldValue => AddToList(fieldValue)
                );
        }


        /// <summary>
        /// Adds the field.
        /// </summary>
        /// <param name="field">The field.</param>
        public void AddField(T field)
        {
            list.Add(field);
        }

        /// <summary>
        /// Adds to list.
        /// </summary>
        /// <param name="fieldValue">The field value.</param>
        /// <exception cref="ArgumentException">Adding the same field more than once not allowed. If that was intended, add a clone instead.</exception>
        private void AddToList(object fieldValue)
        {
            var field = FieldFrom(fieldValue);
            if (!AcceptIdenticalFields && list.Contains(field))
            {
                throw new ArgumentException($"Adding the same field ({field.Value}) more than once not allowed. If that " +
                    $"was intended, add a clone instead.");
            }
            AddField(field);
        }

        /// <summary>
        /// Creates a new instance of Field <see ref="T"/> from
        /// given field value if object passed is no <see ref="T"/> instance.
        /// Else it return original instance.
        /// </summary>
        /// <param name="fieldValue">The source field</param>
        /// <returns>New instance of <see ref="T"/></returns>
        protected static T FieldFrom(object fieldValue)
        {
            if (fieldValue is T field) return field;
            var newField = new T();
            newField.Value = fieldValue;
            return newField;
        }

        /// <summary>
        /// Converts to string.
        /// </summary>
        /// <returns>
        /// A <see cref="string" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            var maxDisplayedColumns = 3;
            return string.Join("; ", list.Take(maxDisplayedColumns)) +
                (list.Count() > maxDisplayedColumns ? "; (...)" : "");
        }
    }
}
