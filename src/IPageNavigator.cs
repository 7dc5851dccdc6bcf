/*
 * Contract for tracking a book's current and total page, theme and read mode. Its Load overloads
 * take a path, a page, or a BookInfo with a progress view.
 */
using System.Threading.Tasks;
using App.Ui;
using valtara.Business.MyBook.Model;

internal interface IPageNavigator
{
    int CurrentPage { get; set; }

    int TotalPage { get; set; }

    void RefreshProgress();

    BookInfo Load(string path, bool flag);

    void SaveReadMode(int mode);

    void SaveTheme(string name);

    void SetTotalPages(int totalPages);

    ReadingTheme CurrentTheme { get; set; }

    Task<object> Load(bool flag);

    void Load(int page, bool flag);

    void Load(BookInfo info, IReadingProgressView view);

    void Reset();
}
