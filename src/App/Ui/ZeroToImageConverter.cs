/*
 * Binding converter that picks one of two string-table image URIs depending on whether the scroll
 * direction's value is zero.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace App.Ui
{
    public sealed class ZeroToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Value 0 loads the first image; every other value, not only one, loads the second.
            return new BitmapImage(new Uri(((int)(ScrollDirection)value) == 0 ? StringTable.Get(-2033503760) : StringTable.Get(-2033503827), System.UriKind.RelativeOrAbsolute));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
