/*
 * Binding converter that returns true only when the bound integer equals one.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace App.Ui
{
    public sealed class IsOneConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            object result;
            // Any other value, such as 0 or 2, gives false; a null or non-int value throws on the
            // unboxing cast.
            if ((int)value == 1)
            {
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
