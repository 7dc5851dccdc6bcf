// Stand-in for the book web service that the program's clients call; the real service can't be had
// here. A small ASP.NET Core server on 127.0.0.1 serving exactly those calls:
// - WebServiceClient's form posts "?a=ACTION&m=METHOD" (body action=&method=&data=JSON), with the
//   X-Signature/X-Timestamp/X-Nonce headers checked when sent, and its batch post (action x, method g);
// - UserApiClient's JSON posts to /Account (the request class named in X-Request: sign-in,
//   sign-out, profile and picture, passwords);
// - plain GET downloads of the files in the folder StubData.Files.
// It keeps what it is sent in memory (StubData) and answers from that and from the seed. Mail that
// the real service would send (new passwords) goes to the mail callback and to Outbox. Replies are
// ServerResponse JSON: {"Status":{success,message,code,description},"Data":...}.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// The seed (Users, Books, Consents, Agreements, app version, signing key, download folder) and
/// what the service is sent. A user is {username, email, password, user_id, ...}; a book is an
/// object in the program's Book shape, with BookID (and toc, struct, EncOptkey).
/// </summary>
public sealed class StubData
{
    public List<JObject> Users = new List<JObject>();
    public Dictionary<string, List<JObject>> Books = new Dictionary<string, List<JObject>>();
    public string ConsentDescription;
    public List<JObject> Consents = new List<JObject>();
    public List<JObject> Agreements = new List<JObject>();
    public string AppVersion;
    public string AppUrl;
    /// <summary>The key (ServiceLink.Url) that signed calls are checked with.</summary>
    public string LinkKey;
    public string Files;

    public Dictionary<string, string> Tokens = new Dictionary<string, string>();
    public Dictionary<string, JObject> Reading = new Dictionary<string, JObject>();
    public Dictionary<string, Dictionary<int, int>> ConsentStatus = new Dictionary<string, Dictionary<int, int>>();
    public Dictionary<string, JObject> Collections = new Dictionary<string, JObject>();
    public Dictionary<string, int> LastCollection = new Dictionary<string, int>();
    public List<JObject> Downloads = new List<JObject>();
    public List<JObject> Reviews = new List<JObject>();
    public List<JObject> Comments = new List<JObject>();
    /// <summary>Book ids each user moved from the cloud list to the archive.</summary>
    public Dictionary<string, List<string>> Archive = new Dictionary<string, List<string>>();
    public List<string[]> Outbox = new List<string[]>();
}

public sealed class WebServiceStub : IAsyncDisposable
{
    /// <summary>The profile fields SetUserInfoAlriniaRequest sends, and the user's keys they set.</summary>
    private static readonly Dictionary<string, string> ProfileFields = new Dictionary<string, string>
    {
        ["email"] = "email", ["firstname"] = "user_firstname", ["lastname"] = "user_lastname", ["gender"] = "user_gender",
        ["birthday"] = "user_birthday", ["display_name"] = "display_name", ["phone"] = "phone", ["anonymous_review"] = "anonymous_review",
    };
    private static readonly string[] CollectionParts = { "blocks", "bookList", "tagList", "tagged", "collectionSequence" };
    private const int CloudPageSize = 80;
    private readonly WebApplication app;
    private readonly Action<string> mail;
    private readonly Dictionary<string, Func<JObject, JObject>> calls;

    public StubData Data { get; }

    public string Url { get; private set; }

