using System;
using System.Drawing;

namespace ExcelLib.Core
{
    /// <summary>
    /// Format for Excel Field (cell)
    /// </summary>
    public class ExcelFormat
    {
        /// <summary>
        /// Color of font for text in Field
        /// </summary>
        public Color? FontColor { get; set; } = default;

        /// <summary>
        /// Format for number or date
        /// </summary>
        public string ValueFormat { get; set; } = default;

        /// <summary>
        /// Whether or not text should be displayed in bold
        /// </summary>
        public bool? FontBold { get; set; } = default;

        /// <summary>
        /// Color of background
        /// </summary>
        public Color? BackgroundColor { get; set; } = default;

        /// <summary>
        /// Whether or not to wrap text if longer than column width
        /// </summary>
        public bool? WrapText { get; set; } = default;


        /// <summary>
        /// Formula for calculations
        /// </summary>
        public string Formula { get; set; } = default;

        /// <summary>
        /// Hyperlink to other webpage
        /// </summary>
        public Uri Hyperlink { get; set; } = default;

        /// <summary>
        /// Default author of all comments if comment exists and no author set
        /// </summary>
        public static string DefaultCommentAuthor { get; set; }
            = "Author";

        /// <summary>
        /// Author of comment if comment exists. if missing DefaultCommentAuthor is used.
        /// </summary>
        private string commentAuthor = null;

        /// <summary>
        /// Text of comment, if existing
        /// </summary>
        public string Comment { get; set; } = default;

        /// <summary>
        /// Horizontal alignment which should be applied to the value of the cell.
        /// </summary>
        public HorizontalAlignment HorizontalAlignment { get; set; }
            = HorizontalAlignment.Undefined;

        /// <summary>
        /// Gets or sets the CommentAuthor.
        /// If it was not set but DefaultCommentAuthor was set, return DefaultCommentAuthor.
        /// </summary>
        /// <value>
        /// Author of comment in Excel table
        /// </value>
        public string CommentAuthor
        {
            get
            {
                return commentAuthor ?? DefaultCommentAuthor;
            }
            set
            {
                commentAuthor = value;
            }
        }

        /// <summary>
        /// For each property that not yet set, set the value of related 
        /// property in another format
        /// </summary>
        /// <param name="otherFormat"></param>
        public void AddProperties(ExcelFormat otherFormat)
        {
            if (ValueFormat == null) ValueFormat = otherFormat.ValueFormat;
            if (WrapText == null) WrapText = otherFormat.WrapText;
            if (FontColor == null) FontColor = otherFormat.FontColor;
            if (FontBold == null) FontBold = otherFormat.FontBold;
            if (BackgroundColor == null) BackgroundColor = otherFormat.BackgroundColor;
            if (Formula == null) Formula = otherFormat.Formula;
            if (Hyperlink == null) Hyperlink = otherFormat.Hyperlink;
            if (Comment == null) Comment = otherFormat.Comment;
            if (commentAuthor == null) commentAuthor = otherFormat.commentAuthor;
            if (HorizontalAlignment == HorizontalAlignment.Undefined) HorizontalAlignment = otherFormat.HorizontalAlignment;
        }


        /// <summary>
        /// Determines whether [is excel value empty] [the specified excel value].
        /// </summary>
        /// <param name="excelValue">The excel value.</param>
        /// <returns>
        ///   <c>true</c> if [is excel value empty] [the specified excel value]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsExcelValueEmpty(object excelValue)
        {
            if (excelValue == null) return true;
            if (excelValue.ToString() == "") return true;
            return false;
        }

        /// <summary>
        /// Combines the specified first.
        /// </summary>
        /// <param name="first">The first.</param>
        /// <param name="second">The second.</param>
        /// <returns></returns>
        public static ExcelFormat Combine(
            ExcelFormat first,
            ExcelFormat second)
        {
            return new ExcelFormat
            {
                FontColor = first?.FontColor ?? second?.FontColor,
                FontBold = first?.FontBold ?? second?.FontBold ?? false,
                BackgroundColor = first?.BackgroundColor ?? second?.BackgroundColor,
                ValueFormat = first?.ValueFormat ?? second?.ValueFormat,
                WrapText = first?.WrapText ?? second?.WrapText ?? false,
                Formula = first?.Formula ?? second?.Formula,
                Hyperlink = first?.Hyperlink ?? second?.Hyperlink,
                CommentAuthor = first?.commentAuthor ?? second?.CommentAuthor,
                Comment = first?.Comment ?? second?.Comment,
                HorizontalAlignment = 
                (first?.HorizontalAlignment ?? HorizontalAlignment.Undefined) 
                == HorizontalAlignment.Undefined
                ? second?.HorizontalAlignment ?? HorizontalAlignment.Undefined
                : first?.HorizontalAlignment ?? HorizontalAlignment.Undefined
            };
        }
    }
}
