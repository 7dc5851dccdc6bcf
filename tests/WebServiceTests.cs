using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using valtara.Business.Bundle.Model;
using valtara.Business.Consent.Model;
using valtara.Business.MyBook.Model;
using valtara.Business.MyCollection.Model;
using valtara.DataAccess.WebService.CollectionAPI.Request;
using valtara.DataAccess.WebService.CommentAPI.Request;
using valtara.DataAccess.WebService.ConsentAPI.Request;
using valtara.DataAccess.WebService.MyBookAPI.Request;
using valtara.DataAccess.WebService.StoreAPI.Request;
using valtara.DataAccess.WebService.UserAPI.Request;
using Xunit;

/// <summary>
/// Starts the stand-in web service once for the test run and points the program at it through
/// ALVATIX_SERVER, before AppPaths reads it.
/// </summary>
static class LocalService
{
    internal static readonly WebServiceStub Stub = WebServiceStub.StartAsync(new StubData { LinkKey = "link-key" }).GetAwaiter().GetResult();

    [ModuleInitializer]
    internal static void PointTheProgramAtTheStub() => Environment.SetEnvironmentVariable("ALVATIX_SERVER", Stub.Url);
}

/// <summary>
/// Each client is the one ServiceLocator hands out.
/// </summary>
[Collection("LocalDatabase")]
public class WebServiceTests
{
    private static StubData Data => LocalService.Stub.Data;
    private static readonly UserApiClient Users = (UserApiClient)ServiceLocator.GetUserService();
    private static readonly MyBookServiceClient Library = (MyBookServiceClient)ServiceLocator.GetLibraryService();

    private static string NewUser(string password = "secret")
    {
        string name = "u" + Guid.NewGuid().ToString("N").Substring(0, 8);
        Data.Users.Add(new JObject { ["username"] = name, ["email"] = name + "@mail.test", ["password"] = password, ["user_id"] = name });
        return name;
    }

    private static async Task<string> SignInAsync(string name, string password = "secret")
    {
        var reply = await Users.Send(new UserLoginStartWithHashPasswordRequest("device", "pc", name, password), null);
        Assert.True(reply.Status.success, reply.Status.message);
        return reply.Data.Token;
    }

    private static string LastMailTo(string name) => Data.Outbox.Last(m => m[0] == name + "@mail.test")[1];

    [Fact]
    public async Task AccountIsCreatedVerifiedAndSignedInWithTheHashedPassword()
    {
        Assert.Equal(LocalService.Stub.Url, AppPaths.ActiveServerName);
        string name = "n" + Guid.NewGuid().ToString("N").Substring(0, 8);
        var created = await Users.SendVerify(new CreateUserWithVerifyRequest(name, name + "@mail.test", "pw1"));
        Assert.True(created.Status.success);
        Assert.False((await Users.SendVerify(new CreateUserWithVerifyRequest(name, "other@mail.test", "x"))).Status.success);

        string[] words = LastMailTo(name).Split(' ');
        string code = words[^2], guid = words[^1].Trim('(', ')');
        Assert.False((await Users.Send("000", name + "@mail.test", guid)).Status.success);
        Assert.True((await Users.Send(code, name + "@mail.test", guid)).Status.success);

        var wrong = await Users.Send(new UserLoginStartWithHashPasswordRequest("device", "pc", name, "pw2"), null);
        Assert.False(wrong.Status.success);
        Assert.Equal(6, wrong.Status.code);
        Assert.NotSame(wrong, UserSession.Current);

        var login = await Users.Send(new UserLoginStartWithHashPasswordRequest("device", "pc", name, "pw1"), null);
        Assert.True(login.Status.success);
        Assert.Same(login, UserSession.Current);
        Assert.Equal(name, Data.Tokens[login.Data.Token]);
    }

    [Fact]
    public async Task SignedInUserGetsInfoAndAWebTokenThenSignsOut()
    {
        string name = NewUser("plain");
        var login = await Users.Send(new UserRemoteLoginStartRequest("device", "pc", name, "plain"), null);
        Assert.True(login.Status.success);
        string token = login.Data.Token;

        var info = await Users.Send(new GetUserInfoRequest(token));
        Assert.Equal(name, info.Data.UserName);
        Assert.Equal(name + "@mail.test", info.Data.Email);

        var web = await Users.Send(new UserGetTokenWebRequest(token));
        Assert.Equal(name, Data.Tokens[web.Data.Token]);

        Assert.True((await Users.Send(name + "@mail.test")).Status.success);
        var after = await Users.Send(new GetUserInfoRequest(token));
        Assert.False(after.Status.success);
        Assert.Equal(401, after.Status.code);
    }

