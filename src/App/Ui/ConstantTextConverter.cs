/*
 * A one-way value converter that ignores its input, target type and parameter and always yields
 * the text "Visible"; ConvertBack returns null.
 */
namespace App.Ui
{
    using System;
    using System.Windows.Data;

    public sealed class ConstantTextConverter : IValueConverter
    {
        public ConstantTextConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return "Visible";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => null;
    }
}
