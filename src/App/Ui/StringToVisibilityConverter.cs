/*
 * Shows an element only when the bound string equals "URI" exactly. The comparison is ordinal and
 * case-sensitive, so "uri", null or any other text collapses it.
 */
namespace App.Ui
{
    using System;
    using System.Windows;
    using System.Windows.Data;

    public sealed class StringToVisibilityConverter : IValueConverter
    {
        public StringToVisibilityConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string text = (string)value;
            if (text == "URI")
            {
                return System.Windows.Visibility.Visible;
            }

            return System.Windows.Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => null;
    }
}
