/*
 * Value converter that turns the presence of a bound value into an opacity, returning boxed
 * doubles so the result suits a double-typed target.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace App.Ui
{
    /// <summary>
    /// Any non-null value gives 0.5 and null gives 0.
    /// </summary>
    public sealed class HalfOpacityConverter : IValueConverter
    {
        public HalfOpacityConverter() { }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return 0.0;
            }
            return 0.5;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only: any value converts back to null.
            return null;
        }
    }
}
