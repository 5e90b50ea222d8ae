/*
 * Adds an optional column width to the format; null leaves it unset.
 */
namespace ExcelLib.Core
{
    public class ExcelColumnFormat : ExcelFormat
    {
        public double? ColumnWidth { get; set; } = null;
    }
}
