using System.Drawing;

namespace ExcelLib.Core
{
    /// <summary>
    /// Field to describe a column
    /// </summary>
    public class Column : Field
    {
        /// <summary>
        /// Name of the column, stored as the value of the field
        /// </summary>
        public string ColumnName
        {
            get => Value?.ToString();
            set => Value = value;
        }

        public static ExcelFormat DefaultFormat
            => new ExcelFormat
            {
                FontColor = Color.White,
                BackgroundColor = ExcelColors.BlueAccent1
            };


        /// <summary>
        /// Format applied to all fields of the column
        /// </summary>
        public ExcelColumnFormat ColumnFormat { get; set; }
            = new();

        /// <summary>
        /// Initializes a new instance of the <see cref="Column"/> class.
        /// </summary>
        public Column() 
        {
            Format = DefaultFormat;
        }
    }
}
