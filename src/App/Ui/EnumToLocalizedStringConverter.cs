/*
 * Turns a FitMode enum value into display text for WPF bindings by passing the member's name
 * through StringExtensions.Localize; converting back yields null.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;

namespace App.Ui
{
    public sealed class EnumToLocalizedStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The enum member's identifier text is the lookup key, and a value that is not a
            // FitMode throws on the cast.
            return StringExtensions.Localize(((FitMode)value).ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
