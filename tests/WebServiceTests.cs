/*
 * Tests the web service clients that ServiceLocator hands out, against the local service started
 * in TestFixtures. Each test adds a user with a random name to the service data. Where a token is
 * needed, it signs in through UserApiClient. It then calls one client and checks both the reply
 * and what the service recorded in TestFixtures.Data. The last test points a client at a closed
 * port to show how calls that get no reply are reported.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using valtara.Business.Bundle.Model;
using valtara.Business.MyBook.Model;
using valtara.Business.MyCollection.Model;
using valtara.DataAccess.WebService.CommentAPI.Request;
using valtara.DataAccess.WebService.MyBookAPI.Request;
using valtara.DataAccess.WebService.UserAPI.Request;
using Xunit;
using static TestFixtures;

/// <summary>
/// Each client is the one ServiceLocator hands out.
/// </summary>
[Collection("LocalDatabase")]
public class WebServiceTests
{
    /// <summary>
    /// Static clients are shared by every test; the casts to the concrete types give access to
    /// Send, FetchTuple and the other calls used here.
    /// </summary>
    private static readonly UserApiClient Users = (UserApiClient)ServiceLocator.GetUserService();
    private static readonly MyBookServiceClient Library = (MyBookServiceClient)ServiceLocator.GetLibraryService();

    /// <summary>
    /// Signs in with the hashed-password request and the default password from AddStubUser. On
    /// refusal it fails the test with the service's message; otherwise it returns the session
    /// token.
    /// </summary>
    private static async Task<string> SignInAsync(string name)
    {
        var reply = await Users.Send(new UserLoginStartWithHashPasswordRequest("device", "pc", name, "pw"), null);
        Assert.True(reply.Status.success, reply.Status.message);
        return reply.Data.Token;
    }

    [Fact]
    public async Task AccountIsSignedInWithTheHashedPassword()
    {
        // The environment variable set at module start has reached AppPaths.
        Assert.Equal(LocalService.Stub.Url, AppPaths.ActiveServerName);
        string name = AddStubUser("n", "pw1");

        var wrong = await Users.Send(new UserLoginStartWithHashPasswordRequest("device", "pc", name, "pw2"), null);
        Assert.False(wrong.Status.success);
        // A wrong password returns code 6 and is not kept as the current session, while a correct
        // one is.
        Assert.Equal(6, wrong.Status.code);
        Assert.NotSame(wrong, UserSession.Current);

        var login = await Users.Send(new UserLoginStartWithHashPasswordRequest("device", "pc", name, "pw1"), null);
        Assert.True(login.Status.success);
        Assert.Same(login, UserSession.Current);
        // The token that was handed out maps back to this user on the service.
        Assert.Equal(name, Data.Tokens[login.Data.Token]);
    }

    [Fact]
    public async Task RemoteSignInWithThePlainPasswordGivesASession()
    {
        string name = AddStubUser("u", "plain");
        // The remote request sends the password as given, and the token it returns works for a
        // user-info call.
        var login = await Users.Send(new UserRemoteLoginStartRequest("device", "pc", name, "plain"), null);
        Assert.True(login.Status.success);
        Assert.True((await Users.Send(new GetUserInfoRequest(login.Data.Token))).Status.success);
    }

    [Fact]
    public async Task BooksAreOpenedAtTheKeptPlaceAndStartDownloading()
    {
        string name = AddStubUser("u");
        Data.Books[name] = new List<JObject> { new JObject { ["BookID"] = "b1", ["BookName"] = "First", ["toc"] = "[1] Start" } };
        string token = await SignInAsync(name);

        // No page is stored yet, so the first open has no current page.
        Assert.Null((await Library.OpenBook(new UserOpenBookRequest(token, "b1"))).Data.CurrentPagePDF);
        Assert.True((await Library.SetReadingPage(new UserSetCurrentReadingPageRequest(token, "b1", 12))).Status.success);
        var opened = await Library.OpenBook(new UserOpenBookRequest(token, "b1"));
        Assert.Equal(12, opened.Data.CurrentPagePDF);
        Assert.NotNull(opened.Data.ReadingPDFDate);
        // Opening a book the user does not own returns 404.
        Assert.Equal(404, (await Library.OpenBook(new UserOpenBookRequest(token, "b2"))).Status.code);

        Assert.Equal("[1] Start", (await Library.GetBookToc(new UserGetBookTocRequest(token, "b1"))).Data.Toc);

        // Starting a download needs a ServiceLink whose key matches the service's link key; any
        // other key gets 403.
        var started = await Library.StartBookDownload(new BookDownloadStartRequest(token, "b1"), new ServiceLink("link-key", "1000"));
        Assert.True(started.status.success);
        Assert.Contains(Data.Downloads, d => (string)d["username"] == name);
        var forged = await Library.StartBookDownload(new BookDownloadStartRequest(token, "b1"), new ServiceLink("other-key", "1000"));
        Assert.Equal(403, forged.status.code);
    }

    [Fact]
    public async Task SyncBatchAnswersEachCallByItsName()
    {
        string name = AddStubUser("u");
        Data.Books[name] = new List<JObject> { new JObject { ["BookID"] = "b9", ["BookName"] = "Ninth" } };
        string token = await SignInAsync(name);

        // One batched call returns the status and three typed results: books, bundle and
        // collection.
        var (status, books, bundle, collection) = await Library.FetchTuple<Book[], BundleInformationModel, MyCollectionDataModel>(token, 3, 4, new ServiceLink("link-key", "1000"));
        Assert.True(status.success);
        Assert.Equal("Ninth", books.Data.Single().BookName);
        Assert.False(string.IsNullOrEmpty(bundle.Data.ServerDateTime));
        // No collection is stored for this user, so the collection id is 0.
        Assert.Equal(0, collection.Data.CollectionId);
    }

    [Fact]
    public async Task UpdateIsDownloadedFromTheAddressTheServiceNames()
    {
        string files = Directory.CreateTempSubdirectory().FullName;
        // The service serves files from this folder, and its version reply names this file's
        // address.
        File.WriteAllText(Path.Combine(files, "AlvaTix-2.0.zip"), "update");
        Data.Files = files;
        Data.AppVersion = "2.0";
        Data.AppUrl = LocalService.Stub.Url + "AlvaTix-2.0.zip";
        // The download lands in the backup folder's backup/update subfolder, which is created here
        // first.
        string target = AppPaths.GetBackupFolder() + "/backup/update/";
        Directory.CreateDirectory(target);

        Assert.True(await FileDownloader2.ProbeAsync());
        Assert.Equal("update", File.ReadAllText(target + "AlvaTix-2.0.zip"));
        File.Delete(target + "AlvaTix-2.0.zip");
        // An address that is not served is no update downloaded.
        Data.AppUrl = LocalService.Stub.Url + "AlvaTix-2.1.zip";
        // An address that the service does not serve makes ProbeAsync return false.
        Assert.False(await FileDownloader2.ProbeAsync());
    }

    [Fact]
    public async Task CommentIsKept()
    {
        string name = AddStubUser("u");
        Data.Books[name] = new List<JObject> { new JObject { ["BookID"] = "c1" } };
        var client = ServiceLocator.GetAccountService();
        // AddComment goes through the account client, with a fresh token for a user who owns c1.
        var sent = await client.AddComment(new UserAddCommentRequest(await SignInAsync(name), "c1", "Nice"));
        Assert.True(sent.Status.success);
        Assert.Contains(Data.Comments, c => (string)c["username"] == name && (string)c["text"] == "Nice");
    }

    [Fact]
    public async Task NoReplyGivesCodeMinus99()
    {
        // Binding to port 0 gets a free port from the OS. Stopping the listener leaves nothing
        // answering on that port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        var deaf = new MyBookServiceClient($"http://127.0.0.1:{port}/");

        var open = await deaf.OpenBook(new UserOpenBookRequest("t", "b"));
        Assert.False(open.Status.success);
        // With no connection, OpenBook returns status code -99 rather than throwing.
        Assert.Equal(-99, open.Status.code);
        // StartBookDownload returns null, and FetchTuple returns code -99 with null results.
        Assert.Null(await deaf.StartBookDownload(new BookDownloadStartRequest("t", "b"), null));
        var (status, books, _, _) = await deaf.FetchTuple<Book[], object, object>("t", 1, 1, null);
        Assert.Equal(-99, status.code);
        Assert.Null(books);
    }
}
