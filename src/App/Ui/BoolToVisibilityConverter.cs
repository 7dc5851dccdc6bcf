/*
 * Shows an element when the bound bool is true and collapses it when false, so it then takes no
 * layout space.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows;

namespace App.Ui
{
	public sealed class BoolToVisibilityConverter : IValueConverter
	{
		/// <summary>
		/// Both arms are boxed as object so the conditional has one result type.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => ((bool)value) ? ((object)Visibility.Visible) : ((object)Visibility.Collapsed);

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => null;
	}
}
