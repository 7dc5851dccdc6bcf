/*
 * Contract for the signed-in user's session and stored settings. It covers initialization,
 * password or remote login, loading a user from a token, refreshing and saving tokens, and signing
 * out. It also handles profile, picture and password changes, plus setters for reading and display
 * preferences. Result-returning methods report failure through FluentResults values.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using App.Ui;
using FluentResults;
using valtara.Business.User.Model;

/// <summary>
/// The signed-in user and the settings kept in that user's row.
/// </summary>
internal interface IUserProfileService
{
    Task InitializeAsync();

    UserModel GetCurrentUser();

    string GetAccessToken();

    string GetLanguageResource();

    List<string> GetDownloadedBooks();

    Task<Result> LoginAsync(string username, string password);

    Task<Result> RemoteLoginAsync(string username, string password);

    Task<Result> LoadUserAsync(string token);

    Task RefreshTokenAsync();

    Task SaveEncTokenAsync(string encToken);

    Task<string> GetWebTokenAsync();

    Task<Result> SignOutAsync(object sender);

    /// <summary>
    /// Takes the same fifteen values, in the same order, as the SetUserInfoAlriniaRequest
    /// constructor, ending with anonymousReview; most are strings, so swapped arguments still
    /// compile.
    /// </summary>
    Task<Result> UpdateProfileAsync(string token, string email, string firstName, string lastName, int gender, string birthday, string password, string displayName, int isHashPassword, string facebookToken, string lineAccessToken, string idToken, string code, string phone, int anonymousReview);

    Task<Result> UploadProfilePictureAsync(string token, string imageData);

    Task<Result> ChangePasswordAsync(string oldPassword, string newPassword);

    Task<Result> RequestNewPasswordAsync(string email);

    Task CopyBookAsync(int timeStampDiff);

    void SetLanguageMode(int mode);

    void SaveLanguageMode(int mode);

    void SetDataSource(string sortSeriesBy);

    void SaveSortBookBy(string sortBookBy);

    void SaveSortMyCloud(string sortMyCloud);

    void SaveShelfMode(string shelfMode);

    void SetSystemTheme(string theme);

    void SetPreferredReadingFormat(int format);

    void SetDoublePageMode(bool value);

    void SetFitMode(FitMode mode);

    void SetFullScreenMode(int value);

    void SetColorMode(string colorMode);

    void SetScrollMode(int mode);

    void SetMigrateFlags(bool optkey, bool newOptkey, bool deviceId);

    Task SetCollectionVersion(int version);
}
