/*
 * Maps a ScrollDirection to a rotation angle for WPF bindings: the member with underlying value 0
 * gives 45 and any other gives 0.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;

namespace App.Ui
{
    public sealed class ZeroToAngleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Casting to int compares the underlying numeric value, not a named member.
            return (int)(ScrollDirection)value == 0 ? 45 : 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
