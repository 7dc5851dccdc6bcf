/*
 * A one-way converter that casts the bound value to ReadingTheme and returns the key
 * ThemeHelper.ThemeToKey gives for it; ConvertBack returns null.
 */
namespace App.Ui
{
    using System;
    using System.Windows.Data;

    public sealed class NameConverter : IValueConverter
    {
        public NameConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return ThemeHelper.ThemeToKey((ReadingTheme)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => null;
    }
}
