/*
 * A one-way binding converter that maps a source name to the path of its logo image under
 * /Resources.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace App.Ui
{
    public sealed class StatusTextConverter2 : System.Windows.Data.IValueConverter
    {
        public StatusTextConverter2()
        {
        }
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // ToString lets either an enum value or a string be bound; a null value throws here.
            string source = value.ToString();
            // Matching is exact and case-sensitive, so "dlsite" falls through to the default.
            if (source == "DLSITE")
            {
                return "/Resources/DLSITELOGO.png";
            }
            else
                if (source == "GETCHU_COM")
            {
                return "/Resources/GETCHU.png";
            }
            else
                if (source == "MELONBOOKS" || source == "DMM")
            {
                // MELONBOOKS and DMM share the same logo.
                return "/Resources/MELONBOOKS.png";
            }
            // Any unmatched name falls back to the DLSITE logo.
            return "/Resources/DLSITELOGO.png";
        }
        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
