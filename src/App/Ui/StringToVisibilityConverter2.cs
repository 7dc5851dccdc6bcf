/*
 * Binding converter that shows an element for a non-empty string and collapses it otherwise.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace App.Ui
{
    public sealed class StringToVisibilityConverter2 : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string text = (string)value;
            // Null and empty both give Collapsed, so the element takes no layout space; a
            // non-string value throws on the cast.
            return text == null ? Visibility.Collapsed : (!text.IsEmpty<char>() ? Visibility.Visible : Visibility.Collapsed);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
