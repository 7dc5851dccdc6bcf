/*
 * Content control with a string Title dependency property, registered under a string-table name,
 * so the title can be bound and styled like built-in properties.
 */
using System.Windows;
using System.Windows.Controls;

namespace App.Ui;

public sealed partial class TitledContentControl : ContentControl
{
	public TitledContentControl()
	{
		InitializeComponent();
	}

	public static DependencyProperty TitleProperty = DependencyProperty.Register(StringTable.bti(-2033474390), typeof(string), typeof(TitledContentControl));

	public string Title
	{
		get
		{
			return (string)GetValue(TitleProperty);
		}
		set
		{
			SetValue(TitleProperty, value);
		}
	}
}
