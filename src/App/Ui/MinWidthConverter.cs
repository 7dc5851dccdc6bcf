/*
 * Clamps a bound width so it never drops below 450 in WPF bindings, maps a null value to 0, and
 * yields null when converting back.
 */
using System;

namespace App.Ui
{
    public sealed class MinWidthConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return 0.0;

            // A non-null value must be a boxed double; for example 300 becomes 450, 450 stays 450,
            // and 800 passes through unchanged.
            double width = (double)value;
            if (width <= 450)
                return 450.0;
            return width;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
