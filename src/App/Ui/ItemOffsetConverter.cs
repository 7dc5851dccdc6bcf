/*
 * Maps an item count to a pixel offset of 50 per item, capped at 225.
 */
namespace App.Ui
{
    using System;
    using System.Windows.Data;

    public sealed class ItemOffsetConverter : IValueConverter
    {
        public ItemOffsetConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The bound value must be a boxed int: 3 gives 150, 4 gives 200, and 5 or more gives
            // 225.
            int count = (int)value;
            int itemHeight = 50;
            if (count > 4)
            {
                return 225;
            } 
            return count * itemHeight;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => null;
    }
}
