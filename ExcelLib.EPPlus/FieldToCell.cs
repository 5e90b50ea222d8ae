/*
 * Writes one Field into an EPPlus cell. Style, formula, hyperlink and comment from the field's
 * format go first. Then a DateTime value is checked against a date-like number format, and then
 * the value is written. String values follow a convention: a leading '=' makes a formula and a
 * leading apostrophe marks literal text, with the marker stripped in both cases. A formula may
 * come from the value or from Format.Formula but not from both. The static style helpers are also
 * used by EPPlusWorksheet for column formatting.
 */
using OfficeOpenXml;
using OfficeOpenXml.Style;
using System;
using System.Drawing;
using System.Text.RegularExpressions;
using ExcelLib.Core;

namespace ExcelLib.EPPlus
{
    internal class FieldToCell
    {
        private readonly Field field;

        /// <summary>
        /// Any value that is not a Field is wrapped in a Field without a format.
        /// </summary>
        public FieldToCell(object value)
        {
            if (value is Field newField)
            {
                this.field = newField;
            }
            else
            {
                this.field = new Field { Value = value };
            }
        }

        /// <summary>
        /// Order matters: the format is applied before the date check, so a ValueFormat on the same
        /// field satisfies that check, and before the value is written.
        /// </summary>
        public void WriteTo(ExcelRange cell)
        {
            SetCellFormat(cell, field.Format);
            CheckMatchingDateTimeFormat(field.Value, cell);
            SetCellValue(cell, field.Value, field.Format);
        }

        private static void SetCellFormat(ExcelRange cell, ExcelFormat format)
        {
            if (format == null) return;

            SetStyle(cell.Style, format);

            if (format.Formula != null)
            {
                cell.Formula = format.Formula;
            }

            if (format.Hyperlink != null)
            {
                cell.Hyperlink = format.Hyperlink;
            }

            if (format.Comment != null)
            {
                // An existing comment is removed first, so the new text replaces it.
                if (cell.Comment != null)
                {
                    cell.Worksheet.Comments.Remove(cell.Comment);
                }
                var comment = cell.AddComment(format.Comment, format.CommentAuthor);
                comment.AutoFit = true;
            }

            SetAlignment(cell.Style, format.HorizontalAlignment);
        }

        #region SetStyle
        /// <summary>
        /// Undefined leaves the style's current alignment unchanged.
        /// </summary>
        public static void SetAlignment(ExcelStyle style, HorizontalAlignment alignment)
        {
            switch (alignment)
            {
                case HorizontalAlignment.Undefined:
                    break;

                case HorizontalAlignment.Left:
                    style.HorizontalAlignment = ExcelHorizontalAlignment.Left;
                    break;

                case HorizontalAlignment.Center:
                    style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                    break;

                case HorizontalAlignment.Right:
                    style.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                    break;
            }
        }

        /// <summary>
        /// Each format property that is null is skipped, leaving that part of the style as it was;
        /// a null format changes nothing.
        /// </summary>
        public static void SetStyle(ExcelStyle style, ExcelFormat format)
        {
            if (format == null) return;

            if (format.FontColor.HasValue)
            {
                style.Font.Color.SetColor((Color)format.FontColor);
            }

            if (format.FontBold.HasValue)
            {
                style.Font.Bold = (bool)format.FontBold;
            }

            if (format.BackgroundColor.HasValue)
            {
                // The fill pattern is made solid before the background color is set.
                style.Fill.PatternType = ExcelFillStyle.Solid;
                style.Fill.BackgroundColor.SetColor((Color)format.BackgroundColor);
            }

            if (format.ValueFormat != null)
            {
                style.Numberformat.Format = format.ValueFormat;
            }

            if (format.WrapText.HasValue)
            {
                style.WrapText = (bool)format.WrapText;
            }
        }

        /// <summary>
        /// When Format.Formula is set, the value must be null, else ArgumentException is thrown;
        /// with a null value, the formula set in SetCellFormat stays.
        /// </summary>
        private static void SetCellValue(ExcelRange cell, object cellValue, ExcelFormat format)
        {
            if (format == null || format.Formula == null)
            {
                if (IsFormula(cellValue))
                {
                    // Example: '=SUM(A1:A3)' becomes the formula 'SUM(A1:A3)'.
                    cell.Formula = ((string)cellValue).Substring(1); // Remove first '=' character
                }
                else if (IsText(cellValue))
                {
                    // Example: "'=1" is stored as the text "=1", which is how CellToField escapes
                    // stored strings that start with '='.
                    cell.Value = ((string)cellValue).Substring(1); // Remove first ' character
                }
                else
                {
                    cell.Value = cellValue;
                }
            }
            else if (cellValue != null)
            {
                throw new ArgumentException(
                    $"Do not set both field.Value = '{cellValue}' and " +
                    $"field.Format.Formula = '{format.Formula}' for the field because Excel can " +
                    $"only hold one of them for a cell (value or formula).");
            }

            // A value whose text contains a newline turns wrapping on, even if the format set
            // WrapText to false.
            if (cellValue != null && cellValue.ToString().Contains("\n"))
            {
                cell.Style.WrapText = true;
            }
        }

        public static bool IsFormula(object cellValue)
        {
            return StartsWith(cellValue, '=');
        }

        private static bool IsText(object cellValue)
        {
            return StartsWith(cellValue, '\'');
        }

        /// <summary>
        /// Non-strings and the empty string never match.
        /// </summary>
        private static bool StartsWith(object cellValue, char startCharacter)
        {
            if (cellValue is string text)
            {
                if (text == "") return false;
                return text[0] == startCharacter;
            }
            return false;
        }

        /// <summary>
        /// Throws ArgumentException before anything is stored, so the DateTime is not written as a
        /// bare number.
        /// </summary>
        private static void CheckMatchingDateTimeFormat(object cellValue, ExcelRange cell)
        {
            if (cellValue is DateTime && !HasDateTimeFormat(cell))
            {
                throw new ArgumentException(
                    $"Value to be written to worksheet has type DateTime but the target cell does " +
                    $"not have the appropriate format ({cell.Style.Numberformat.Format}). Therefore " +
                    $"the value would not be displayed as DateTime. Set an appropriate format with Field.Format or " +
                    $"Column.ColumnFormat.\n" +
                    $"Example: worksheet[1, 1] = new Field() {{ Value = DateTime.Now, Format = new ExcelFormat() {{ ValueFormat = \"dd.mm.yyyy\" }} }};\n" +
                    $"Example: new Column() {{ ColumnName = \"Date\", ColumnFormat = new ExcelColumnFormat() {{ ValueFormat = \"dd.mm.yyyy, HH:mm\" }} }};"
                    );
            }

        }

        /// <summary>
        /// Uses the same letter test as CellToField, so a format accepted here is read back as a
        /// DateTime.
        /// </summary>
        private static bool HasDateTimeFormat(ExcelRange cell)
        {
            return Regex.IsMatch(cell.Style.Numberformat.Format, "[dmyhHMs]");
        }
        #endregion
    }
}
