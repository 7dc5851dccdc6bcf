/*
 * Binding converter that exposes an image source's width, or zero when no image is bound.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace App.Ui
{
    public sealed class ImageWidthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ImageSource imageSource = (ImageSource)value;
            // Both branches produce a double, so a missing image boxes 0.0 rather than an integer.
            return imageSource == null ? 0.0 : imageSource.Width;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
