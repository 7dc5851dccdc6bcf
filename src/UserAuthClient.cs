using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using App.Ui;
using FluentResults;
using Newtonsoft.Json;
using valtara.Business;
using valtara.Business.User.Model;
using valtara.DataAccess.Database.UserDB;
using valtara.DataAccess.WebService;
using valtara.DataAccess.WebService.UserAPI.Request;

/// <summary>
/// The account service: the signed-in user is the stored row that holds a token
/// (UserDBRepository), the web calls go through the account wrappers and UserApiClient, and every
/// setting is written back to that row.
/// </summary>
internal sealed class UserAuthClient : IUserProfileService
{
    private readonly IUserApiClient userApi = ServiceLocator.GetUserService();
    private readonly UserDBRepository repository = new UserDBRepository();
    private UserModel currentUser;

    public Task InitializeAsync()
    {
        currentUser = LoadStoredUser();
        return Task.CompletedTask;
    }

    /// <summary>
    /// The stored signed-in user, or an empty model (not stored) while nobody is signed in.
    /// </summary>
    public UserModel GetCurrentUser()
    {
        if (currentUser == null)
        {
            currentUser = LoadStoredUser();
        }
        return currentUser;
    }

    private UserModel LoadStoredUser()
    {
        UserDBTable row = repository.GetCurrentLoggedInUser();
        return row == null ? new UserModel() : new UserModel(row);
    }

    public string GetAccessToken()
    {
        return GetCurrentUser().EncToken;
    }

    /// <summary>
    /// The culture LanguageManager.Reset picks for the user's language mode.
    /// </summary>
    public string GetLanguageResource()
    {
        return GetCurrentUser().LanguageMode == 0 ? StringTable.bti(-2033469034) : StringTable.bti(-2033469025);
    }

    /// <summary>
    /// The folders under the data folder that hold downloaded books: one per stored user.
    /// </summary>
    public List<string> GetDownloadedBooks()
    {
        return (repository.GetAllUser() ?? new List<UserDBTable>()).Select(user => user.user_name).ToList();
    }

    public async Task<Result> LoginAsync(string username, string password)
    {
        ServiceLink link = await ServiceLink.CreateLinkAsync();
        if (link == null)
        {
            return Result.Fail(new Failure(Failure.ErrorCodes.CodeMinus101, string.Empty));
        }
        var request = new UserLoginStartAlriniaAndDALTERENRequest(await DeviceIdentifier.GetCachedIdAsync(), AppHelpers.GetMachineName(), username, password);
        return await SignInAsync(await new UserLoginService().LoginAsync(request, link));
    }

    public async Task<Result> RemoteLoginAsync(string username, string password)
    {
        ServiceLink link = await ServiceLink.CreateLinkAsync();
        if (link == null)
        {
            return Result.Fail(new Failure(Failure.ErrorCodes.CodeMinus101, string.Empty));
        }
        var request = new UserRemoteLoginStartRequest(await DeviceIdentifier.GetCachedIdAsync(), AppHelpers.GetMachineName(), username, password);
        return await SignInAsync(await new LoginService().LoginAsync(request, link));
    }

    /// <summary>
    /// Keeps the server's clock offset and signs in with the token the login returned.
    /// </summary>
    private async Task<Result> SignInAsync(Result<UserLoginModel> login)
    {
        if (login.IsFailed)
        {
            return login.ToResult();
        }
        int timeStampDiff = 0;
        if (int.TryParse(login.Value.ServerTimeStamp, out int serverTime))
        {
            timeStampDiff = serverTime - int.Parse(DateHelper.GetUnixTimestampString());
        }
        Result signedIn = await LoadUserAsync(login.Value.Token, timeStampDiff);
        if (signedIn.IsFailed)
        {
            // The login pages read every failure but -101 as carrying the login reply.
            Failure failure = (Failure)signedIn.Errors[0];
            return Result.Fail(new FailureWithValue<UserLoginModel>(failure.Code, failure.Message, login.Value));
        }
        return signedIn;
    }

