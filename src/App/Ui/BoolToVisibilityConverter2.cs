/*
 * Maps a bound bool to Visible for true and Collapsed for false, so hidden elements take no layout
 * space; converting back yields null.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace App.Ui;

public sealed class BoolToVisibilityConverter2 : IValueConverter
{
	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		if (!(bool)value)
		{
			return Visibility.Collapsed;
		}
		return Visibility.Visible;
	}

	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		return null;
	}
}
