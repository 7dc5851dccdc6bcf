/*
 * A one-way binding converter that shows an element only while a DownloadState value is RUNNING.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace App.Ui
{
    public sealed class RunningVisibilityConverter2 : System.Windows.Data.IValueConverter
    {
        public RunningVisibilityConverter2()
        {
        }
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unboxing requires an actual DownloadState value; any other type, or null, throws.
            if ((DownloadState)value == DownloadState.RUNNING)
            {
                return System.Windows.Visibility.Visible;
            }
            // Every state other than RUNNING collapses the element, so it takes no layout space.
            return System.Windows.Visibility.Collapsed;
        }
        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
