/*
 * Picks a brush for a ThemeColor value in WPF bindings: WHITE gets a newly created white brush,
 * while BLACK and every other value get brushes looked up in the application's resource
 * dictionary.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace App.Ui
{
    public sealed class StatusToBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            ThemeColor color = (ThemeColor)value;

            switch (color)
            {
                case ThemeColor.WHITE:
                    return new SolidColorBrush(Colors.White);
                case ThemeColor.BLACK:
                    // The lookup uses 'as', so a missing resource or one that is not a
                    // SolidColorBrush gives null rather than throwing.
                    return Application.Current.Resources[StringTable.bti(-2033495913)] as SolidColorBrush;
                default:
                    // Any ThemeColor other than WHITE or BLACK lands here.
                    return Application.Current.Resources[StringTable.bti(-2033462122)] as SolidColorBrush;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
