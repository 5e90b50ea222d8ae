namespace ExcelLib.Core
{
    /// <summary>
    /// Used as base class for many data types used on DataTable.
    /// Main purpose is to associate a field or a cell of a table with a format.
    /// </summary>
    public class Field
    {
        public virtual object Value { get; set; } = null;
        public object ValueDirect { get; set; } = null;
        public ExcelFormat Format { get; set; } = new();

        /// <summary>
        /// Clones the field with another value.
        /// </summary>
        /// <param name="value">The new value</param>
        /// <returns>Field with original field and with new value</returns>
        public Field Clone(object value)
        {
            Field cloned = (Field)MemberwiseClone();
            cloned.Value = value;
            return cloned;
        }
        public override string ToString()
            => Value == null ? "" : $"{Value} ({Value.GetType()})";
    }
}
