/*
 * Shows an element only when the bound integer is exactly 1. Any other value, such as 0 or 2,
 * collapses it so it takes no layout space.
 */
namespace App.Ui
{
    using System;
    using System.Windows;
    using System.Windows.Data;

    public sealed class OneToVisibilityConverter : IValueConverter
    {
        public OneToVisibilityConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed int, or this cast throws.
            int number = (int)value;
            if (number == 1)
            {
                return Visibility.Visible;
            }

            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => null;
    }
}
