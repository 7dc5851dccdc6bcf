using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using valtara.Business.MyBook.Model;

/// <summary>
/// Brings the books of a shelf into the book cache in the background, after the shelf has been
/// (re)loaded or its cache released.
/// </summary>
internal sealed class BookSyncWorker
{
    private readonly ShelfViewModel shelf;
    private readonly BookCacheService bookCache = ServiceLocator2.GetLocalStorage();

    public BookSyncWorker(ShelfViewModel shelf)
    {
        this.shelf = shelf;
    }

    /// <summary>
    /// Caches every book not cached yet, all at once; a failure is written out, not rethrown.
    /// </summary>
    public async void StartWorker()
    {
        List<Task> tasks = new List<Task>();
        foreach (Book book in shelf.BookList.ToList())
        {
            if (!bookCache.IsBookCached(book))
            {
                tasks.Add(bookCache.CacheBookAsync(book));
            }
        }
        try
        {
            await Task.WhenAll(tasks);
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.Message);
        }
    }
}
