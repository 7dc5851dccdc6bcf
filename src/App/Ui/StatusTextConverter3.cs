/*
 * Converts a bound ScrollDirection to localized text: Vertical gets one string-table entry and
 * every other value gets another. Converting back is not supported and returns null.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace App.Ui;

public sealed class StatusTextConverter3 : IValueConverter
{
	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		if ((ScrollDirection)value != ScrollDirection.Vertical)
		{
			return StringExtensions.Localize(StringTable.bti(-2033474158));
		}
		return StringExtensions.Localize(StringTable.bti(-2033471287));
	}

	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		return null;
	}
}
