/*
 * Tests the account service from ServiceLocator2.GetLogger against the shared Data object,
 * checking both the service's own answers and what UserDBRepository and UserAuthClient read back
 * from the local database. Each test instance first adds a user through AddStubUser and then runs
 * InitializeAsync, so every test starts from an initialized service and its own user name. Sign-in
 * always goes through tokens that NewToken writes into Data.Tokens under that name. StubUser and
 * LastMail read the user record and the mail outbox back from the same Data, so tests can see what
 * the service changed on its side.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using valtara.Business;
using valtara.DataAccess.Database.UserDB;
using Xunit;
using static TestFixtures;

/// <summary>
/// The account service as ServiceLocator2 hands it out, against the stand-in service, with the
/// database in a temporary data folder.
/// </summary>
[Collection("LocalDatabase")]
public class AccountTests : TemporaryDataFolder
{
    /// <summary>
    /// Field initializers run before the constructor body, so the service is fetched before the
    /// user is added and before it is initialized.
    /// </summary>
    private readonly IUserProfileService account = ServiceLocator2.GetLogger();
    private readonly string name;

    public AccountTests()
    {
        name = AddStubUser("a");
        // Constructors cannot be async, so Wait blocks until initialization finishes; without it a
        // test body could call the service before InitializeAsync completes.
        account.InitializeAsync().Wait();
    }

    private string NewToken()
    {
        // Format "N" gives 32 hex digits with no hyphens, so each call yields a new token that
        // does not clash with earlier ones.
        string token = Guid.NewGuid().ToString("N");
        // The service also changes Data.Tokens, as the sign-out and refresh tests show, so the map
        // is written under the Data lock.
        lock (Data)
        {
            Data.Tokens[token] = name;
        }
        return token;
    }

    /// <summary>
    /// Picks the newest outbox entry sent to this user's address and returns its second element;
    /// Last throws if no mail went to that address.
    /// </summary>
    private string LastMail() => Data.Outbox.Last(mail => mail[0] == name + "@mail.test")[1];

    /// <summary>
    /// Single throws unless exactly one record in Data.Users has this username.
    /// </summary>
    private JObject StubUser() => Data.Users.Single(user => (string)user["username"] == name);

    [Fact]
    public async Task SignInWithATokenThenTheCurrentUserIsRead()
    {
        string token = NewToken();
        Assert.True((await account.LoadUserAsync(token)).IsSuccess);
        Assert.Equal(name, account.GetCurrentUser().UserName);
        Assert.Equal(name + "@mail.test", account.GetCurrentUser().Email);
        Assert.Equal(token, account.GetAccessToken());
        // The sign-in is also written to the local database, so a new repository finds this user
        // as the current logged-in one.
        Assert.Equal(name, new UserDBRepository().GetCurrentLoggedInUser().user_name);
    }

    [Fact]
    public async Task ServerClockOffsetOfAFailedLoginStampsTheRetryAndIsKept()
    {
        // The login page hands the server time of a login refused for its clock (code 111) on.
        int server = int.Parse(DateHelper.GetUnixTimestampString()) + 500;
        // Local time plus 500 seconds is sent as the server time; the adjusted timestamp must then
        // land within 2 seconds of it, which allows for the clock ticking during the call.
        await AppHelpers.DownloadPagesAsync(server.ToString());
        Assert.InRange(DateHelper.GetAdjustedTimestamp(), server - 2, server + 2);

        await account.LoadUserAsync(NewToken());
        await AppHelpers.DownloadPagesAsync(server.ToString());
        // After sign-in, a second page download stores the offset on the logged-in user's row; the
        // range 498 to 502 brackets the 500-second offset.
        Assert.InRange(new UserDBRepository().GetCurrentLoggedInUser().timestamp_diff, 498, 502);
    }

    [Fact]
    public async Task FailedSignInReportsTheServiceFailureAndKeepsTheSignedInUser()
    {
        string token = NewToken();
        await account.LoadUserAsync(token);

        // An unknown token fails with code 401, and neither the in-memory token nor the stored
        // enc_token from the earlier sign-in is replaced.
        var failed = await account.LoadUserAsync("unknown");
        Assert.Equal(401, ((Failure)failed.Errors.Single()).Code);
        Assert.Equal(token, account.GetAccessToken());
        Assert.Equal(token, new UserDBRepository().GetCurrentLoggedInUser().enc_token);
    }

    [Fact]
    public async Task SignOutEndsTheSessionAndClearsTheStoredUserButKeepsTheRow()
    {
        string token = NewToken();
        await account.LoadUserAsync(token);

        // Sign-out must clear the token on the service, the current-user row and both in-memory
        // views, yet keep the user row and the downloaded-book list.
        Assert.True((await account.SignOutAsync(null)).IsSuccess);
        Assert.False(Data.Tokens.ContainsKey(token));
        Assert.Null(new UserDBRepository().GetCurrentLoggedInUser());
        Assert.NotNull(new UserDBRepository().GetUser(name));
        Assert.Contains(name, account.GetDownloadedBooks());
        Assert.Null(account.GetAccessToken());
        Assert.Null(new UserAuthClient().GetCurrentUser().UserName);
    }

    [Fact]
    public async Task SettingsSurviveANewClientAndASecondSignIn()
    {
        await account.LoadUserAsync(NewToken());
        // No explicit save follows these setters: a new UserAuthClient must read each value
        // straight back.
        account.SaveSortBookBy(StringConstants.Setting3);
        account.SaveShelfMode("list");
        account.SetDataSource(Theme.Resource.SortByNewFirst);
        account.SaveLanguageMode(1);
        account.SetFitMode(App.Ui.FitMode.fit_height);

        var stored = new UserAuthClient().GetCurrentUser();
        Assert.Equal(StringConstants.Setting3, stored.SortBookBy);
        Assert.Equal("list", stored.ShelfMode);
        Assert.Equal(Theme.Resource.SortByNewFirst, stored.SortSeriesBy);
        Assert.Equal(1, stored.LanguageMode);
        // The fit mode is stored as its integer value in IsPdfFitWidthMode.
        Assert.Equal((int)App.Ui.FitMode.fit_height, stored.IsPdfFitWidthMode);

        // Signing out and in again with a new token must not reset the saved settings.
        await account.SignOutAsync(null);
        await account.LoadUserAsync(NewToken());
        Assert.Equal("list", account.GetCurrentUser().ShelfMode);
        Assert.Equal(1, new UserAuthClient().GetCurrentUser().LanguageMode);
    }

    [Fact]
    public async Task TokenIsRefreshedAndARefusedOneIsCleared()
    {
        string token = NewToken();
        await account.LoadUserAsync(token);

        // Refreshing issues a token the service maps to the same user, and the stored enc_token
        // follows it.
        await account.RefreshTokenAsync();
        string fresh = account.GetAccessToken();
        Assert.NotEqual(token, fresh);
        Assert.Equal(name, Data.Tokens[fresh]);
        Assert.Equal(fresh, new UserDBRepository().GetCurrentLoggedInUser().enc_token);

        // The saved token is unknown to the service, so the next refresh is refused, and that
        // refusal clears both the in-memory token and the current-user row.
        await account.SaveEncTokenAsync("refused");
        await account.RefreshTokenAsync();
        Assert.Null(account.GetAccessToken());
        Assert.Null(new UserDBRepository().GetCurrentLoggedInUser());
    }

    [Fact]
    public async Task PasswordIsChangedOnlyWithTheRightOldOne()
    {
        await account.LoadUserAsync(NewToken());

        // A wrong old password fails with code 6, and the record's password stays "pw".
        var wrong = await account.ChangePasswordAsync("nope", "next");
        Assert.Equal(6, ((Failure)wrong.Errors.Single()).Code);
        Assert.Equal("pw", (string)StubUser()["password"]);

        Assert.True((await account.ChangePasswordAsync("pw", "next")).IsSuccess);
        Assert.Equal("next", (string)StubUser()["password"]);
    }

    [Fact]
    public async Task ProfilePictureIsUploaded()
    {
        await account.LoadUserAsync(NewToken());

        // The data URL must be stored unchanged in user_logo_file_base64.
        Assert.True((await account.UploadProfilePictureAsync(account.GetAccessToken(), "data:image/png;base64,AA==")).IsSuccess);
        Assert.Equal("data:image/png;base64,AA==", (string)StubUser()["user_logo_file_base64"]);
    }

    [Fact]
    public async Task NewPasswordIsMailedToAKnownAddressOnly()
    {
        Assert.True((await account.RequestNewPasswordAsync(name + "@mail.test")).IsSuccess);
        // The mailed text must end with the password newly set on the record; an unknown address
        // then fails with 404.
        Assert.EndsWith((string)StubUser()["password"], LastMail());
        Assert.Equal(404, ((Failure)(await account.RequestNewPasswordAsync("nobody@mail.test")).Errors.Single()).Code);
    }

    [Fact]
    public async Task ProfileEditedOnTheProfilePageIsSentWithThePasswordAndReadBack()
    {
        await account.LoadUserAsync(NewToken());
        var edited = account.GetCurrentUser();
        (edited.FirstName, edited.LastName, edited.Gender, edited.DisplayName, edited.Phone, edited.AnonyMousReview) = ("Ann", "Lee", 2, "Edited", "0800", 1);

        Assert.Equal(6, ((Failure)(await new AccountService().Submit("nope")).Errors.Single()).Code);
        Assert.True((await new AccountService().Submit("pw")).IsSuccess);
        Assert.Equal("Edited", (string)StubUser()["display_name"]);
        var user = new UserAuthClient().GetCurrentUser();
        // Comparing boxed object arrays checks all six fields in one assertion, with the ints 2
        // and 1 compared by value.
        Assert.Equal(new object[] { "Ann", "Lee", 2, "Edited", "0800", 1 }, new object[] { user.FirstName, user.LastName, user.Gender, user.DisplayName, user.Phone, user.AnonyMousReview });
    }

    [Fact]
    public async Task DeviceIsRegisteredOnceAndItsIdHashIsKept()
    {
        await LoginState.GetInstance().addDefaultDeviceId(null);
        var device = DeviceIdentifier.GetInstance();
        // The instance and the static reader must yield the same hardware UUID.
        Assert.Equal(DeviceIdentifier.ReadHardwareUuid(), device.GetHardwareUuid());

        // The first registration succeeds and stores the MAC address as the id; a second one
        // returns false.
        Assert.True(await device.RegisterDeviceAsync());
        Assert.Equal(device.GetMacAddress(), device.GetStoredId());
        Assert.False(await device.RegisterDeviceAsync());

        string id = await DeviceIdentifier.GetCachedIdAsync();
        // The login state must keep the MD5 hex of the cached id as its device hash.
        Assert.Equal(CryptoHelper.ComputeMd5Hex(id), LoginState.GetInstance().GetDeviceHash());
        Assert.True(await AppHelpers.IsRemoteVersionMatchAsync());
    }
}
