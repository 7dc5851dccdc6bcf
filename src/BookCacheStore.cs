using System.Collections.Concurrent;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using FluentResults;
using valtara.Business.MyBook.Model;

/// <summary>
/// Keeps each book's cover image in the thumbnail folder, under the name the shelf items read it
/// from, and the books whose cover is kept.
/// </summary>
internal sealed class BookCacheStore : BookCacheService
{
    private static readonly HttpClient client = new HttpClient();

    private readonly ConcurrentDictionary<string, Book> books = new ConcurrentDictionary<string, Book>();

    /// <summary>
    /// The same path as ShelfItemViewModel's thumbnail paths.
    /// </summary>
    private static string CoverPath(Book book)
    {
        return Path.Combine(AppPaths.GetLogFolder(), string.Format(StringTable.bti(-2033475518), book.BookID, book.ThumbnailEdition));
    }

    /// <summary>
    /// Takes the book in and points its ThumbPath at the cover already on disk, if there is one.
    /// </summary>
    public void Cache(Book book)
    {
        books[book.BookID] = book;
        if (File.Exists(CoverPath(book)))
        {
            book.ThumbPath = CoverPath(book);
        }
    }

    /// <summary>
    /// Fetches the cover from BookThumbnailPath unless it is on disk; the value is the book's id.
    /// </summary>
    public async Task<Result<string>> CacheBookAsync(Book book)
    {
        string path = CoverPath(book);
        if (!File.Exists(path))
        {
            try
            {
                byte[] image = await client.GetByteArrayAsync(book.BookThumbnailPath);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                await File.WriteAllBytesAsync(path, image);
            }
            catch (HttpRequestException e)
            {
                return Result.Fail(e.Message);
            }
        }
        book.ThumbPath = path;
        books[book.BookID] = book;
        return Result.Ok(book.BookID);
    }

    public bool IsBookCached(Book book)
    {
        return books.ContainsKey(book.BookID) && File.Exists(CoverPath(book));
    }

    /// <summary>
    /// Forgets the book and deletes its cover, so the next caching fetches it again. A cover still
    /// held open is left in place.
    /// </summary>
    public void ReleaseBook(Book book)
    {
        books.TryRemove(book.BookID, out _);
        try
        {
            File.Delete(CoverPath(book));
        }
        catch (IOException)
        {
        }
    }
}
