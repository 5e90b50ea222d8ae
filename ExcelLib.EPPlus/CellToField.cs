/*
 * Reads an EPPlus cell back into a Field. A formula comes back as text prefixed with '='. A double
 * under a date-like number format comes back as a DateTime. A stored string that starts with '='
 * gets a leading apostrophe, so that FieldToCell writes it back as text and not as a formula.
 */
using OfficeOpenXml;
using System;
using System.Text.RegularExpressions;
using ExcelLib.Core;

namespace ExcelLib.EPPlus
{
    internal class CellToField
    {
        private readonly ExcelRange cell;

        public Field Field => new Field { Value = Value, ValueDirect = ValueDirect };

        public object Value
        {
            get
            {
                // A non-empty formula takes precedence over the stored value, while ValueDirect
                // ignores the formula entirely.
                if (cell.Formula != "")
                {
                    return "=" + cell.Formula;
                }
                else
                {
                    return ValueDirect;
                }
            }
        }

        public object ValueDirect
        {
            get
            {
                if (IsDateTime(cell))
                {
                    return DateTime.FromOADate((double)cell.Value);
                }
                else if (FieldToCell.IsFormula(cell.Value))
                {
                    return "'" + cell.Value?.ToString();
                }
                else
                {
                    return cell.Value;
                }
            }
        }


        public CellToField(ExcelRange cell)
        {
            this.cell = cell;
        }

        private static bool IsDateTime(ExcelRange cell)
        {
            return cell.Value is double && HasDateTimeFormat(cell);
        }

        private static bool HasDateTimeFormat(ExcelRange cell)
        {
            // Any of the letters d, m, y, h, H, M or s anywhere in the format string counts, so
            // 'dd.mm.yyyy' matches and '0.00' does not.
            return Regex.IsMatch(cell.Style.Numberformat.Format, "[dmyhHMs]");
        }
    }
}
