/*
 * Tests the collection sync service and the collection data access against a freshly migrated
 * SQLite file in a per-test temporary folder. The constructor signs in one user for each test.
 * Each test writes through CollectionSyncService or MyCollectionService, then reads the rows back
 * through CollectionDBAccess or with raw SQL via Query, so the assertions check what actually
 * reached the file. The class joins the LocalDatabase collection because the data folder and the
 * signed-in user are shared static state, and xUnit does not run tests of one collection in
 * parallel.
 */
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using valtara.Business.MyCollection;
using valtara.Business.MyCollection.Model;
using valtara.DataAccess.Database;
using valtara.DataAccess.Database.CollectionDB;
using Xunit;

/// <summary>
/// The collection jobs on the program's SQLite file, in a temporary data folder, with a logged-in
/// user.
/// </summary>
[Collection("LocalDatabase")]
public class CollectionStoreTests : TemporaryDataFolder
{
    /// <summary>
    /// xUnit builds a new class instance for each test, so each test gets its own service.
    /// </summary>
    private readonly CollectionSyncService service = new CollectionSyncService();
    /// <summary>
    /// Token that the local service maps to the signed-in user. The failed-update test removes it
    /// so that the next request is rejected.
    /// </summary>
    private readonly string token;

    public CollectionStoreTests()
    {
        token = TestFixtures.SignInStoredUser("ann");
    }

    /// <summary>
    /// Opens a new connection on each call and materialises the rows with ToList before the
    /// connection is disposed, so callers never hold a live reader.
    /// </summary>
    private static List<T> Query<T>(string sql)
    {
        using (var connection = BaseRepository.CreateConnection())
        {
            return connection.Query<T>(sql).ToList();
        }
    }

    /// <summary>
    /// Builds a row as it would arrive from the service: a Collections model goes through the
    /// CollectionDBTable constructor, so the tests exercise that mapping of id, name, book list and
    /// Deleted flag. Deleted = 1 marks a collection removed on the service side.
    /// </summary>
    private static CollectionDBTable FromService(string id, string name, int deleted, params string[] books)
    {
        return new CollectionDBTable(new Collections { CollectionID = id, CollectionName = name, BookIDList = books.ToList(), EditDate = "2026-01-02", Deleted = deleted });
    }

    [Fact]
    public async Task SyncedCollectionIsSavedOnceThenUpdatedAndARemovedOneIsSkipped()
    {
        // Collection 17 has two books and collection 18 is flagged deleted, which processing must
        // skip.
        List<CollectionDBTable> fromService = new List<CollectionDBTable> { FromService("17", "Novels", 0, "b1", "b2"), FromService("18", "Old", 1) };
        await service.ProcessTablesAsync(fromService);
        // Changing the book list and processing again checks that a known server id is updated in
        // place rather than inserted twice; Assert.Single below fails on a duplicate.
        fromService[0].books = "b1,b3";
        await service.ProcessTablesAsync(fromService);
        // Another user's collection is not loaded.
        await service.InsertCollectionAsync(new CollectionDBTable { user_name = "bob", collection_name = "Comics" });

        // Only the signed-in user's rows are loaded, so this is the single collection 17.
        CollectionDBTable stored = Assert.Single(await service.LoadCollectionTablesAsync());
        // The stored row keeps the signed-in user, the service's id as server_collection_id and
        // the default status.
        Assert.Equal(("ann", "Novels", "17", Collections.COLLECTION_STATUS_DEFAULT), (stored.user_name, stored.collection_name, stored.server_collection_id, stored.status));
        // The book list written by the second pass replaces b2 with b3.
        Assert.Equal(new[] { "b1", "b3" }, CollectionDBAccess.GetListBookTagIDs(stored.collection_id));
    }

