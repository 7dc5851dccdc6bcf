/*
 * Binding converter that turns a path string into a boxed integer: 0 when the file exists, 105
 * otherwise.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Data;

namespace App.Ui
{
    public sealed class FileExistsConverter2 : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = (string)value;
            // Null and empty paths return 105 without touching the disk; only a non-empty path
            // reaches File.Exists.
            return (text == null || text.IsEmpty<char>()) ? 105 : (!File.Exists(text) ? 105 : 0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
