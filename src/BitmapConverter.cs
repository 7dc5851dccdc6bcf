/*
 * Converts GDI+ bitmaps for WPF display and rotates them. ToBitmapSource encodes the bitmap as BMP
 * into a memory stream and decodes it back as a WPF frame. RotateBitmap draws a bitmap onto a new
 * canvas of the same size, turned about its center.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

internal sealed class BitmapConverter
{

    [DllImport("gdi32.dll", EntryPoint = "DeleteObject")]
    public static extern bool DeleteObject(IntPtr hObject);

    public BitmapConverter() { }

    /// <summary>
    /// Returns null for a null bitmap. The cache option OnLoad makes the decoder read every pixel
    /// at once, so the returned source stays usable after both streams are disposed.
    /// </summary>
    public static BitmapSource ToBitmapSource(Bitmap bitmap)
    {
        if (bitmap == null)
        {
            return null;
        }
        BitmapSource source = null;
        using (MemoryStream memory = new MemoryStream())
        {
            using (NonClosingStream stream = new NonClosingStream(memory))
            {
                bitmap.Save(stream, ImageFormat.Bmp);
                // Saving leaves the stream at its end, so it is rewound for the decoder.
                stream.Position = 0;
                source = BitmapFrame.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            }
        }
        return source;
    }

    /// <summary>
    /// The canvas keeps the original width and height. Turning a 200x100 bitmap by 90 degrees
    /// therefore cuts off the ends that stick out and leaves the uncovered areas empty.
    /// </summary>
    public static Bitmap RotateBitmap(Bitmap bitmap, float angle)
    {
        Bitmap rotated = new Bitmap(bitmap.Width, bitmap.Height);
        using (Graphics graphics = Graphics.FromImage(rotated))
        {
            // Moving the origin to the center, rotating and then moving back makes the rotation
            // pivot on the center. For a 200x100 bitmap the pivot is (100, 50).
            graphics.TranslateTransform((float)bitmap.Width / 2.0f, (float)bitmap.Height / 2.0f);
            graphics.RotateTransform(angle);
            graphics.TranslateTransform(-(float)bitmap.Width / 2.0f, -(float)bitmap.Height / 2.0f);
            graphics.DrawImage(bitmap, new System.Drawing.Point(0, 0));
        }
        return rotated;
    }
}
