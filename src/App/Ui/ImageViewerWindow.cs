/*
 * Shows one image file in a maximized, centered window, with a rotate action that re-reads the
 * file and turns it by a growing angle. The constructor stores the path before LoadImage reads it.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace App.Ui;

public sealed partial class ImageViewerWindow : Window
{
	private string imagePath;

	/// <summary>
	/// Absolute rotation in degrees, kept at 0, 90, 180 or 270.
	/// </summary>
	private double rotationAngle;

	public ImageViewerWindow(string path)
	{
		InitializeComponent();
		LocalizeTexts();
		imagePath = path;
		SetupPlacement();
		LoadImage();
	}

	private void LocalizeTexts()
	{
		TitleLabel.Content = (object)StringExtensions.Localize(StringTable.bti(-2033473454));
	}

	private void LoadImage()
	{
		try
		{
			BitmapImage bitmapImage = new BitmapImage();
			bitmapImage.BeginInit();
			bitmapImage.UriSource = new Uri(imagePath);
			bitmapImage.EndInit();
			Picture.Source = bitmapImage;
		}
		catch (Exception ex)
		{
			// A failed load only shows its message; the window stays open with no image.
			MessageBox.Show(ex.Message);
		}
	}

	private void SetupPlacement()
	{
		base.WindowStartupLocation = WindowStartupLocation.CenterScreen;
		base.WindowState = WindowState.Maximized;
		double primaryScreenWidth = SystemParameters.PrimaryScreenWidth;
		double primaryScreenHeight = SystemParameters.PrimaryScreenHeight;
		double width = base.Width;
		double height = base.Height;
		base.Left = primaryScreenWidth / 2.0 - width / 2.0;
		base.Top = primaryScreenHeight / 2.0 - height / 2.0;
	}

	private void OnRotateClicked(object sender, RoutedEventArgs e)
	{
		// An image that failed to load at startup has no source, and reloading its path would throw.
		if (Picture.Source == null)
		{
			return;
		}
		// Rotating by 90 degrees swaps width and height, so zoom and pan start over.
		ZoomBorder.ResetZoom();
		rotationAngle += 90.0;
		// The bitmap is rebuilt from the file on each click, so the angle is absolute: 270 plus 90
		// gives 0, the original orientation.
		rotationAngle %= 360.0;
		BitmapImage bitmapImage = new BitmapImage();
		bitmapImage.BeginInit();
		bitmapImage.UriSource = new Uri(imagePath);
		bitmapImage.EndInit();
		TransformedBitmap source = new TransformedBitmap();
		source.BeginInit();
		source.Source = bitmapImage;
		source.Transform = new RotateTransform(rotationAngle);
		source.EndInit();
		Picture.Source = source;
	}
}
