using System.Threading.Tasks;
using FluentResults;
using valtara.Business.MyBook.Model;

/// <summary>
/// Keeps opened books ready in memory and lets them go again.
/// </summary>
internal interface BookCacheService
{
    void Cache(Book book);

    Task<Result<string>> CacheBookAsync(Book book);

    bool IsBookCached(Book book);

    void ReleaseBook(Book book);
}
