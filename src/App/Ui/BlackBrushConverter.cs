/*
 * Binding converter that ignores the bound theme value and always returns a new black solid brush;
 * converting back returns null.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace App.Ui
{
    public sealed class BlackBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast throws if the bound value is not a ReadingTheme, even though its result is
            // discarded.
            _ = ((ReadingTheme)value);
            return new SolidColorBrush(Colors.Black);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
