using System.Threading.Tasks;
using App.Ui;
using FluentResults;

internal interface IUserProfileService
{
    Task Load(int id);

    Task Delete(int id);

    Task Save(int id);

    Task Remove(int id);

    Task Update(int id);

    Task Save(string key);

    Task Copy(int id);

    Task Move(int id);

    Task Register(bool value);

    Task Register(FitMode mode);

    Task Rename(int id);

    Task Remove(string key);

    Task Update(string key);

    Task Check(int id);

    Task Copy(string key);

    Task Move(string key);

    Task Open(int id);

    Task Close(int id);

    Task Rename(string key);

    Task<Result> Register(string first, string second, string third, string fourth);

    Task<Result> Register(string first, string second);

    Task<Result> Load(string first, string second);

    Task<Result> Register(string token, string email, string firstName, string lastName, int gender, string birthday, string password, string displayName, int isHashPassword, string facebookToken, string lineAccessToken, string idToken, string code, string phone, int anonymousReview);

    Task<Result> Register(string first, string second, string third, string fourth, int number);

    Task<Result> Delete(string first, string second);

    Task<Result> Register(string value1, string value2, string value3, string value4, string value5, int number1, string value6, string value7, int number2, string value8, string value9, int number3, string value10, string value11, int number4);

    Task<Result> Register(string value1, string value2, string value3, string value4, string value5, string value6, string value7, string value8, string value9, bool flag);

    Task Load(bool value);

    Task Register(bool first, bool second, bool third);

    Task Check(string key);
}
