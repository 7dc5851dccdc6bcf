/*
 * A one-way binding converter that turns a file path into the number 165 when the path is null,
 * empty or names no existing file, and into 0 otherwise.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace App.Ui
{
    public sealed class FileExistsConverter3 : System.Windows.Data.IValueConverter
    {
        public FileExistsConverter3()
        {
        }
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A bound value that is not a string throws InvalidCastException here.
            string text = (string)value;
            // IsEmpty treats the string as a sequence of characters, so "" counts as empty.
            if (text == null || System.Linq.EnumerableEx.IsEmpty(text))
            {
                return 165;
            }
            // File.Exists also returns false for a directory path or one the process cannot
            // access.
            if (!System.IO.File.Exists(text))
            {
                return 165;
            }
            return 0;
        }
        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
