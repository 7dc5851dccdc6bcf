// Stand-in for HashFormatter, the native PDF renderer binding the PDF reader uses (its library is
// not part of the source). It hands on to the served Docnet.Core package (PDFium): a document is the
// page file held in MemoryStreamStore under the stream id, and a page is rendered by PDFium at the
// size asked for. It is compiled into the program, as the reader's types (Book, ReadingTheme,
// PageLayout, MemoryStreamStore) are the program's.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using App.Ui;
using Docnet.Core;
using Docnet.Core.Models;
using Docnet.Core.Readers;
using valtara.Business.MyBook.Model;

internal sealed class HashFormatter
{
    private sealed class Document
    {
        public byte[] Data;
        public string Password;
        public IDocReader Reader;
    }

    private sealed class PageRef
    {
        public Document Document;
        public int Index;
    }

    private static readonly object syncRoot = new object();

    private static long nextHandle = 1;

    private static readonly Dictionary<nint, Document> documents = new Dictionary<nint, Document>();

    private static readonly Dictionary<nint, PageRef> pages = new Dictionary<nint, PageRef>();

    /// <summary>
    /// Key text of a book: the hex SHA-256 of its id.
    /// </summary>
    public static string ComputeKey(Book book)
    {
        return Format(book.BookID);
    }

