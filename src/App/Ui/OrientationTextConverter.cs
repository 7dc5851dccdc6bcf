/*
 * Turns a ScrollDirection into the text "Visible" for Vertical and "Collapsed" for every other
 * direction.
 */
namespace App.Ui
{
    using System;
    using System.Windows.Data;

    public sealed class OrientationTextConverter : IValueConverter
    {
        public OrientationTextConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The bound value must be a ScrollDirection, and the result is a string, not a
            // Visibility value.
            var direction = (ScrollDirection)value;
            if (direction != ScrollDirection.Vertical)
                return "Collapsed";
            else
                return "Visible";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
