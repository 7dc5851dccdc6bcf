/*
 * Binding converter that returns 30 for the scroll direction whose value is zero and 0 for every
 * other direction.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace App.Ui
{
    public sealed class ZeroMarginConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Both results are boxed ints, not Thickness values.
            return ((ScrollDirection)value) == 0 ? 30 : 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
