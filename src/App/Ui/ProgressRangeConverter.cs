/*
 * Maps a numeric progress string to one of two table strings for one-way binding: 99 or more picks
 * one, anything lower picks the other.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace App.Ui
{
	public sealed class ProgressRangeConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Strips a table string before parsing with the current culture; a non-string value or
			// unparsable text throws.
			double progress = double.Parse(((string)value).Replace(StringTable.Get(-2033479558), string.Empty));
			if (progress <= 1.0)
			{
				return StringTable.Get(-2033458283);
			}
			if (progress >= 99.0)
			{
				return StringTable.Get(-2033458293);
			}
			return StringTable.Get(-2033458283);
		}

		/// <summary>
		/// Returns null, so the converter works one way only.
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}
	}
}