    [Fact]
    public async Task PasswordIsChangedAndResetAndTheUsernameIsMailed()
    {
        string name = NewUser();
        string token = await SignInAsync(name);
        Assert.False((await Users.Send(new ChangePasswordRequest(token, "wrong", "next"))).Status.success);
        Assert.True((await Users.Send(new ChangePasswordRequest(token, "secret", "next"))).Status.success);
        await SignInAsync(name, "next");

        Assert.True((await Users.Send(new RequestNewPasswordRequest(name + "@mail.test"))).Status.success);
        await SignInAsync(name, LastMailTo(name).Split(' ').Last());

        Assert.True((await Users.Send(new AskUsernameRequest(name + "@mail.test"))).Status.success);
        Assert.EndsWith(name, LastMailTo(name));
        Assert.False((await Users.Send(new AskUsernameRequest("nobody@mail.test"))).Status.success);
    }

    [Fact]
    public async Task BooksAreListedOpenedAtTheKeptPlaceAndStartDownloading()
    {
        string name = NewUser();
        Data.Books[name] = new List<JObject> { new JObject { ["BookID"] = "b1", ["BookName"] = "First", ["toc"] = "[1] Start" } };
        string token = await SignInAsync(name);

        var list = await Library.SearchMyCloud(new UserSearchMyCloudRequest(token));
        Assert.Equal(1, list.Data.TotalBookCount);
        Assert.Equal("First", list.Data.TitleList[0].BookList[0].BookName);

        Assert.Null((await Library.OpenBook(new UserOpenBookRequest(token, "b1"))).Data.CurrentPagePDF);
        Assert.True((await Library.SetReadingPage(new UserSetCurrentReadingPageRequest(token, "b1", 12))).Status.success);
        var opened = await Library.OpenBook(new UserOpenBookRequest(token, "b1"));
        Assert.Equal(12, opened.Data.CurrentPagePDF);
        Assert.NotNull(opened.Data.ReadingPDFDate);
        Assert.Equal(404, (await Library.OpenBook(new UserOpenBookRequest(token, "b2"))).Status.code);

        Assert.Equal("[1] Start", (await Library.GetBookToc(new UserGetBookTocRequest(token, "b1"))).Data.Toc);

        var started = await Library.StartBookDownload(new BookDownloadStartRequest(token, "b1"), new ServiceLink("link-key", "1000"));
        Assert.True(started.status.success);
        Assert.Contains(Data.Downloads, d => (string)d["username"] == name);
        var forged = await Library.StartBookDownload(new BookDownloadStartRequest(token, "b1"), new ServiceLink("other-key", "1000"));
        Assert.Equal(403, forged.status.code);

        Assert.True((await Library.AddBookReview(new AddBookReviewRequest(token, "b1", "Good"))).Status.success);
        Assert.Contains(Data.Reviews, r => (string)r["username"] == name && (string)r["text"] == "Good");
    }

    [Fact]
    public async Task SyncBatchAnswersEachCallByItsName()
    {
        string name = NewUser();
        Data.Books[name] = new List<JObject> { new JObject { ["BookID"] = "b9", ["BookName"] = "Ninth" } };
        string token = await SignInAsync(name);

        var (status, books, bundle, collection) = await Library.FetchTuple<Book[], BundleInformationModel, MyCollectionDataModel>(token, 3, 4, new ServiceLink("link-key", "1000"));
        Assert.True(status.success);
        Assert.Equal("Ninth", books.Data.Single().BookName);
        Assert.False(string.IsNullOrEmpty(bundle.Data.ServerDateTime));
        Assert.Equal(0, collection.Data.CollectionId);
    }

    [Fact]
    public async Task CollectionsAreUpdatedAndSynced()
    {
        var client = ServiceLocator.GetReaderService();
        string token = await SignInAsync(NewUser());
        var updates = new UpdateCollectionsData
        {
            blocks = new[] { new IndexModel { CollectionId = 7 } },
            bookList = new[] { new BookNameModel { CollectionId = 7 } },
            collectionSequence = new[] { new CollectionSequenceModel { CollectionID = "7", SequenceNo = 1 } },
        };
        Assert.True((await client.Sync(new UpdateCollectionRequest(token, updates))).Status.success);
        updates.blocks = new[] { new IndexModel { CollectionId = 8 } };
        updates.collectionSequence = new[] { new CollectionSequenceModel { CollectionID = "7", SequenceNo = 2 } };
        var kept = (await client.Sync(new UpdateCollectionRequest(token, updates))).Data;

        Assert.Equal(new[] { 7, 8 }, kept.blocks.Select(b => b.CollectionId));
        Assert.Single(kept.bookList);
        Assert.Equal(2, kept.collectionSequence.Single().SequenceNo);
        Assert.Equal(8, (await client.Sync(new UserSyncMyCollectionRequest(token, "page1"))).Data.CollectionId);
    }

