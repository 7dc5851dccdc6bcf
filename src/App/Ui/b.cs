/*
 * Turns bound data into what WPF views display, through value and multi-value converters that
 * yield text, images, visibilities and sizes. Two template selectors pick a DataTemplate from the
 * container's resources by the item's type or mode. Three controls keep their own state: an
 * empty-state view fed by a Model dependency property, a toggle switch driven by a property or by
 * clicks, and a modal window that closes when its view model reports completion. Most ConvertBack
 * methods return null, so these bindings are one-way in practice.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using valtara.Business.Consent.Model;
using valtara.CustomView.EmptyView;

namespace App.Ui
{
	/// <summary>
	/// Builds a countdown label from values[0], a date string, and values[1], a flag string; a null
	/// flag or an empty date yields an empty string.
	/// </summary>
	public sealed class RelativeDateConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			string dateText = (string)values[0];
			string activeFlag = (string)values[1];
			if (activeFlag == null)
			{
				return string.Empty;
			}
			if (dateText.IsEmpty())
			{
				return string.Empty;
			}
			// Dates are brought to the 19-character "yyyy-MM-dd HH:mm:ss" form: a 10-character
			// date gets " 00:00:00" appended, and any other length keeps its first 10 characters
			// plus midnight, so input must have at least 10 characters.
			string normalized = dateText.Trim();
			if (normalized.Length != 19)
			{
				if (normalized.Length == 10)
				{
					normalized = normalized + " 00:00:00";
				}
				else
				{
					normalized = normalized.Substring(0, 10) + " 00:00:00";
				}
			}
			DateTime targetDate = AppHelpers.ParseDateExact(normalized, "yyyy-MM-dd HH:mm:ss");
			DateTime now = AppHelpers.ParseDateExact(DateHelper.GetNowString(), "yyyy-MM-dd HH:mm:ss");
			// The gap is measured against DateHelper.GetNowString() parsed with the same format,
			// so both sides share one clock source and precision.
			TimeSpan timeSpan = targetDate - now;
			bool expired = false;
			string result;
			// Worked cases: 45.5 days shows the original text, 3.7 days shows "3 " plus DaysLeft
			// (the cast truncates), 0.4 days shows LastDay, and -0.2 days shows Expired.
			if (timeSpan.TotalDays > 30.0)
			{
				result = dateText;
			}
			else if (timeSpan.TotalDays >= 1.0)
			{
				result = ((int)timeSpan.TotalDays).ToString() + " " + StringExtensions.Localize("DaysLeft");
			}
			else if (timeSpan.TotalDays >= 0.0)
			{
				result = StringExtensions.Localize("LastDay");
			}
			else
			{
				result = StringExtensions.Localize("Expired");
				expired = true;
			}
			// Unless the flag is exactly "Y", a countdown is replaced by dashes; Expired still
			// shows whatever the flag is.
			if (!((activeFlag == "Y") | expired))
			{
				result = "－－－";
			}
			return result;
		}

		public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
		{
			return null;
		}
	}

	/// <summary>
	/// Loads a thumbnail from a file path; a null, empty or missing path, or any load failure,
	/// gives null so the bound image stays blank.
	/// </summary>
	public sealed class ImagePathConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			string text = (string)value;
			if (text == null || text.IsEmpty())
			{
				return null;
			}
			if (!File.Exists(text))
			{
				return null;
			}
			try
			{
				BitmapImage bitmapImage = new BitmapImage();
				bitmapImage.BeginInit();
				bitmapImage.CacheOption = BitmapCacheOption.Default;
				// Decoding at 200 pixels wide keeps memory small for large source images.
				bitmapImage.DecodePixelWidth = 200;
				bitmapImage.UriSource = new Uri(text, UriKind.RelativeOrAbsolute);
				bitmapImage.EndInit();
				// A frozen bitmap can be read from threads other than the one that made it.
				bitmapImage.Freeze();
				return bitmapImage;
			}
			catch
			{
				return null;
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}
	}

	public sealed partial class EmptyStateView : UserControl
	{
		/// <summary>
		/// The default EmptyGridModel in the metadata is one instance shared by every view. The
		/// change callback does not run for that default, so the first look comes from XAML until
		/// Model is set.
		/// </summary>
		public static readonly DependencyProperty ModelProperty = DependencyProperty.Register("Model", typeof(EmptyGridModel), typeof(EmptyStateView), new PropertyMetadata(new EmptyGridModel(), OnModelChanged));

		public EmptyGridModel Model
		{
			get
			{
				return (EmptyGridModel)GetValue(ModelProperty);
			}
			set
			{
				SetValue(ModelProperty, value);
			}
		}

		public EmptyStateView()
		{
			InitializeComponent();
		}

		private static void OnModelChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			EmptyStateView view = (EmptyStateView)sender;
			EmptyGridModel emptyGridModel = (EmptyGridModel)e.NewValue;
			if (e.NewValue != null)
			{
				view.RootGrid.Visibility = emptyGridModel.visibility;
				view.TitleLabel.Content = emptyGridModel.Title;
				view.DescriptionLabel.Content = emptyGridModel.Description;
			}
			else
			{
				// A null model hides the grid but keeps its layout space, since Hidden is used
				// rather than Collapsed.
				view.RootGrid.Visibility = Visibility.Hidden;
			}
		}
	}

	internal sealed class ShelfTemplateSelector : DataTemplateSelector
	{
		public ShelfTemplateSelector()
		{
		}

		/// <summary>
		/// Returns null for items that are not ShelfItemViewModel, which leaves WPF's default. The
		/// string checks are case-sensitive: "list" and "gridCover" get their own templates, and
		/// any other mode falls back to "gridView".
		/// </summary>
		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			FrameworkElement frameworkElement = container as FrameworkElement;
			if (!(item is ShelfItemViewModel shelfItem))
			{
				return null;
			}
			if (shelfItem.ShelfMode.Equals("list"))
			{
				return frameworkElement.FindResource("ListView") as DataTemplate;
			}
			if (shelfItem.ShelfMode.Equals("gridCover"))
			{
				return frameworkElement.FindResource("GridCoverView") as DataTemplate;
			}
			return frameworkElement.FindResource("gridView") as DataTemplate;
		}
	}

	public sealed class StatusLabelConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Sorts the format name into three groups: EPUB/EPUB3, HTML/blob, and all others. A
			// null value throws at ToString.
			switch (value.ToString())
			{
			case "EPUB":
			case "EPUB3":
				return "...";
			case "HTML":
			case "blob":
				return "...";
			default:
				return "...";
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}
	}

	public sealed class WindowStateToVisibilityConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			WindowState windowState = (WindowState)value;
			// Only Maximized hides the target; Normal and Minimized keep it visible.
			if (windowState != WindowState.Maximized)
			{
				return Visibility.Visible;
			}
			return Visibility.Hidden;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}
	}

	/// <summary>
	/// Row data for a switch, raising PropertyChanged so bound views refresh.
	/// </summary>
	internal sealed class SwitchItem : INotifyPropertyChanged
	{
		private string name = string.Empty;

		private bool enableSwitch = true;

		public string Name
		{
			get
			{
				// The stored value is a key, and each read passes it through Localize rather than
				// storing translated text.
				return StringExtensions.Localize(name);
			}
			set
			{
				name = value;
				OnPropertyChanged("Name");
			}
		}

		public bool EnableSwitch
		{
			get
			{
				return enableSwitch;
			}
			set
			{
				enableSwitch = value;
				OnPropertyChanged("EnableSwitch");
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public SwitchItem(string name, bool status)
		{
			Name = name;
			EnableSwitch = status;
		}

		private void OnPropertyChanged(string propertyName)
		{
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}

	public sealed class BoolToOffsetConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// False maps to an offset of 38 and true to 0, both as boxed ints.
			if (!(bool)value)
			{
				return 38;
			}
			return 0;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}
	}

	public sealed partial class ModalWindow : Window
	{
		private CollectionConflictViewModel viewModel;

		/// <summary>
		/// Must be assigned before the view model completes, because OnCompleted calls it without a
		/// null check.
		/// </summary>
		public StringCallback CloseRequested;

		public ModalWindow(object content)
		{
			InitializeComponent();
			viewModel = new CollectionConflictViewModel(content);
			base.DataContext = viewModel;
			// The window closes only through this completion callback after CloseRequested gets
			// ConfigKeys.SettingName2.
			viewModel.AddCompletion(OnCompleted);
		}

		private void OnCompleted()
		{
			CloseRequested(ConfigKeys.SettingName2);
			Close();
		}
	}

	public sealed class BoolToImageConverter2 : IValueConverter
	{
		/// <summary>
		/// Every call creates a new BitmapImage from a relative path under Icon.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (!(bool)value)
			{
				return new BitmapImage(new Uri("Icon/EnableOffImage.png", UriKind.RelativeOrAbsolute));
			}
			return new BitmapImage(new Uri("Icon/EnableOnImage.png", UriKind.RelativeOrAbsolute));
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}
	}

	public sealed partial class ToggleSwitch : UserControl
	{
		private bool isOn;

		/// <summary>
		/// The thumb shifts 39 units left when off and 39 right when on by negative margins.
		/// </summary>
		private Thickness offMargin = new Thickness(-39.0, 0.0, 0.0, 0.0);

		private Thickness onMargin = new Thickness(0.0, 0.0, -39.0, 0.0);

		private SolidColorBrush offBrush = new SolidColorBrush(Color.FromRgb(160, 160, 160));

		/// <summary>
		/// Field initializers run before the constructor, so Application.Current must exist and
		/// hold the "PrimaryColorSilde" resource when a switch is created.
		/// </summary>
		private SolidColorBrush onBrush = (SolidColorBrush)Application.Current.Resources["PrimaryColorSilde"];

		public static readonly DependencyProperty EnableSwitchProperty = DependencyProperty.Register("EnableSwitch", typeof(bool), typeof(ToggleSwitch), new PropertyMetadata(false, OnEnableSwitchChanged));

		public bool EnableSwitch
		{
			get
			{
				return (bool)GetValue(EnableSwitchProperty);
			}
			set
			{
				SetValue(EnableSwitchProperty, value);
			}
		}

		public ToggleSwitch()
		{
			InitializeComponent();
			Track.Fill = offBrush;
			isOn = false;
			Thumb.Margin = offMargin;
		}

		private static void OnEnableSwitchChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			ToggleSwitch toggle = (ToggleSwitch)sender;
			// The new value is matched as text, accepting the bool's "True" string or "Y".
			if (e.NewValue.ToString() == true.ToString() || e.NewValue.ToString() == "Y")
			{
				toggle.SetSwitchOn(status: true);
			}
			else
			{
				toggle.SetSwitchOn(status: false);
			}
		}

		public bool IsSwitchOn()
		{
			return isOn;
		}

		/// <summary>
		/// Sets the flag, the track color and the thumb margin together so all three stay in step.
		/// </summary>
		public void SetSwitchOn(bool status)
		{
			isOn = status;
			if (isOn)
			{
				Track.Fill = onBrush;
				isOn = true;
				Thumb.Margin = onMargin;
			}
			else
			{
				Track.Fill = offBrush;
				isOn = false;
				Thumb.Margin = offMargin;
			}
		}

		/// <summary>
		/// Clicks change only the visual state and isOn; EnableSwitch keeps its old value, so
		/// callers read IsSwitchOn for the current position.
		/// </summary>
		private void OnThumbMouseDown(object sender, MouseButtonEventArgs e)
		{
			SetSwitchOn(!IsSwitchOn());
		}

		private void OnTrackMouseDown(object sender, MouseButtonEventArgs e)
		{
			SetSwitchOn(!IsSwitchOn());
		}
	}

	public sealed class ZeroConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Returns 0 whatever the input.
			return 0;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}
	}

	public sealed class NullAndFlagToVisibilityConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			object item = values[0];
			bool flag = (bool)values[1];
			// Visible only when the item is null and the flag is true, for example an empty
			// selection with a feature turned on.
			if (item == null & flag)
			{
				return Visibility.Visible;
			}
			return Visibility.Hidden;
		}

		public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
		{
			return null;
		}
	}

	public sealed class FileExistsToSizeConverter : IValueConverter
	{
		/// <summary>
		/// Returns 215 when there is no usable file, reserving placeholder size, and 0 once the
		/// file exists; these are the same cases where ImagePathConverter returns null.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			string text = (string)value;
			if (text == null || text.IsEmpty())
			{
				return 215;
			}
			if (!File.Exists(text))
			{
				return 215;
			}
			return 0;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}
	}

	public sealed class ValueToImageConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// The ReadingTheme member name is put into the path, so each member needs a matching
			// "Icon/<name>EnableImage.png".
			return new BitmapImage(new Uri("Icon/" + ((ReadingTheme)value).ToString() + "EnableImage.png", UriKind.RelativeOrAbsolute));
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}
	}

	public sealed class ReserveSpaceConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Reserves 60 units and clamps at zero: 250 gives 190, and 40 gives 0.0 rather than a
			// negative size.
			double remaining = (double)value - 60.0;
			if (remaining <= 0.0)
			{
				return 0.0;
			}
			return remaining;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}
	}

	internal sealed class ConsentTemplateSelector2 : DataTemplateSelector
	{
		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			FrameworkElement frameworkElement = container as FrameworkElement;
			// Only ConsentData gets ConsentTaskPage; every other item, null included, gets
			// DCodeTaskPage.
			if (item is ConsentData)
			{
				return frameworkElement.FindResource("ConsentTaskPage") as DataTemplate;
			}
			return frameworkElement.FindResource("DCodeTaskPage") as DataTemplate;
		}
	}

	public sealed class NullOrMatchVisibilityConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Null and "Y" both show the element; any other string collapses it, removing it from
			// layout.
			string text = (string)value;
			if (text == null)
			{
				return Visibility.Visible;
			}
			if (text == "Y")
			{
				return Visibility.Visible;
			}
			return Visibility.Collapsed;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}
	}

	public sealed class Windows8TextConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			string text = (string)value;
			// 6.2.9200 is the NT version number of Windows 8, so the text shows only on Windows 8
			// or later and is blanked on older systems.
			Version version = new Version(6, 2, 9200, 0);
			if (Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version >= version)
			{
				return text;
			}
			return string.Empty;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}
	}

	public sealed class IntToVisibilityConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			int count = (int)value;
			// Only zero hides; any other count, negative included, shows the element.
			if (count == 0)
			{
				return Visibility.Hidden;
			}
			return Visibility.Visible;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}
	}
}