    private WebServiceStub(StubData data, WebApplication app, Action<string> mail)
    {
        Data = data;
        this.app = app;
        this.mail = mail ?? (_ => { });
        calls = new Dictionary<string, Func<JObject, JObject>>
        {
            ["/Logic/ UserSearchMyCloud"] = d => WithUser(d, u =>
            {
                // The cloud list is the user's books less the archived ones, matched on name,
                // author or publisher, in pages of CloudPageSize.
                string keyword = (string)d["keyword"] ?? "";
                var found = BooksOf(u).Where(b => !ArchiveOf(u).Contains((string)b["BookID"])
                    && new[] { "BookName", "BookAuthor", "PublisherName" }.Any(f => ((string)b[f] ?? "").Contains(keyword, StringComparison.OrdinalIgnoreCase))).ToList();
                if (found.Count == 0)
                    return Fail(404, "invalid access: data not found");
                int page = Math.Max((int?)d["page"] ?? 1, 1);
                return Ok(new JObject
                {
                    ["TotalBookCount"] = found.Count,
                    ["TitleList"] = new JArray(found.Skip((page - 1) * CloudPageSize).Take(CloudPageSize).Select(b => new JObject { ["BookList"] = new JArray(b) })),
                });
            }),
            ["/Logic/ UserMoveBookFromMyCloudToArchive"] = d => WithUser(d, u =>
            {
                // A book_id of -1 archives the whole list, else the books of book_ids.
                var ids = (string)d["book_id"] == "-1" ? BooksOf(u).Select(b => (string)b["BookID"]) : (d["book_ids"] ?? new JArray()).Select(id => (string)id);
                ArchiveOf(u).AddRange(ids.Where(id => !ArchiveOf(u).Contains(id)).ToList());
                return Ok(null);
            }),
            ["/Logic/ AddBrowsedFileToBookCloudLocation"] = d => WithUser(new JObject { ["token"] = d["bookKey"] }, u =>
            {
                var ids = d["browsedFiles"].Select(id => (string)id).ToList();
                BooksOf(u).RemoveAll(b => ids.Contains((string)b["BookID"]));
                return Ok(null);
            }),
            ["BookLogic SyncMyBooks"] = d => WithUser(d, u => Ok(new JArray(BooksOf(u)))),
            ["BundleLogic UserGetBundleInformation"] = d => WithUser(d, u => Ok(new JObject { ["server_datetime"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") })),
            ["/Logic/ UserOpenBook"] = d => WithBook(d, (u, b) =>
            {
                Data.Reading.TryGetValue(u + "|" + b, out var place);
                return Ok(new JObject { ["CurrentPagePDF"] = place?["page"], ["ReadingPDFDate"] = place?["date"] });
            }),
            ["/Logic/ UserSetCurrentReadingPage"] = d => WithBook(d, (u, b) =>
            {
                Data.Reading[u + "|" + b] = new JObject { ["page"] = d["page"], ["date"] = DateTime.Now };
                return Ok(null);
            }),
            ["/Logic/ UserGetBookToc"] = d => WithBook(d, (u, b) => Ok(new JObject { ["toc"] = BooksOf(u).First(x => (string)x["BookID"] == b)["toc"] })),
            ["/Logic/ BookDownloadStart"] = d => WithBook(d, (u, b) => Keep(Data.Downloads, u, b, null)),
            ["BookLogic BookStructDownloadAlrinia"] = d => WithUser(d, u =>
                BooksOf(u).FirstOrDefault(b => (string)b["BookID"] == (string)d["book_code"]) is JObject book ? Ok(book["struct"]) : Fail(404, "no such book")),
            ["/Logic/ UserGetMultipleOptkey"] = d => WithUser(d, u => Ok(new JObject(BooksOf(u).Select(b => new JProperty((string)b["BookID"], b["EncOptkey"]))))),
            ["/Logic/ AddBookReview"] = d => WithBook(d, (u, b) => Keep(Data.Reviews, u, b, d["review"], d["rating"])),
            ["CommentLogic UserAddComment"] = d => WithBook(d, (u, b) => Keep(Data.Comments, u, b, d["comment"])),
            ["CollectionLogic UpdateCollection"] = d => WithUser(d, u => Ok(UpdateCollections(u, (JObject)d["updates"]))),
            ["CollectionLogic UserSyncMyCollection"] = d => WithUser(d, u =>
                Ok(new JObject { ["CollectionId"] = Data.LastCollection.TryGetValue(u, out var id) ? id : 0 })),
            ["ConsentLogic UserGetConsent"] = d => WithUser(d, u => Ok(new JObject
            {
                ["consent_description"] = Data.ConsentDescription,
                ["consent_list"] = new JArray(Data.Consents.Select(c => ConsentOf(u, c))),
                ["agreement_list"] = new JArray(Data.Agreements),
            })),
            ["ConsentLogic UserSetConsent"] = d => WithUser(d, u =>
            {
                if (!Data.ConsentStatus.TryGetValue(u, out var status))
                    Data.ConsentStatus[u] = status = new Dictionary<int, int>();
                foreach (var c in d["consent_list"])
                    status[(int)c["consent_id"]] = (int)c["accept_status"];
                return Ok(null);
            }),
            ["ConsentLogic UserGetRegisterAgreementDescription"] = d => Ok(new JObject { ["agreement_list"] = new JArray(Data.Agreements) }),
            ["StoreLogic GetLatestAutoUpdateAppVer"] = d => Data.AppVersion == null ? Fail(404, "no app version") : Ok(new JObject
            {
                ["UWPAutoUpdateAppVer"] = Data.AppVersion,
                ["UWPNeedUpdateApp"] = Version.Parse(Data.AppVersion) > Version.Parse((string)d["app_ver"]),
                ["UWPAutoUpdateAppUrl"] = Data.AppUrl,
            }),
        };
    }

    /// <summary>Starts on 127.0.0.1 at the port given; port 0 takes a free one.</summary>
    public static async Task<WebServiceStub> StartAsync(StubData data, int port = 0, Action<string> mail = null)
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
        var app = builder.Build();
        var stub = new WebServiceStub(data, app, mail);
        app.Run(stub.HandleAsync);
        await app.StartAsync();
        stub.Url = app.Urls.First() + "/";
        return stub;
    }

    public Task WaitForShutdownAsync() => app.WaitForShutdownAsync();

    public async ValueTask DisposeAsync() => await app.DisposeAsync();

    private async Task HandleAsync(HttpContext context)
    {
        var request = context.Request;
        string body = await new StreamReader(request.Body, Encoding.UTF8).ReadToEndAsync();
        JToken reply;
        lock (Data)
        {
            if (request.Path == "/Account")
                reply = Account(request, body);
            else if (request.Path == "/" && request.Method == "POST")
                reply = FormPost(request, body);
            else
                reply = null;
        }
        if (reply != null)
        {
            context.Response.ContentType = "application/json";
            await context.Response.WriteAsync(reply.ToString(Formatting.None));
            return;
        }
        string file = Data.Files == null ? null : Path.Combine(Data.Files, request.Path.Value.TrimStart('/'));
        if (request.Method == "GET" && file != null && File.Exists(file))
            await context.Response.SendFileAsync(file);
        else
            context.Response.StatusCode = 404;
    }

    private JToken FormPost(HttpRequest request, string body)
    {
        var form = QueryHelpers.ParseQuery(body);
        if (request.Headers.ContainsKey("X-Signature") && !SignatureHolds(request, body))
            return Fail(403, "bad signature");
        if (!request.Query.ContainsKey("a") && form["action"] == "x" && form["method"] == "g")
        {
            var batch = JObject.Parse(form["data"]);
            var outputs = new JArray(batch["requests"].Select(r => new JObject
            {
                ["RequestName"] = r["method"],
                ["RequestOutputData"] = Call((string)r["action"], (string)r["method"], (JObject)r["data"]),
            }));
            return new JObject { ["Status"] = Status(true, 0, ""), ["Count"] = outputs.Count, ["RequestList"] = outputs };
        }
        return Call(request.Query["a"], request.Query["m"], JObject.Parse(form["data"]));
    }

    private JObject Call(string action, string method, JObject data) =>
        calls.TryGetValue(action + " " + method, out var call) ? call(data) : Fail(404, $"unknown call {action} {method}");

    /// <summary>The HMAC-SHA256 (keyed with LinkKey) of timestamp, nonce and the Base64 of the body.</summary>
    private bool SignatureHolds(HttpRequest request, string body)
    {
        if (Data.LinkKey == null)
            return false;
        string source = request.Headers["X-Timestamp"] + request.Headers["X-Nonce"] + Convert.ToBase64String(Encoding.UTF8.GetBytes(body));
        using var hmac = new HMACSHA256(Encoding.ASCII.GetBytes(Data.LinkKey));
        return Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(source))) == request.Headers["X-Signature"];
    }

    private JObject Account(HttpRequest request, string body)
    {
        var d = JObject.Parse(body);
        switch (request.Headers["X-Request"].ToString())
        {
            case "UserLoginStartWithHashPasswordRequest":
                return Login(d, true);
            case "UserRemoteLoginStartRequest":
            case "UserLoginStartAlriniaAndDALTERENRequest":
                return Login(d, false);
            case "GetUserInfoRequest":
                return WithUser(d, u =>
                {
                    var info = (JObject)FindUser(u).DeepClone();
                    info.Remove("password");
                    return Ok(info);
                });
            case "UserGetTokenWebRequest":
                return WithUser(d, u => Ok(new JObject { ["token"] = NewToken(u) }));
            case "ChangePasswordRequest":
                return WithUser(d, u =>
                {
                    var user = FindUser(u);
                    if ((string)user["password"] != (string)d["old_password"])
                        return Fail(6, "wrong password");
                    user["password"] = d["new_password"];
                    return Ok(null);
                });
            case "UserLogoutRequest":
                return WithUser(d, u =>
                {
                    Data.Tokens.Remove((string)d["token"]);
                    return Ok(null);
                });
            case "SetUserInfoAlriniaRequest":
                return WithUser(d, u =>
                {
                    var user = FindUser(u);
                    string password = (string)user["password"];
                    if ((string)d["password"] != ((int)d["is_hash_password"] == 1 ? Md5Hex(password) : password))
                        return Fail(6, "wrong password");
                    foreach (var field in ProfileFields)
                        user[field.Value] = d[field.Key];
                    return Ok(null);
                });
            case "UserEditProfilePictureRequest":
                return WithUser(d, u =>
                {
                    FindUser(u)["user_logo_file_base64"] = d["user_logo_file_base64"];
                    return Ok(null);
                });
            case "RequestNewPasswordRequest":
                return Mail(FindUser(d["email"]), u => "Your new password is " + (u["password"] = Guid.NewGuid().ToString("N").Substring(0, 10)));
            default:
                return Fail(404, "unknown request " + request.Headers["X-Request"]);
        }
    }

    private JObject Login(JObject d, bool hashed)
    {
        var user = FindUser(d["username"]);
        string stamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
        string given = (string)d[hashed ? "hash_password" : "password"];
        if (user == null || given != (hashed ? Md5Hex((string)user["password"]) : (string)user["password"]))
            return Reply(false, 6, "wrong username or password", new JObject { ["ServerTimeStamp"] = stamp });
        return Ok(new JObject { ["token"] = NewToken((string)user["username"]), ["TempToken"] = "", ["ServerTimeStamp"] = stamp });
    }

    private JObject Mail(JObject user, Func<JObject, string> text)
    {
        if (user == null)
            return Fail(404, "no such user");
        Data.Outbox.Add(new[] { (string)user["email"], text(user) });
        mail($"mail to {user["email"]}: {Data.Outbox.Last()[1]}");
        return Ok(new JObject());
    }

    private JObject UpdateCollections(string user, JObject updates)
    {
        if (!Data.Collections.TryGetValue(user, out var kept))
            Data.Collections[user] = kept = new JObject(CollectionParts.Select(p => new JProperty(p, new JArray())));
        foreach (var part in CollectionParts)
        {
            var sent = (updates?[part] as JArray) ?? new JArray();
            var ids = sent.Select(CollectionIdOf).ToList();
            var stay = ((JArray)kept[part]).Where(item => !ids.Contains(CollectionIdOf(item))).ToList();
            kept[part] = new JArray(stay.Concat(sent));
        }
        var first = (updates?["blocks"] as JArray)?.FirstOrDefault();
        if (first != null)
            Data.LastCollection[user] = int.Parse(CollectionIdOf(first));
        return kept;
    }

    private static string CollectionIdOf(JToken item) => (string)((JObject)item).GetValue("CollectionId", StringComparison.OrdinalIgnoreCase);

    private JObject ConsentOf(string user, JObject consent)
    {
        var copy = (JObject)consent.DeepClone();
        if (Data.ConsentStatus.TryGetValue(user, out var status) && status.TryGetValue((int)consent["consent_id"], out var accept))
            copy["accept_status"] = accept;
        return copy;
    }

    private JObject Keep(List<JObject> list, string user, string book, JToken text, JToken rating = null)
    {
        list.Add(new JObject { ["username"] = user, ["book_id"] = book, ["text"] = text, ["rating"] = rating });
        return Ok(null);
    }

    private JObject WithUser(JObject d, Func<string, JObject> call) =>
        Data.Tokens.TryGetValue((string)d["token"] ?? "", out var user) ? call(user) : Fail(401, "unknown token");

    private JObject WithBook(JObject d, Func<string, string, JObject> call) => WithUser(d, u =>
        BooksOf(u).Any(b => (string)b["BookID"] == (string)d["book_id"]) ? call(u, (string)d["book_id"]) : Fail(404, "no such book"));

    private List<JObject> BooksOf(string user) => Data.Books.TryGetValue(user, out var books) ? books : new List<JObject>();

    private List<string> ArchiveOf(string user) => Data.Archive.TryGetValue(user, out var ids) ? ids : Data.Archive[user] = new List<string>();

    private JObject FindUser(JToken name) =>
        Data.Users.FirstOrDefault(u => (string)u["username"] == (string)name || (string)u["email"] == (string)name);

    private string NewToken(string user)
    {
        string token = Guid.NewGuid().ToString("N");
        Data.Tokens[token] = user;
        return token;
    }

    private static string Md5Hex(string text) =>
        Convert.ToHexString(MD5.HashData(Encoding.ASCII.GetBytes(text))).ToLowerInvariant();

    private static JObject Status(bool success, int code, string message) =>
        new JObject { ["success"] = success, ["message"] = message, ["code"] = code, ["description"] = "" };

    private static JObject Reply(bool success, int code, string message, JToken data) =>
        new JObject { ["Status"] = Status(success, code, message), ["Data"] = data };

    private static JObject Ok(JToken data) => Reply(true, 0, "", data);

    private static JObject Fail(int code, string message) => Reply(false, code, message, null);
}
