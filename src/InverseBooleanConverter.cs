/*
 * WPF value converter that negates a bool, or turns it into a Visibility when the binding target
 * is one.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace DalviTra
{
    /// <summary>
    /// 取反：bool 得 !bool；目标为 Visibility 时 true 得 Collapsed、false 得 Visible
    /// </summary>
    public class InverseBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything that is not a bool, null included, counts as false, so it converts to true
            // or to Visible.
            bool flag = value is bool b && b;
            if (targetType == typeof(Visibility))
                return flag ? Visibility.Collapsed : Visibility.Visible;
            return !flag;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // targetType is ignored here and the result is always a bool. A Visibility value is
            // not a bool, so it converts back to true.
            return !(value is bool b && b);
        }
    }
}
