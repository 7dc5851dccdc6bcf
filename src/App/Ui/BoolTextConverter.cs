/*
 * Turns a bound bool into one of two localized string-table texts; a non-bool value throws on the
 * cast, and converting back yields null.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace App.Ui;

public sealed class BoolTextConverter : IValueConverter
{
	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		if (!(bool)value)
		{
			return StringExtensions.Localize(StringTable.bti(-2033473027));
		}
		return StringExtensions.Localize(StringTable.bti(-2033469672));
	}

	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		return null;
	}
}