    /// <summary>
    /// The hex SHA-256 of a key's UTF-8 text.
    /// </summary>
    public static string Format(string key)
    {
        return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(key ?? string.Empty)));
    }

    /// <summary>
    /// Opens the PDF held in MemoryStreamStore under streamId; zoom, index and language are not
    /// needed by PDFium. Returns 0 when the stream is unknown or is no PDF.
    /// </summary>
    public nint OpenDocument(IntPtr streamId, string zoom, string index, string password, string language, long length)
    {
        MemoryStream stream = MemoryStreamStore.Get((int)streamId);
        if (stream == null)
            return 0;
        byte[] data = stream.ToArray();
        if (length > 0 && length < data.Length)
            Array.Resize(ref data, (int)length);
        lock (syncRoot)
        {
            Document document = new Document { Data = data, Password = string.IsNullOrEmpty(password) ? null : password };
            try
            {
                document.Reader = DocLib.Instance.GetDocReader(data, document.Password, new PageDimensions(1.0));
            }
            catch (Exception)
            {
                return 0;
            }
            nint handle = (nint)nextHandle++;
            documents.Add(handle, document);
            return handle;
        }
    }

    /// <summary>
    /// The page's size in points; 0 by 0 for an unknown document or page.
    /// </summary>
    public PageLayout GetPageLayout(nint doc, int page)
    {
        lock (syncRoot)
        {
            if (!documents.TryGetValue(doc, out Document document) || page < 0 || page >= document.Reader.GetPageCount())
                return new PageLayout();
            using (IPageReader reader = document.Reader.GetPageReader(page))
                return new PageLayout { Width = reader.GetPageWidth(), Height = reader.GetPageHeight() };
        }
    }

    public nint LoadPage(nint doc, int page)
    {
        lock (syncRoot)
        {
            if (!documents.TryGetValue(doc, out Document document) || page < 0 || page >= document.Reader.GetPageCount())
                return 0;
            nint handle = (nint)nextHandle++;
            pages.Add(handle, new PageRef { Document = document, Index = page });
            return handle;
        }
    }

    public void FreePage(nint page)
    {
        lock (syncRoot)
            pages.Remove(page);
    }

    public void CloseDocument(nint doc)
    {
        lock (syncRoot)
        {
            if (documents.Remove(doc, out Document document))
                document.Reader.Dispose();
        }
    }

    public void CloseAll()
    {
        lock (syncRoot)
        {
            foreach (Document document in documents.Values)
                document.Reader.Dispose();
            documents.Clear();
            pages.Clear();
        }
    }

    /// <summary>
    /// Renders the page scaled to width by height on white and copies the part at (x, y) of
    /// clipWidth by clipHeight into buffer (24 or 32 bits a pixel, BGR order, stride bytes a row).
    /// </summary>
    public void RenderToBuffer(IntPtr buffer, nint page, int width, int height, int x, int y, int clipWidth, int clipHeight, int stride, bool annotations)
    {
        byte[] image;
        int imageWidth;
        int imageHeight;
        lock (syncRoot)
        {
            if (!pages.TryGetValue(page, out PageRef pageRef) || width <= 0 || height <= 0)
                return;
            double pageWidth;
            using (IPageReader reader = pageRef.Document.Reader.GetPageReader(pageRef.Index))
                pageWidth = reader.GetPageWidth();
            using (IDocReader scaled = DocLib.Instance.GetDocReader(pageRef.Document.Data, pageRef.Document.Password, new PageDimensions(width / pageWidth)))
            using (IPageReader reader = scaled.GetPageReader(pageRef.Index))
            {
                image = reader.GetImage(annotations ? RenderFlags.RenderAnnotations : default(RenderFlags));
                imageWidth = reader.GetPageWidth();
                imageHeight = reader.GetPageHeight();
            }
        }
        int pixelSize = stride >= clipWidth * 4 ? 4 : 3;
        byte[] row = new byte[stride];
        for (int j = 0; j < clipHeight; j++)
        {
            int sourceY = y + j;
            for (int i = 0; i < clipWidth; i++)
            {
                int sourceX = x + i;
                byte b = 255, g = 255, r = 255;
                if (sourceX < imageWidth && sourceY < imageHeight)
                {
                    int s = (sourceY * imageWidth + sourceX) * 4;
                    int alpha = image[s + 3];
                    b = (byte)((image[s] * alpha + 255 * (255 - alpha)) / 255);
                    g = (byte)((image[s + 1] * alpha + 255 * (255 - alpha)) / 255);
                    r = (byte)((image[s + 2] * alpha + 255 * (255 - alpha)) / 255);
                }
                int t = i * pixelSize;
                row[t] = b;
                row[t + 1] = g;
                row[t + 2] = r;
                if (pixelSize == 4)
                    row[t + 3] = 255;
            }
            Marshal.Copy(row, 0, buffer + j * stride, Math.Min(stride, clipWidth * pixelSize));
        }
    }

    /// <summary>
    /// Recolours a rendered page for the reading theme: sepia tints it, night inverts it, dark
    /// inverts it and dims the light parts; normal leaves it.
    /// </summary>
    public void ApplyTheme(Bitmap bitmap, ReadingTheme theme)
    {
        if (theme == ReadingTheme.normal)
            return;
        Rectangle area = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
        BitmapData data = bitmap.LockBits(area, ImageLockMode.ReadWrite, bitmap.PixelFormat);
        try
        {
            int pixelSize = Image.GetPixelFormatSize(bitmap.PixelFormat) / 8;
            byte[] bytes = new byte[data.Stride * data.Height];
            Marshal.Copy(data.Scan0, bytes, 0, bytes.Length);
            for (int j = 0; j < data.Height; j++)
            {
                for (int i = 0; i < data.Width; i++)
                {
                    int p = j * data.Stride + i * pixelSize;
                    for (int c = 0; c < 3; c++)
                    {
                        int value = bytes[p + c];
                        if (theme == ReadingTheme.sepia)
                            value = value * (c == 0 ? 200 : c == 1 ? 235 : 250) / 255;
                        else if (theme == ReadingTheme.night)
                            value = 255 - value;
                        else
                            value = (255 - value) * 200 / 255;
                        bytes[p + c] = (byte)value;
                    }
                }
            }
            Marshal.Copy(bytes, 0, data.Scan0, bytes.Length);
        }
        finally
        {
            bitmap.UnlockBits(data);
        }
    }
}
