/*
 * Contract for the store of the user's books. It covers adding, updating and listing books, saving
 * reading places, page URLs, tables of contents, deletion and removal of downloaded copies.
 * Asynchronous operations report success or failure through FluentResults Result values.
 * HasBookChanges and HasSettingChanges are settable flags that callers can read to decide whether
 * a save is due.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FluentResults;
using valtara.Business.MyBook.Model;
using valtara.DataAccess.WebService.MyBookAPI.Response;

internal interface IBookStore
{
    VoidCallback Callback { get; set; }

    Task Add(int bookId);

    bool HasSettingChanges { get; set; }

    Task<Result> SaveItemReadingPlace(string first, string second, string third, string fourth);

    Book Add(int first, int second);

    Task<string> GetBookStructure(string value);

    bool Update(Book book);

    void Clear();

    Task<Result> Add(string first, string second, string third, int number);

    bool HasBookChanges { get; set; }

    List<Book> GetBooks();

    Book GetBook(string bookId);

    BookInfo GetBookInfo(string bookId, bool flag);

    Task<Result<bool>> RefreshAsync(bool force);

    Task<Result<bool>> LoadBookDetailsAsync();

    bool IsExpired(Book book);

    string GetBookKey(Book book);

    string GetKey(string bookId);

    Task<Result<PageUrlPair>> GetPageUrlsAsync(string bookId, bool flag);

    Task<Result<UserOpenBookResponse>> IsNeedSyncReadingPlace(string bookId);

    Task<string> GetAllTableOfContentsPedia(string bookId);

    Task<Result> DeleteBooks(List<string> bookIds);

    Task RemoveDownloadedBooks(List<string> bookIds);

    /// <summary>
    /// Returns an Action, so whatever it wraps runs only when the caller invokes it.
    /// </summary>
    Action BooksSaveToDb();
}
