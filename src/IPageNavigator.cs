using System.Threading.Tasks;
using App.Ui;
using valtara.Business.MyBook.Model;

internal interface IPageNavigator
{
    int CurrentPage { get; set; }

    int TotalPage { get; set; }

    void Load(BookInfo info);

    void Load(Book book);

    void Unload(Book book);

    void Unload();

    string Load(int page);

    BookInfo Load(string path, bool flag);

    void MoveTo(int page);

    void Unload(string path);

    void SetTotalPages(int totalPages);

    ReadingTheme CurrentTheme { get; set; }

    Task<object> Load(bool flag);

    void Load(int page, bool flag);

    void Load(BookInfo info, IReadingProgressView view);

    void Reset();
}
