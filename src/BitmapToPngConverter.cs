/*
 * Converts a System.Drawing Bitmap into a WPF BitmapImage for binding by encoding it as PNG in
 * memory and decoding it back; null gives null, and converting back throws.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Windows.Media.Imaging;

public sealed class BitmapToPngConverter : IValueConverter
{
  public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
  {
    if (value == null)
    {
      return null;
    }
    Bitmap bitmap = value as Bitmap;
    MemoryStream specBitmapStream = new MemoryStream();

    try
    {
      bitmap.Save(specBitmapStream, System.Drawing.Imaging.ImageFormat.Png);
      // Save leaves the position at the end, and the decoder must start reading from the first
      // byte.
      specBitmapStream.Position = 0;
      BitmapImage specBitmap = new BitmapImage();
      specBitmap.BeginInit();
      specBitmap.StreamSource = specBitmapStream;
      // OnLoad decodes the whole stream during EndInit, so the finally block can dispose it while
      // the frozen image stays usable.
      specBitmap.CacheOption = BitmapCacheOption.OnLoad;
      specBitmap.EndInit();

      specBitmap.Freeze();
      return specBitmap;
    }
    finally
    {
      if (specBitmapStream != null) ((IDisposable)specBitmapStream).Dispose();
    }
  }

  public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
  {
    throw new NotSupportedException();
  }
}
