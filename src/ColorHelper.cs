/*
 * Extension method that parses color text with WPF's ColorConverter and wraps the result in a
 * SolidColorBrush.
 */
using System.Windows.Media;

namespace DalviTra
{
    public static class ColorHelper
    {
        /// <summary>
        /// "#RRGGBB" 或 "#AARRGGBB" 颜色文本转为画刷
        /// </summary>
        public static Brush StringToBrush(this string color)
        {
            // ConvertFromString also accepts named colors such as "Red" and throws on text it
            // cannot parse.
            return new SolidColorBrush((Color)ColorConverter.ConvertFromString(color));
        }
    }
}