    [Fact]
    public async Task ConsentsAreReadAndSetAndAgreementsDescribed()
    {
        var client = ServiceLocator.GetStorageService();
        Data.Consents = new List<JObject> { new JObject { ["consent_id"] = 1, ["consent_name"] = "News", ["accept_status"] = 0 } };
        Data.Agreements = new List<JObject> { new JObject { ["agreement_id"] = 2, ["agreement_name"] = "Terms" } };
        string token = await SignInAsync(NewUser());

        Assert.Equal("Terms", (await client.GetRegisterAgreementDescription(new UserGetRegisterAgreementDescriptionRequest())).Data.AgreementList.Single().agreement_name);
        var consent = (await client.GetConsent(new UserGetConsentRequest(token))).Data;
        Assert.Equal(0, consent.ConsentList.Single().AcceptStatus);

        consent.ConsentList[0].AcceptStatus = 1;
        var statuses = consent.ConsentList.Select(c => new ConsentStatusModel(c)).ToList();
        Assert.True((await client.SetConsent(new UserSetConsentRequest(token, statuses))).Status.success);
        Assert.Equal(1, (await client.GetConsent(new UserGetConsentRequest(token))).Data.ConsentList.Single().AcceptStatus);
    }

    [Fact]
    public async Task AppVersionIsComparedWithTheRunningOne()
    {
        var client = ServiceLocator.GetNotificationService();
        Data.AppVersion = "999.0";
        Data.AppUrl = LocalService.Stub.Url + "AlvaTix.zip";
        var newer = (await client.GetLatestVersion(new GetLatestAutoUpdateAppVerRequest())).Data;
        Assert.True(newer.UWPNeedUpdateApp);
        Assert.Equal(Data.AppUrl, newer.UWPAutoUpdateAppUrl);

        Data.AppVersion = AppPaths.VersionString;
        Assert.False((await client.GetLatestVersion(new GetLatestAutoUpdateAppVerRequest())).Data.UWPNeedUpdateApp);
    }

    [Fact]
    public async Task UpdateIsDownloadedFromTheAddressTheServiceNames()
    {
        string files = Directory.CreateTempSubdirectory().FullName;
        File.WriteAllText(Path.Combine(files, "AlvaTix-2.0.zip"), "update");
        Data.Files = files;
        Data.AppVersion = "2.0";
        Data.AppUrl = LocalService.Stub.Url + "AlvaTix-2.0.zip";
        string target = AppPaths.GetBackupFolder() + "/backup/update/";
        Directory.CreateDirectory(target);

        Assert.True(await FileDownloader2.ProbeAsync());
        Assert.Equal("update", File.ReadAllText(target + "AlvaTix-2.0.zip"));
        File.Delete(target + "AlvaTix-2.0.zip");
    }

    [Fact]
    public async Task CommentIsKept()
    {
        string name = NewUser();
        Data.Books[name] = new List<JObject> { new JObject { ["BookID"] = "c1" } };
        var client = ServiceLocator.GetAccountService();
        var sent = await client.AddComment(new UserAddCommentRequest(await SignInAsync(name), "c1", "Nice"));
        Assert.True(sent.Status.success);
        Assert.Contains(Data.Comments, c => (string)c["username"] == name && (string)c["text"] == "Nice");
    }

    [Fact]
    public async Task NoReplyGivesCodeMinus99AndAFailedStatusPassesThrough()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        var deaf = new MyBookServiceClient($"http://127.0.0.1:{port}/");

        var open = await deaf.OpenBook(new UserOpenBookRequest("t", "b"));
        Assert.False(open.Status.success);
        Assert.Equal(-99, open.Status.code);
        Assert.Null(await deaf.StartBookDownload(new BookDownloadStartRequest("t", "b"), null));
        var (status, books, _, _) = await deaf.FetchTuple<Book[], object, object>("t", 1, 1, null);
        Assert.Equal(-99, status.code);
        Assert.Null(books);

        var refused = await Library.SearchMyCloud(new UserSearchMyCloudRequest("no-such-token"));
        Assert.False(refused.Status.success);
        Assert.Equal(401, refused.Status.code);
        Assert.Null(refused.Data);
    }
}
