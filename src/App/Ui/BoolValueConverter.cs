/*
 * A one-way binding converter that passes a boolean through unchanged and gives null when
 * converting back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace App.Ui
{
    public sealed class BoolValueConverter : System.Windows.Data.IValueConverter
    {
        public BoolValueConverter()
        {
        }
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unboxing means any non-bool value throws InvalidCastException, and a null throws
            // NullReferenceException.
            return (bool)value;
        }
        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