    [Fact]
    public async Task WritesFailOnADatabaseWithoutTheSchema()
    {
        // Points the data folder at a subfolder that was never migrated, so every write meets a
        // database without the tables.
        AppPaths.CachedDataFolder = System.IO.Path.Combine(folder, "unmigrated");
        CollectionDBTable collection = FromService("17", "Novels", 0, "b1");

        // Each of the three writes surfaces the SQLite error instead of swallowing it.
        await Assert.ThrowsAsync<SQLiteException>(() => service.InsertCollectionAsync(collection));
        await Assert.ThrowsAsync<SQLiteException>(() => service.UpdateCollectionAsync(collection));
        await Assert.ThrowsAsync<SQLiteException>(() => service.InsertHistoryAsync(collection));
    }

    [Fact]
    public async Task FailedUpdateRequestLeavesTheCollectionsPending()
    {
        await service.InsertCollectionAsync(FromService("17", "Novels", 0, "b1"));
        // Takes the same lock that TestFixtures uses when it adds tokens.
        lock (TestFixtures.Data)
        {
            TestFixtures.Data.Tokens.Remove(token);
        }
        var store = new MyCollectionService();
        // Save(true) sets the pending-changes flag that a successful download would clear.
        store.Save(true);

        await store.updateCollectionDBFromNio(new MyCollectionDataModel { CollectionId = 17 });

        // The rejected request leaves the flag set, so the changes still count as unsent.
        Assert.True(store.HasPendingChanges());
    }

    [Fact]
    public async Task BooksOfAStoredCollectionChangeButItsNameStays()
    {
        await service.InsertCollectionAsync(FromService("17", "Novels", 0, "b1"));
        CollectionDBTable stored = CollectionDBAccess.GetListCollectionDB().Single();

        // Three fields are changed together so that one update shows which columns are written:
        // the books and the status are kept.
        stored.books = "b2,b3";
        stored.status = Collections.COLLECTION_STATUS_MOVE;
        stored.collection_name = "Renamed";
        await service.UpdateCollectionAsync(stored);

        CollectionDBTable updated = CollectionDBAccess.GetListCollectionDB().Single();
        Assert.Equal(new[] { "b2", "b3" }, CollectionDBAccess.GetListBookTagIDs(updated.collection_id));
        Assert.Equal(Collections.COLLECTION_STATUS_MOVE, updated.status);
        // The given UPDATE does not set collection_name, so a rename is not kept.
        Assert.Equal("Novels", updated.collection_name);
    }

    [Fact]
    public async Task SavedAndRemovedCollectionsLeaveHistoryRows()
    {
        await service.InsertCollectionAsync(FromService("17", "Novels", 0, "b1"));
        // SaveCollection(17) writes a history row with the default status, and the remove then
        // adds one with the remove status.
        await service.SaveCollection(17);
        await service.removeCollection(CollectionDBAccess.GetListCollectionDB().Single().collection_id);

        Assert.Empty(CollectionDBAccess.GetListCollectionDB());
        // SQLite returns the status as a 64-bit integer, hence the long in the tuple and the cast
        // to int before comparing.
        Assert.Equal(new[] { ("Novels", Collections.COLLECTION_STATUS_DEFAULT), ("Novels", Collections.COLLECTION_STATUS_REMOVE) },
            Query<(string, long)>("SELECT collection_name, status FROM collection_history").Select(row => (row.Item1, (int)row.Item2)));
    }

    [Fact]
    public async Task SavingTheCollectionsRebuildsEachOnesBookTable()
    {
        // Books are given in the order b2, b1 to show that the per-collection table keeps that
        // order rather than sorting it.
        await service.InsertCollectionAsync(FromService("17", "Novels", 0, "b2", "b1"));
        string id = CollectionDBAccess.GetListCollectionDB().Single().collection_id;

        // LoadAsync rebuilds, for each collection, a table named clct_ plus its local id, and
        // records the id in collection_sequence.
        await new MyCollectionService().LoadAsync();

        // The table name is built from the id, so it is quoted as an identifier.
        Assert.Equal(new[] { "b2", "b1" }, Query<string>("SELECT book_id FROM \"clct_" + id + "\" ORDER BY order_id"));
        Assert.Equal(new[] { id }, Query<string>("SELECT collection_id FROM collection_sequence"));
    }
}
