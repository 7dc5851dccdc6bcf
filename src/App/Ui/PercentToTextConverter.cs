/*
 * Turns a percentage string such as "42%" into a reading status label.
 */
namespace App.Ui
{
    using System;
    using System.Windows.Data;

    public sealed class PercentToTextConverter : IValueConverter
    {
        public PercentToTextConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The percent sign is stripped before parsing, so "1%" gives Not Started, "99%" or
            // more gives Finished, and "50%" gives In Progress. Text that is not a number makes
            // double.Parse throw.
            double percent = double.Parse(((string)value).Replace("%", string.Empty));
            if (percent <= 1)
            {
                return "Not Started";
            }

            if (percent >= 99)
            {
                return "Finished";
            }

            return "In Progress";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => null;
    }
}
