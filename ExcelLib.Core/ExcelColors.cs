using System.Drawing;

namespace ExcelLib.Core
{
    /// <summary>
    /// Colors used in Excel.
    /// </summary>
    public class ExcelColors
    {
        /// <summary>
        /// The blue of Excel
        /// </summary>
        public static readonly Color Blue = Color.FromArgb(0, 112, 192);

        /// <summary>
        /// The blue accent 1 
        /// </summary>
        public static readonly Color BlueAccent1 =
                                     Color.FromArgb(68, 114, 196);

        /// <summary>
        /// The blue accent 1 lighter80
        /// </summary>
        public static readonly Color BlueAccent1Lighter80 =
                                     Color.FromArgb(217, 225, 242);


        /// <summary>
        /// The orange accent 2 darker25
        /// </summary>
        public static readonly Color OrangeAccent2Darker25 =
                                     Color.FromArgb(198, 89, 17);

        /// <summary>
        /// The orange accent 2 lighter80
        /// </summary>
        public static readonly Color OrangeAccent2Lighter80 =
                                     Color.FromArgb(252, 228, 214);

        /// <summary>
        /// The green accent 6 lighter80
        /// </summary>
        public static readonly Color GreenAccent6Lighter80 =
                                     Color.FromArgb(226, 239, 218);

        /// <summary>
        /// The green bright background
        /// </summary>
        public static readonly Color GreenBrightBackground =
                                     Color.FromArgb(198, 239, 206);
        /// <summary>
        /// The green dark
        /// </summary>
        public static readonly Color GreenDark = Color.FromArgb(0, 97, 83);

        /// <summary>
        /// The red bright background
        /// </summary>
        public static readonly Color RedBrightBackground =
                                     Color.FromArgb(255, 199, 206);

        /// <summary>
        /// The red dark
        /// </summary>
        public static readonly Color RedDark = Color.FromArgb(156, 0, 85);

        /// <summary>
        /// The white background1 darker5
        /// </summary>
        public static readonly Color WhiteBackground1Darker5 =
                                     Color.FromArgb(242, 242, 242);

        /// <summary>
        /// The white background1 darker35
        /// </summary>
        public static readonly Color WhiteBackground1Darker35 =
                                     Color.FromArgb(166, 166, 166);

        /// <summary>
        /// The light gray
        /// </summary>
        public static readonly Color LightGray = WhiteBackground1Darker5;
        /// <summary>
        /// The gray
        /// </summary>
        public static readonly Color Gray = WhiteBackground1Darker35;
    }
}
