/*
 * Converts a bound int to true only when it is zero, for WPF bindings.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows;

namespace App.Ui
{
	public sealed class ZeroToTrueConverter : IValueConverter
	{
		/// <summary>
		/// The value must be a boxed int; a null, a long or any other type makes the unboxing cast
		/// throw.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => ((int)value == 0);

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => null;
	}
}