    /// <summary>
    /// Signs in with a token: the server's profile of its user is merged into that user's stored
    /// row (local settings kept), which becomes the one holding the token.
    /// </summary>
    public Task<Result> LoadUserAsync(string token)
    {
        return LoadUserAsync(token, null);
    }

    private async Task<Result> LoadUserAsync(string token, int? timeStampDiff)
    {
        try
        {
            ServerResponse<UserModel> response = await userApi.Send(new GetUserInfoRequest(token));
            if (!response.Status.success)
            {
                return Result.Fail(new Failure(response.Status.code, response.Status.message));
            }
            UserDBTable row = repository.GetUser(response.Data.UserName);
            UserModel user = row == null ? response.Data : new UserModel(row);
            user.UpdateFromUserInfo(response.Data);
            user.EncToken = token;
            user.TimeStampDiff = timeStampDiff ?? user.TimeStampDiff;
            repository.ClearCurrentLoggedInUser();
            repository.SaveUser(new UserDBTable(user));
            currentUser = user;
            return Result.Ok();
        }
        catch (JsonException)
        {
            return Result.Fail(new JsonParseFailure(GetType().Name));
        }
    }

    /// <summary>
    /// Asks for a fresh token for the signed-in user and keeps it; a token the server refuses is
    /// cleared, so the user has to sign in again.
    /// </summary>
    public async Task RefreshTokenAsync()
    {
        if (string.IsNullOrEmpty(GetAccessToken()))
        {
            return;
        }
        Result<string> token = await new UserTokenService().RequestTokenAsync(new UserGetTokenWebRequest(GetAccessToken()));
        if (token.IsSuccess)
        {
            await SaveEncTokenAsync(token.Value);
        }
        else if (!(token.Errors[0] is JsonParseFailure))
        {
            await SaveEncTokenAsync(null);
        }
    }

    public Task SaveEncTokenAsync(string encToken)
    {
        GetCurrentUser().EncToken = encToken;
        Save();
        return Task.CompletedTask;
    }

    /// <summary>
    /// A token for the service's web pages; empty when the server gives none.
    /// </summary>
    public async Task<string> GetWebTokenAsync()
    {
        Result<string> token = await new UserTokenService().RequestTokenAsync(new UserGetTokenWebRequest(GetAccessToken()));
        return token.IsSuccess ? token.Value : string.Empty;
    }

    /// <summary>
    /// Ends the session on the server, then clears the stored token; the user's row and settings
    /// stay.
    /// </summary>
    public async Task<Result> SignOutAsync(object sender)
    {
        Result<object> result = Unwrap(await userApi.Send(new UserLogoutRequest(GetAccessToken())));
        if (result.IsSuccess)
        {
            repository.ClearCurrentLoggedInUser();
            currentUser = new UserModel();
        }
        return result.ToResult();
    }

    public async Task<Result> UpdateProfileAsync(string token, string email, string firstName, string lastName, int gender, string birthday, string password, string displayName, int isHashPassword, string facebookToken, string lineAccessToken, string idToken, string code, string phone, int anonymousReview)
    {
        var request = new SetUserInfoAlriniaRequest(token, email, firstName, lastName, gender, birthday, password, displayName, isHashPassword, facebookToken, lineAccessToken, idToken, code, phone, anonymousReview);
        Result<object> result = await new UserInfoUpdater().SetUserInfoAsync(request);
        if (result.IsFailed)
        {
            return result.ToResult();
        }
        return await LoadUserAsync(token);
    }

    public async Task<Result> UploadProfilePictureAsync(string token, string imageData)
    {
        return Unwrap(await userApi.Send(new UserEditProfilePictureRequest(token, imageData))).ToResult();
    }

    public async Task<Result> ChangePasswordAsync(string oldPassword, string newPassword)
    {
        return Unwrap(await userApi.Send(new ChangePasswordRequest(GetAccessToken(), oldPassword, newPassword))).ToResult();
    }

