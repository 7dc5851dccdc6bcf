/*
 * Tests the services that ServiceLocator2 hands out, against the local web service started in
 * TestFixtures and a migrated database in a per-test folder. The constructor signs in a user with
 * a random name, so service-side data from other tests never matches this user. It sets
 * ServiceLocator2.clipboardService to null before it calls GetClipboardService, so the
 * ICollectionStore it keeps is obtained anew for that user. Most tests put data on the service
 * through TestFixtures.Data and check what the program reads back, or change the local store and
 * check what the service received.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Dapper.Contrib.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using valtara.Business.Consent.Model;
using valtara.Business.MyBook.Model;
using valtara.Business.MyCollection;
using valtara.Business.MyCollection.Model;
using valtara.DataAccess.Database;
using valtara.DataAccess.Database.CollectionDB;
using valtara.DataAccess.Database.MyBookDB;
using valtara.DataAccess.Database.UserDB;
using valtara.DataAccess.WebService.MyBookAPI.Request;
using Xunit;
using static TestFixtures;

/// <summary>
/// The collection, consent, update, review and language services as ServiceLocator2 hands them out,
/// against the stand-in service, with a signed-in user in a temporary data folder.
/// </summary>
[Collection("LocalDatabase")]
public class ServicesTests : TemporaryDataFolder
{
    /// <summary>
    /// The random suffix keeps this class's users apart from those of other tests in the shared
    /// service data.
    /// </summary>
    private readonly string user = "s" + Guid.NewGuid().ToString("N").Substring(0, 8);
    private readonly string token;
    private readonly ICollectionStore store;

    public ServicesTests()
    {
        token = SignInStoredUser(user);
        ServiceLocator2.clipboardService = null;
        store = ServiceLocator2.GetClipboardService();
    }

    private string[] Names()
    {
        // Returns the names in the store's order, which the reorder test relies on.
        return store.GetCollections().Select(collection => collection.collection_name).ToArray();
    }

    [Fact]
    public async Task CollectionIsCreatedRenamedAndDeleted()
    {
        // New collections get order_id 1 and 2 in the order they are created.
        await store.Save("Novels");
        await store.Save("Comics");
        Assert.Equal(new[] { "Novels", "Comics" }, Names());
        Assert.Equal(new[] { 1, 2 }, store.GetCollections().Select(collection => collection.order_id));
        string novels = store.GetCollections()[0].collection_id;

        // Saving an id together with a string renames that collection and keeps its position.
        await store.Save(novels, "Stories");
        Assert.Equal(new[] { "Stories", "Comics" }, Names());

        await store.Delete(novels);
        Assert.Equal(new[] { "Comics" }, Names());
        // Once a collection is deleted, its book list comes back empty rather than raising an
        // error.
        Assert.Empty(store.GetCollectionBookIds(novels));
    }

    [Fact]
    public async Task BooksAreAddedRemovedAndCountedAndTheOrderIsKept()
    {
        await store.Save("Novels");
        await store.Save("Comics");
        string novels = store.GetCollections()[0].collection_id;

        // Adding b2 a second time does not duplicate it, and removing b1 leaves b2 and b3 in the
        // order they were first added.
        await store.Save(novels, new List<string> { "b1", "b2" });
        await store.Save(novels, new List<string> { "b2", "b3" });
        await store.Delete(novels, new List<string> { "b1" });
        Assert.Equal(new[] { "b2", "b3" }, store.GetCollectionBookIds(novels));
        // CollectionCount on each menu item is the collection's book count: 2 for the first
        // collection, 0 for the second.
        List<CollectionItemViewModel> menu = store.GetCollections().Select(collection => new CollectionItemViewModel(collection, false)).ToList();
        Assert.Equal(new[] { 2, 0 }, menu.Select(item => item.CollectionCount));
        // The shelf refreshes each collection's picture after an edit.
        await store.Clear();
        // Clear writes a picture file named collection_ plus the id into the data folder.
        Assert.True(File.Exists(Path.Combine(folder, "collection_" + novels)));

        // Saving the reversed menu writes the new order only; the books of each collection are
        // untouched.
        menu.Reverse();
        await store.Save(menu);
        Assert.Equal(new[] { "Comics", "Novels" }, Names());
        Assert.Equal(new[] { "b2", "b3" }, store.GetCollectionBookIds(novels));
    }

    [Fact]
    public async Task CollectionsGoUpToTheServiceAndItsCopyComesBack()
    {
        await store.Save("Novels");
        await store.Save("Comics");
        string novels = store.GetCollections()[0].collection_id;

        // Sends the pending updates that CollectionPropertyHelper collects. The reply's collection
        // sequence matches the local order of ids.
        var sent = await new CollectionSyncService().updateCollections(CollectionPropertyHelper.getLastCollectionUpdates());
        Assert.True(sent.IsSuccess);
        Assert.Equal(store.GetCollections().Select(collection => collection.collection_id), sent.Value.collectionSequence.Select(sequence => sequence.CollectionID));

        var service = (MyCollectionService)store;
        // Asks the service for collection "1", which comes back carrying the local id of the first
        // collection sent.
        var synced = await service.FindCollectionAsync(token, "1");
        Assert.Equal(int.Parse(novels), synced.Value.CollectionId);
        Assert.True(synced.Value.Status.success);
        // The download clears the pending flag when done.
        store.Save(true);
        await service.updateCollectionDBFromNio(synced.Value);
        Assert.False(store.HasPendingChanges());
        using (var connection = BaseRepository.CreateConnection())
        {
            // Each stored collection keeps the service's block of the synced one.
            Assert.Equal(new[] { novels, novels }, Dapper.SqlMapper.Query<string>(connection, "SELECT collection_id FROM collection_index"));
        }

        // An unknown token makes the update report failure instead of throwing.
        Assert.False((await new CollectionSyncService().updateCollections(new valtara.DataAccess.WebService.CollectionAPI.Request.UpdateCollectionRequest("no-such-token", null))).IsSuccess);
    }

    [Fact]
    public async Task ConflictIsResolvedWithThePickedVersion()
    {
        await store.Save("Novels");
        string novels = store.GetCollections().Single().collection_id;
        await store.Save(novels, new List<string> { "b1", "b2" });
        CollectionDBTable local = store.GetCollections().Single();
        // The server copy is the local row with a different book list and a later edit date.
        CollectionDBTable server = new CollectionDBTable(new Collections(local) { BookIDList = new List<string> { "b3" }, EditDate = "2030-01-02" });

        // Passing both copies with version 5 sets up the notice that GetStartupNotice returns and
        // the conflict view reads.
        store.Save(new CollectionSyncData(new List<CollectionDBTable> { local }, new List<CollectionDBTable> { server },
            new List<CollectionSequenceModel> { new CollectionSequenceModel { CollectionID = novels, SequenceNo = 1 } }, 5));
        var conflict = new CollectionConflictViewModel(store.GetStartupNotice());
        // The local count text ends with the book count in parentheses, here 2.
        Assert.Equal("( 2 )", conflict.LocalBookCount.Substring(conflict.LocalBookCount.Length - 5));
        Assert.Equal("2030-01-02", conflict.ServerEditDate);

        // The command completes asynchronously, so the test waits on the completion callback for
        // up to ten seconds.
        var resolved = new TaskCompletionSource();
        conflict.AddCompletion(() => resolved.SetResult());
        conflict.SelectServerCommand.Execute(null);
        await resolved.Task.WaitAsync(TimeSpan.FromSeconds(10));

        // Choosing the server copy replaces the books and clears the notice.
        Assert.Equal(new[] { "b3" }, store.GetCollectionBookIds(novels));
        Assert.Null(store.GetStartupNotice());
        // The version passed with the sync data, 5, is stored on the current user.
        Assert.Equal(5, ServiceLocator2.GetLogger().GetCurrentUser().MyCollectionVersion);
    }

    [Fact]
    public async Task ConsentsAreReadAndAcceptedAndAgreementsListed()
    {
        // The service holds one consent that is not yet accepted and one agreement.
        Data.Consents = new List<JObject> { new JObject { ["consent_id"] = 1, ["consent_name"] = "News", ["accept_status"] = 0 } };
        Data.Agreements = new List<JObject> { new JObject { ["agreement_id"] = 2, ["agreement_name"] = "Terms" } };
        IConsentService consents = ServiceLocator2.GetNotificationService();

        ConsentModel read = (await consents.GetConsent(0)).Value;
        Assert.Equal(0, read.ConsentList.Single().AcceptStatus);
        read.ConsentList[0].AcceptStatus = 1;
        // Each consent is wrapped in a ConsentStatusModel for submission; the next read shows it
        // as accepted.
        Assert.True((await consents.SubmitConsents(read.ConsentList.Select(consent => new ConsentStatusModel(consent)).ToList())).IsSuccess);
        Assert.Equal(1, (await consents.GetConsent(0)).Value.ConsentList.Single().AcceptStatus);

        // Agreements requested with "-1" include the stored one, while "1" returns none.
        Assert.Equal("Terms", (await consents.GetAgreements("-1")).Value.Single().agreement_name);
        Assert.Empty((await consents.GetAgreements("1")).Value);
    }

    [Fact]
    public async Task UpdateIsOfferedOnlyForAVersionNewerThanTheRunningOne()
    {
        // As the login page does before it shows the update prompt.
        IUpdateChecker updates = ServiceLocator2.GetFileService();
        // A very high service version counts as newer than the running build.
        Data.AppVersion = "999.0";
        Assert.True(AppHelpers.IsNewerThanCurrent((await updates.GetLatestAutoUpdateAppVerAsync(false)).Value.UWPAutoUpdateAppVer));

        Data.AppVersion = AppPaths.VersionString;
        // The running version itself is not newer, so no update would be offered.
        Assert.False(AppHelpers.IsNewerThanCurrent((await updates.GetLatestAutoUpdateAppVerAsync(false)).Value.UWPAutoUpdateAppVer));

        Data.AppVersion = null;
        // With no version on the service, the check reports failure.
        Assert.True((await updates.GetLatestAutoUpdateAppVerAsync(true)).IsFailed);

        string running = AppPaths.VersionString;
        // The running version is swapped and restored around two checks. 10.0 counts as newer than
        // 9.0, so the versions are compared as versions and not as text, where "10.0" sorts before
        // "9.0".
        AppPaths.VersionString = "9.0";
        Assert.True(AppHelpers.IsNewerThanCurrent("10.0"));
        Assert.False(AppHelpers.IsNewerThanCurrent("8.0"));
        AppPaths.VersionString = running;

        // The newest platform version is kept in the login state's file.
        JsonConvert.PopulateObject("{\"platform_version\":\"999.0\"}", LoginState.GetInstance());
        // A platform version above the running one means not up to date, and a low one means up to
        // date.
        Assert.False(AppHelpers.IsUpToDate());
        JsonConvert.PopulateObject("{\"platform_version\":\"0.1\"}", LoginState.GetInstance());
        Assert.True(AppHelpers.IsUpToDate());
        // Resetting to null keeps a stored platform version from leaking into later tests.
        JsonConvert.PopulateObject("{\"platform_version\":null}", LoginState.GetInstance());
    }

    [Fact]
    public async Task ReviewIsSubmittedForAnOwnedBookOnly()
    {
        // The user owns only book r1.
        Data.Books[user] = new List<JObject> { new JObject { ["BookID"] = "r1" } };
        var reviews = new BookReviewService();

        Assert.True((await reviews.AddReviewAsync(new AddBookReviewRequest(token, "r1", 4, "Fine"))).IsSuccess);
        Assert.Contains(Data.Reviews, review => (string)review["username"] == user && (string)review["text"] == "Fine" && (int)review["rating"] == 4);
        // A review of a book the user does not own is refused with a single error carrying code
        // 404.
        Assert.Equal(404, ((valtara.Business.Failure)(await reviews.AddReviewAsync(new AddBookReviewRequest(token, "r2", 1, "No"))).Errors.Single()).Code);

        // The review window types the text in this page beside the program and reads it back.
        string page = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "UI", "GlobalWebView.html"));
        // Each of the three named functions must be defined in the page.
        Assert.All(new[] { "ReadOngoing", "textCorrection", "LastInnerBody" }, function => Assert.Contains("function " + function + "(", page));
    }

    [Fact]
    public void LanguageSwitchStoresTheChoiceAndLoadsItsCulture()
    {
        ITextFormatter language = ServiceLocator2.GetLanguageManager();
        IUserProfileService account = ServiceLocator2.GetLogger();
        // The culture names are hidden strings, so setting the culture fails, each time after the
        // choice is stored: the login page's toggle sets the mode, then saves it.
        CultureNotFoundException toggled = Assert.Throws<CultureNotFoundException>(() => account.SetLanguageMode(1));
        // The exception names the culture string that StringTable returns for this entry.
        Assert.Equal(StringTable.bti(-2033469025), toggled.InvalidCultureName);
        // Saving after the failed set still stores mode 1.
        account.SaveLanguageMode(1);
        Assert.Equal(1, new UserDBRepository().GetCurrentLoggedInUser().language_mode);

        // Flush stores mode 0 and SwitchToAlternateLanguage stores 1, each even though its culture
        // change throws.
        Assert.Throws<CultureNotFoundException>(() => language.Flush());
        Assert.Equal(0, new UserDBRepository().GetCurrentLoggedInUser().language_mode);
        Assert.Throws<CultureNotFoundException>(() => language.SwitchToAlternateLanguage());
        Assert.Equal(1, new UserDBRepository().GetCurrentLoggedInUser().language_mode);
    }

    [Fact]
    public async Task CollectionsAndTheAllBooksShelfAreTheSignedInUsersOwn()
    {
        using (var connection = BaseRepository.CreateConnection())
        {
            // Two books belong to the signed-in user and one to another owner, inserted straight
            // into the books table.
            foreach ((string owner, string book) in new[] { (user, "b1"), (user, "b2"), ("other", "b3") })
                connection.Insert(new MyBookDBTable(owner, new Book { BookID = book }));
        }
        await store.Save("Novels");
        // Reading the shelf named by this StringTable key returns only the signed-in user's books.
        Assert.Equal(new[] { "b1", "b2" }, store.GetCollectionBookIds(StringTable.Get(-2033478618)));

        // After switching to the other user, there are no collections, no pending update blocks,
        // and only that user's book on the shelf.
        SignInStoredUser("other");
        Assert.Empty(store.GetCollections());
        Assert.Empty(CollectionPropertyHelper.getLastCollectionUpdates().Updates.blocks);
        Assert.Equal(new[] { "b3" }, store.GetCollectionBookIds(StringTable.Get(-2033478618)));
    }
}
