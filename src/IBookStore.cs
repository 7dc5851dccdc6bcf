using System.Threading.Tasks;
using FluentResults;
using valtara.Business.MyBook.Model;

internal interface IBookStore
{
    void Add(VoidCallback callback);

    Task Add(int bookId);

    void Update(bool value);

    Task<Result> Add(string first, string second, string third, string fourth);

    Book Add(int first, int second);

    Task<string> Update(string value);

    bool Update(Book book);

    void Clear();

    Task<Result> Add(string first, string second, string third, int number);
}