    public async Task<Result> RequestNewPasswordAsync(string email)
    {
        return (await new PasswordResetService().RequestPasswordResetAsync(new RequestNewPasswordRequest(email))).ToResult();
    }

    /// <summary>
    /// Keeps the server's clock offset (server time less local time) as the signed-in user's, so
    /// that DateHelper.GetAdjustedTimestamp stamps the next calls with the server's time.
    /// </summary>
    public Task CopyBookAsync(int timeStampDiff)
    {
        GetCurrentUser().TimeStampDiff = timeStampDiff;
        Save();
        return Task.CompletedTask;
    }

    /// <summary>
    /// A service reply as a result, the way the account wrappers turn it.
    /// </summary>
    private Result<object> Unwrap(ServerResponse<object> response)
    {
        if (response.Status.success)
        {
            return Result.Ok(response.Data);
        }
        return Result.Fail(new Failure(response.Status.code, response.Status.message));
    }

    /// <summary>
    /// Takes the language mode and has the language manager load its texts.
    /// </summary>
    public void SetLanguageMode(int mode)
    {
        GetCurrentUser().LanguageMode = mode;
        ServiceLocator2.GetLanguageManager().Reset();
    }

    /// <summary>
    /// Stores the language mode; LanguageManager saves through here before its own Reset.
    /// </summary>
    public void SaveLanguageMode(int mode)
    {
        GetCurrentUser().LanguageMode = mode;
        Save();
    }

    /// <summary>
    /// The profile page's choice here is one of the series sort keys ShelfViewModel reads.
    /// </summary>
    public void SetDataSource(string sortSeriesBy)
    {
        GetCurrentUser().SortSeriesBy = sortSeriesBy;
        Save();
    }

    public void SaveSortBookBy(string sortBookBy)
    {
        GetCurrentUser().SortBookBy = sortBookBy;
        Save();
    }

    public void SaveSortMyCloud(string sortMyCloud)
    {
        GetCurrentUser().SortMyCloud = sortMyCloud;
        Save();
    }

    public void SaveShelfMode(string shelfMode)
    {
        GetCurrentUser().ShelfMode = shelfMode;
        Save();
    }

    public void SetSystemTheme(string theme)
    {
        GetCurrentUser().SystemTheme = theme;
        Save();
    }

    public void SetPreferredReadingFormat(int format)
    {
        GetCurrentUser().PreferredReadingFormat = format;
        Save();
    }

    public void SetDoublePageMode(bool value)
    {
        GetCurrentUser().DoublePageMode = value ? 1 : 0;
        Save();
    }

    public void SetFitMode(FitMode mode)
    {
        GetCurrentUser().IsPdfFitWidthMode = (int)mode;
        Save();
    }

    public void SetFullScreenMode(int value)
    {
        GetCurrentUser().isFullScreenMode = value;
        Save();
    }

    public void SetColorMode(string colorMode)
    {
        GetCurrentUser().ColorMode = colorMode;
        Save();
    }

    public void SetScrollMode(int mode)
    {
        GetCurrentUser().IsVerticalScroll = mode;
        Save();
    }

    public void SetMigrateFlags(bool optkey, bool newOptkey, bool deviceId)
    {
        UserModel user = GetCurrentUser();
        user.migrateOptkey = optkey;
        user.migrateNewOptkey = newOptkey;
        user.migrateDeviceId = deviceId;
        Save();
    }

    public Task SetCollectionVersion(int version)
    {
        GetCurrentUser().MyCollectionVersion = version;
        Save();
        return Task.CompletedTask;
    }

    /// <summary>
    /// Writes the current user's row; a user not yet signed in has none and stays in memory.
    /// </summary>
    private void Save()
    {
        if (!string.IsNullOrEmpty(currentUser.UserName))
        {
            repository.SaveUser(new UserDBTable(currentUser));
        }
    }
}
