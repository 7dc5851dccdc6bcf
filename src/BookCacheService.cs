using System.Threading.Tasks;
using FluentResults;
using valtara.Business.MyBook.Model;

/// <summary>
/// Keeps the books' cover images on disk for the shelf and the cloud list, and lets them go again.
/// </summary>
internal interface BookCacheService
{
    void Cache(Book book);

    Task<Result<string>> CacheBookAsync(Book book);

    bool IsBookCached(Book book);

    void ReleaseBook(Book book);
}
