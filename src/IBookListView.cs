/*
 * View contract that a book-list presenter drives. It inherits message display from IMessageView
 * and adds calls for content size, page position, chapter titles, bookmark lists, web content and
 * load errors.
 */
using System.Collections.Generic;
using valtara.Business.MyBook.Model;

internal interface IBookListView : IMessageView
{
    void ShowCaptureModeMessage();

    void SetContentSize(double width, double height);

    void JumpToPage(int index);

    void RefreshReadMode();

    void ResetSelection();

    void ShowLoadError(Book book);

    void SetChapterTitles(List<string> titles);

    void ScrollToPage(int page, bool scrollOnly);

    void SetChapterList(List<string> chapters);

    void ShowWebContent(string content, string statusText);

    void OpenWebWindow(string url, string title, bool useFirstWindow);

    void SetBookmarks(List<BookmarkMenuItem> bookmarks);
}
