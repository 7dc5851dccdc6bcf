/*
 * Collapses the element when the bound bool is true, so it takes no layout space, and shows it
 * when false.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows;

namespace App.Ui
{
	public sealed class InverseBoolToVisibilityConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => ((bool)value) ? ((object)Visibility.Collapsed) : ((object)Visibility.Visible);

		/// <summary>
		/// Returns null for any input; only the forward direction converts.
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => null;
	}
}
