/*
 * A one-way converter that shows an element only while the bound WindowState is Maximized. Normal
 * and Minimized give Hidden, which keeps the element's layout space instead of collapsing it.
 */
namespace App.Ui
{
    using System;
    using System.Windows;
    using System.Windows.Data;

    public sealed class MaximizedToVisibilityConverter : IValueConverter
    {
        public MaximizedToVisibilityConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if ((WindowState)value == WindowState.Maximized)
                return Visibility.Visible;

            return Visibility.Hidden;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
