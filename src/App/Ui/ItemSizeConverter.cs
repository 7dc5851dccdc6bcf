/*
 * Maps an item count to a height of 50 per item plus padding.
 */
namespace App.Ui
{
    using System;
    using System.Windows.Data;

    public sealed class ItemSizeConverter : IValueConverter
    {
        public ItemSizeConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int count = (int)value;
            int itemHeight = 50;
            int padding = 75;
            // Counts above four are capped at four with 75 padding, so 5 or more give 275. Smaller
            // counts get 50 padding, so 3 gives 200 and 0 gives 50.
            if (count > 4)
            {
                count = (int) 4;
            }
            else
            {
                padding = (int) 50;
            }

            return count * itemHeight + padding;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => null;
    }
}
