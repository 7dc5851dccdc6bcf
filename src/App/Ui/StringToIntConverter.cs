/*
 * Parses bound text as an int after removing every occurrence of one string-table substring; null,
 * non-numeric or out-of-range text throws, and converting back yields null.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace App.Ui;

public sealed class StringToIntConverter : IValueConverter
{
	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		int number = int.Parse(((string)value).Replace(StringTable.bti(-2033479558), string.Empty));
		return number;
	}

	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		return null;
	}
}
