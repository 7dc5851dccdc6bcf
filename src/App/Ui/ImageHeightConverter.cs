/*
 * Binding converter that exposes an image source's height, or zero when no image is bound.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace App.Ui
{
    public sealed class ImageHeightConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ImageSource imageSource = (ImageSource)value;
            // The null branch boxes the int 0, while a present image boxes a double, so the
            // result's type depends on the case.
            return imageSource == null ? (object)0 : imageSource.Height;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
