using System.Collections.Generic;
using valtara.Business.MyBook.Model;

internal interface IBookListView : IMessageView
{
    void Display();

    void Display(double first, double second);

    void Display(int index);

    void Clear();

    void ResetSelection();

    void Display(Book book);

    void Display(List<string> items);

    void Display(int index, bool flag);

    void Clear(List<string> items);

    void Display(string first, string second);

    void Display(string first, string second, bool flag);

    void Display(List<BookmarkMenuItem> bookmarks);
}
