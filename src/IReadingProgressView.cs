/*
 * Message view for reading progress. It binds and unbinds a book, strings or bookmark lists, and
 * reports progress and percent asynchronously.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using valtara.Business.MyBook.Model;

public interface IReadingProgressView : IMessageView
{
    void Bind(Book book);

    void Bind(string value);

    void Unbind(string value);

    Task<double> GetProgress();

    Task<double> GetPercent();

    void Bind(List<BookmarkMenuItem> bookmarks);

    void Unbind(List<BookmarkMenuItem> bookmarks);
}
