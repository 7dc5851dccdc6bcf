using System.IO;
using System.Text;

/// <summary>
/// Files the reader keeps beside a book: text files, and page packs stamped with the book's key.
/// </summary>
internal static class FileStamper
{
    /// <summary>
    /// The inverse of MemoryStreamStore.RewriteTrailer: the file's first four bytes move behind a
    /// newline at its end, and the first four bytes of the key take their place.
    /// </summary>
    public static void Stamp(string path, string key)
    {
        byte[] head = new byte[4];
        byte[] stamp = Encoding.ASCII.GetBytes(key);
        using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.ReadWrite))
        {
            stream.ReadExactly(head, 0, 4);
            stream.Seek(0, SeekOrigin.Begin);
            stream.Write(stamp, 0, 4);
            stream.Seek(0, SeekOrigin.End);
            stream.WriteByte(10);
            stream.Write(head, 0, 4);
        }
    }

    /// <summary>
    /// Null when the file is missing.
    /// </summary>
    public static string ReadText(string path)
    {
        return File.Exists(path) ? File.ReadAllText(path) : null;
    }

    public static void WriteText(string text, string path)
    {
        File.WriteAllText(path, text);
    }
}
