/*
 * Turns a bound bool into an int for WPF bindings: true gives 0 and false gives 38.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace App.Ui
{
	public sealed class BoolToIntConverter : IValueConverter
	{
		/// <summary>
		/// The value must be a boxed bool, or the cast throws.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => ((bool)value) ? 0 : 38;

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => null;
	}
}
