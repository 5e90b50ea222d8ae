namespace ExcelLib.Core
{
    /// <summary>
    /// A column with no name and no data
    /// </summary>
    public class EmptyColumn : Column
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EmptyColumn"/> class.
        /// </summary>
        public EmptyColumn()
        {
            ColumnName = "Empty";
        }
    }
}
