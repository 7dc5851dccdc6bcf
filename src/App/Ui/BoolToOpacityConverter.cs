/*
 * Turns a bound bool into a WPF opacity: true gives full 1.0 and false gives half 0.5.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace App.Ui
{
	public sealed class BoolToOpacityConverter : IValueConverter
	{
		/// <summary>
		/// The cast throws if the value is null or not a bool.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => ((bool)value) ? 1.0 : 0.5;

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => null;
	}
}
