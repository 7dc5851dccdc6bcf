/*
 * A one-way converter that shows an element only while the bound DownloadState is NotDownloaded.
 * Every other state collapses the element, freeing its layout space.
 */
namespace App.Ui
{
    using System;
    using System.Windows;
    using System.Windows.Data;

    public sealed class ZeroToVisibilityConverter : IValueConverter
    {
        public ZeroToVisibilityConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The cast throws unless the value is a DownloadState.
            var state = (DownloadState)value;
            if (state == DownloadState.NotDownloaded)
            {
                return Visibility.Visible;
            }

            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => null;
    }
}
