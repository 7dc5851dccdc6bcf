/*
 * Binding converter that maps a boolean to a bitmap image loaded from one of two string-table
 * URIs; converting back returns null.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace App.Ui
{
    public sealed class BoolToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // True picks the first string and false the second; either may be relative or
            // absolute, and a non-bool value throws on the cast.
            return new BitmapImage(new Uri((bool)value ? StringTable.Get(-2033503157) : StringTable.Get(-2033503228), System.UriKind.RelativeOrAbsolute));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
