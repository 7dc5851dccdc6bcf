/*
 * Reverses the opacity mapping: true dims the element to 0.5 and false gives full 1.0.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace App.Ui
{
	public sealed class InverseBoolToOpacityConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => ((bool)value) ? 0.5 : 1.0;

		/// <summary>
		/// Returns null for any input, so no value flows back to the source.
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => null;
	}
}
