/*
 * Maps a bound boolean to a number for WPF bindings: true gives 0 and false gives 35, and
 * converting back always yields null.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;

namespace App.Ui
{
    public sealed class BoolToNumberConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value is unboxed directly, so a null or non-bool value throws instead of falling
            // back.
            return (bool)value ? 0 : 35;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
