/*
 * Reads and writes the signed-in user's collection rows in a local SQLite database, and writes
 * debug log lines that describe sync steps. The batch methods walk a list and queue one task per
 * item. They await all the tasks together with Task.WhenAll, then print any failure and an end
 * marker to the console instead of throwing. Reads go through Dapper, while inserts and updates
 * use a SQLiteCommand inside their own transaction on a fresh connection per call. The log and
 * write methods are async but contain no await, so each one runs to completion when it is called,
 * and WhenAll only gathers their results and faults.
 */
using Dapper;
using Dapper.Contrib.Extensions;
using FluentResults;
using valtara.Business.MyCollection.Model;
using valtara.DataAccess.WebService.CollectionAPI.Request;
using valtara.DataAccess.Database.CollectionDB;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Threading.Tasks;
using static valtara.Business.MyCollection.Model.Collections;

internal sealed partial class CollectionSyncService : BaseRepository
{
    public CollectionSyncService() : base()
    {

    }


    /// <summary>
    /// kitap alışverişleri listesi
    /// </summary>
    /// <returns></returns>
    public async Task<List<CollectionDBTable>> LoadCollectionTablesAsync()
    {
        // Filters by user only and has no ORDER BY, so rows come back in whatever order SQLite
        // returns them. GetCollectionTables is the variant ordered by order_id.
        string sql = "SELECT *FROM collections WHERE user_name = @user_name";
        var userName = ServiceLocator2.GetLogger().GetCurrentUser().UserName;
        List<CollectionDBTable> record = new List<CollectionDBTable>();

        using (var conn = CreateConnection())
        {
            try
            {
                try
                {
                    // Open sits inside the inner try, so a failed open is caught the same way as a
                    // failed query. Only the query runs on a thread pool thread; the open runs on
                    // the caller's thread.
                    conn.Open();

                    // DB sorgusunu asenkron olarak çalıştırıyoruz
                    record = await Task.Run(() => conn.Query<CollectionDBTable>(
                        sql,
                        new { user_name = userName,  }
                    ).AsList());
                }
                catch (SQLiteException ex)
                {
                    // Hata durumunda boş liste dön
                }
            }
            finally
            {
                conn.Close();
            }
        }

        // When the open or the query threw a SQLiteException, this is the empty list created
        // above. Exceptions of any other type still propagate to the caller.
        return record;

    }

    /// <summary>
    /// Loads the user's rows ordered by order_id and renumbers them. The call binds to the
    /// CollectionDBTable overload of CreateMatchedCollectionsAsync, not the
    /// MatchCreateCollectionModel one.
    /// </summary>
    public async Task SyncAllAsync()
    {
        List<CollectionDBTable> tables = GetCollectionTables();
        await CreateMatchedCollectionsAsync(tables);
    }

    /// <summary>
    /// This and the Log methods that follow only format fields of the row into one string and pass
    /// it to LogDebug.
    /// </summary>
    public async Task LogStatusAsync(CollectionDBTable collectionDBTable)
    {
        var mLog = string.Format("CollectionDB     Listed  Status:{0}  EditDate:{1}  collection_id: {2}  user_name: {3}",
            collectionDBTable.status,
            collectionDBTable.edit_date,
            collectionDBTable.collection_id,
        collectionDBTable.user_name);

        LogDebug(mLog);
    }

    public async Task LogMoveAsync(CollectionDBTable collectionDBTable)
    {
        var mLog = string.Format("CollectionDB     Move  OrderId: {0}  Status:{1}  EditDate:{2}  collection_id: {3}  user_name: {4}",
            collectionDBTable.order_id,
            collectionDBTable.status,
            collectionDBTable.edit_date,
            collectionDBTable.collection_id,
        collectionDBTable.user_name);

        LogDebug(mLog);
    }

    /// <summary>
    /// Used for rows whose status is neither default nor move. The line is labelled Remove, but the
    /// row object is left unchanged.
    /// </summary>
    public async Task LogOrderAsync(CollectionDBTable collectionDBTable)
    {
        var mLog = string.Format("CollectionDB     Remove  OrderId: {0}  EditDate:{1}  collection_id: {2}  user_name: {3}",
            collectionDBTable.order_id,
            collectionDBTable.edit_date,
            collectionDBTable.collection_id,
        collectionDBTable.user_name);
        LogDebug(mLog);
    }

    /// <summary>
    /// Writes a deletion message only; nothing here removes a row with this server id.
    /// </summary>
    public async Task LogServerIdAsync(CollectionDBTable collectionDBTable)
    {
        var mLog = string.Format("CollectionDB     Remove  Listed id: '{0}' deleted from db", collectionDBTable.server_collection_id);
        LogDebug(mLog);
    }

    public async Task LogCollectionIdAsync(CollectionDBTable collectionDBTable)
    {
        string mLog = string.Format("CollectionDB    MarkCollectionAsNotDefaultAsync  collection_id: {0}", collectionDBTable.collection_id);
        LogDebug(mLog);
    }

    public async Task LogBooksAsync(CollectionDBTable collectionDBTable)
    {
        var mLog = string.Format("CollectionDB     Books: {0}  EditDate:{1}  Status:{2}  collection_id: {3}  user_name: {4}",
            collectionDBTable.books,
            collectionDBTable.edit_date,
            collectionDBTable.status,
            collectionDBTable.collection_id,
        collectionDBTable.user_name);
        LogDebug(mLog);
    }

    public void LogSyncStart()
    {
        LogDebug("CollectionDB     Sync started", null);
    }

    /// <summary>
    /// kitaplar tamamlandığı zaman çalışacak fonksiyon
    /// </summary>
    /// <param name="record"></param>
    /// <returns></returns>
    public async Task CreateMatchedCollectionsAsync(List<CollectionDBTable> record)
    {
        // Order ids restart at 1 on every call and follow the order of the list as given.
        int orderid = 1;
        var tasks = new List<Task>();

        foreach (var item in record)
        {
            // Example: rows with statuses default, remove and move get order ids 1, 2 and 3, and
            // end as move, remove and move. A removed row still uses up a number.
            item.order_id = orderid;
            // Each row is stamped with the time at which the loop reached it. These changes stay
            // on the passed objects; nothing in this method writes them to the database.
            item.edit_date = DateHelper.GetNowString();

            // Kitap durumuna göre işlem
            if (item.status == COLLECTION_STATUS_DEFAULT || item.status == COLLECTION_STATUS_MOVE)
            {
                item.status = COLLECTION_STATUS_MOVE;
                tasks.Add(LogMoveAsync(item));
            }
            else // Removed
            {
                tasks.Add(LogOrderAsync(item));
            }

            orderid++;
        }

        try
        {
            // WhenAll rethrows only the first fault. That fault is caught and printed here, so
            // logging failures never escape this method.
            await Task.WhenAll(tasks); // Tüm asenkron işlemleri bekliyoruz
        }
        catch (Exception ex)
        {
            System.Console.WriteLine(ex.Message); // Hata yönetimi
        }
        finally
        {
            System.Console.WriteLine("********* end ***** ChangeCollectionStatusCompleteAsync");
        }

    }

    public async Task UpdateSequencesAsync(List<CollectionSequenceModel> record, bool bookRemoved)
    {
        var tasks = new List<Task>();

        // A null list returns before the console end marker is printed. An empty list still prints
        // it.
        if (record is null)
            return;

        foreach (var item in record)
        {
            // When bookRemoved is true, the line reports the default status with the sequence
            // number as order id. Otherwise only the sequence number and id are logged.
            if (bookRemoved)
                tasks.Add(LogDefaultSequenceAsync(item.SequenceNo, item.CollectionID));
            else tasks.Add(LogSequenceAsync(item.SequenceNo, item.CollectionID));
        }

        try
        {
            await Task.WhenAll(tasks); // Tüm asenkron işlemleri bekliyoruz
        }
        catch (Exception ex)
        {
            System.Console.WriteLine(ex.Message); // Hata yönetimi
        }
        finally
        {
            System.Console.WriteLine("********* end ***** ChangeCollectionStatusCompleteAsync");
        }
    }


    /// <summary>
    /// book center Alısverisleri tabkosundan Kitap siparislerimizi listeye ye yazar
    /// </summary>
    /// <param name="record"></param>
    /// <returns></returns>
    public async Task ProcessTablesAsync(List<CollectionDBTable> record)
    {
        var tasks = new List<Task>();

        foreach (var item in record)
        {
            // The lookup matches on server id alone, across all users, and runs one query per
            // item.
            var existing = GetCollectionsByServerId(item.server_collection_id);

            // Because inserts run inside the loop, two items in one batch with the same new server
            // id behave differently. The first is inserted, and the second then finds that row and
            // is updated.
            if (existing != null && existing.Count > 0)
            {
                // A row that already exists and has the remove status is only logged; it is
                // neither updated nor deleted.
                if (item.status == COLLECTION_STATUS_REMOVE)
                    tasks.Add(LogServerIdAsync(item));
                else tasks.Add(UpdateCollectionAsync(item));
            }
            else if (item.status != COLLECTION_STATUS_REMOVE)
            {
                // A row with the remove status that is not yet stored is skipped entirely.
                tasks.Add(InsertCollectionAsync(item));
            }
        }

        try
        {
            // The inserts and updates already ran during the loop, so a failure in one did not
            // stop the next. Only the first fault is printed here.
            await Task.WhenAll(tasks); // Tüm asenkron işlemleri bekliyoruz
        }
        catch (Exception ex)
        {
            System.Console.WriteLine(ex.Message); // Hata yönetimi
        }
        finally
        {
            System.Console.WriteLine("********* end ***** ChangeCollectionStatusCompleteAsync");
        }
    }

    public async Task CreateMatchedCollectionsAsync(List<MatchCreateCollectionModel> items)
    {
        var tasks = new List<Task>();

        foreach (var item in items)
        {

            tasks.Add(LogCollectionPairAsync(item.ClientCollectionID, item.CollectionID));

        }

        try
        {
            await Task.WhenAll(tasks); // Tüm asenkron işlemleri bekliyoruz
        }
        catch (Exception ex)
        {
            System.Console.WriteLine(ex.Message); // Hata yönetimi
        }
        finally
        {
            System.Console.WriteLine("********* end ***** ChangeCollectionStatusCompleteAsync");
        }

    }

    #region ASENKRON DB CALLS

    public async Task LogCollectionPairAsync(string clientCollectionID, string collectionID)
    {
        // The arguments are given as collectionID and then clientCollectionID. The client id fills
        // placeholder {1}, after the serverCollectionID label, and the collection id fills {0}.
        var mLog = string.Format("CollectionDB   UpdateCollection serverCollectionID: {1}  collection_id: {0}", collectionID, clientCollectionID);

        LogDebug(mLog);
    }

    public async Task LogSequenceAsync(int clientSequenceNo, string collectionID)
    {
        var mLog = string.Format("CollectionDB   UpdateCollection serverCollectionID: {0}  collection_id: {1}", clientSequenceNo, collectionID);

        LogDebug(mLog);
    }

    public async Task LogDefaultSequenceAsync(int clientSequenceNo, string collectionID)
    {
        // The status shown is always the default constant, and the sequence number is printed as
        // the order id.
        var mLog = string.Format("CollectionDB   UpdateCollection status: {0}  order_id: {1}  collection_id: {2}", COLLECTION_STATUS_DEFAULT, clientSequenceNo, collectionID);

        LogDebug(mLog);
    }

    public async Task InsertCollectionAsync(CollectionDBTable value)
    {
        // collection_id is not in the column list, so its value comes from the table.
        string sql = "INSERT INTO Collections (user_name, collection_name, server_collection_id, order_id, status, edit_date, books) VALUES (@user_name, @collection_name, @server_collection_id, @order_id, @status, @edit_date, @books)";

        using (var conn = CreateConnection())
        {
            conn.Open();

            using (var transaction = conn.BeginTransaction())
            {
                try
                {
                    try
                    {
                        using (SQLiteCommand cmd = new SQLiteCommand(sql, conn, transaction))
                        {
                            cmd.Parameters.AddWithValue("@user_name", value.user_name);
                            cmd.Parameters.AddWithValue("@collection_name", value.collection_name);
                            // A null server id, edit date or books value is stored as an empty
                            // string. user_name and collection_name are passed as they are.
                            cmd.Parameters.AddWithValue("@server_collection_id", value.server_collection_id ?? string.Empty);
                            cmd.Parameters.AddWithValue("@order_id", value.order_id);
                            cmd.Parameters.AddWithValue("@status", value.status);
                            cmd.Parameters.AddWithValue("@edit_date", value.edit_date ?? string.Empty);
                            cmd.Parameters.AddWithValue("@books", value.books ?? string.Empty);
                            cmd.ExecuteNonQuery();
                            // Commit runs only after ExecuteNonQuery succeeds. If the command
                            // throws, the transaction is disposed without a commit, and the insert
                            // is rolled back.
                            transaction.Commit();
                        }
                    }
                    catch (SQLiteException ex)
                    {
                        // The method has no await, so the rethrown exception ends up in the
                        // returned task. ProcessTablesAsync observes it through WhenAll.
                        throw;
                    }
                }
                finally
                {
                    conn.Close();
                }
            }
        }
    }

    public async Task UpdateCollectionAsync(CollectionDBTable value)
    {
        // A row is matched by both server id and user name, as the sync finds it. The collection id,
        // name and order id are bound as parameters but are not columns this statement changes.
        string sql = "UPDATE Collections SET books=@books, edit_date=@edit_date,  status=@status WHERE server_collection_id = @server_collection_id AND user_name = @user_name";

        using (var conn = CreateConnection())
        {
            conn.Open();

            using (var transaction = conn.BeginTransaction())
            {
                try
                {
                    try
                    {
                        using (SQLiteCommand cmd = new SQLiteCommand(sql, conn, transaction))
                        {
                            cmd.Parameters.AddWithValue("@user_name", value.user_name);
                            cmd.Parameters.AddWithValue("@collection_name", value.collection_name);
                            cmd.Parameters.AddWithValue("@order_id", value.order_id);
                            cmd.Parameters.AddWithValue("@status", value.status);
                            // Unlike the insert, a null edit_date is not replaced with an empty
                            // string here.
                            cmd.Parameters.AddWithValue("@edit_date", value.edit_date);
                            cmd.Parameters.AddWithValue("@books", value.books ?? string.Empty);
                            cmd.Parameters.AddWithValue("@server_collection_id", value.server_collection_id ?? string.Empty);
                            cmd.Parameters.AddWithValue("@collection_id", value.collection_id);
                            cmd.ExecuteNonQuery();
                            transaction.Commit();
                        }
                    }
                    catch (SQLiteException ex)
                    {
                        throw;
                    }
                }
                finally
                {
                    conn.Close();
                }
            }
        }
    }

    /// <summary>
    /// Copies the row's collection_id, so history rows point back at the collection they came from.
    /// No null values are replaced before binding.
    /// </summary>
    public async Task InsertHistoryAsync(CollectionDBTable collectionDBTable)
    {
        string sql = "INSERT INTO collection_history (collection_name, status, edit_date, collection_id, user_name) VALUES (@collection_name, @status, @edit_date, @collection_id, @user_name)";

        using (var conn = CreateConnection())
        {
            conn.Open();

            using (var transaction = conn.BeginTransaction())
            {
                try
                {
                    try
                    {
                        using (SQLiteCommand cmd = new SQLiteCommand(sql, conn, transaction))
                        {
                            cmd.Parameters.AddWithValue("@collection_name", collectionDBTable.collection_name);
                            cmd.Parameters.AddWithValue("@status", collectionDBTable.status);
                            cmd.Parameters.AddWithValue("@edit_date", collectionDBTable.edit_date);
                            cmd.Parameters.AddWithValue("@collection_id", collectionDBTable.collection_id);
                            cmd.Parameters.AddWithValue("@user_name", collectionDBTable.user_name);

                            cmd.ExecuteNonQuery();
                        }

                        // The commit comes after the command is disposed. If ExecuteNonQuery
                        // throws, it is skipped and disposal rolls the insert back.
                        transaction.Commit();
                    }
                    catch (SQLiteException ex)
                    {
                        throw;
                    }
                }
                finally
                {
                    // Close runs even after a SQLiteException, before the transaction and
                    // connection are disposed.
                    conn.Close();
                }
            }
        }
    }

    #endregion

    /// <summary>
    /// The signed-in user's stored collections, in their order.
    /// </summary>
    public List<CollectionDBTable> GetCollectionTables()
    {
        using (var conn = CreateConnection())
        {
            // Dapper opens the closed connection for this query and closes it afterwards. Unlike
            // LoadCollectionTablesAsync, errors here propagate to the caller.
            return conn.Query<CollectionDBTable>("SELECT * FROM collections WHERE user_name = @user_name ORDER BY order_id",
                new { user_name = ServiceLocator2.GetLogger().GetCurrentUser().UserName }).AsList();
        }
    }

    private List<CollectionDBTable> GetCollectionsByServerId(string serverCollectionId)
    {
        using (var conn = CreateConnection())
        {
            // Has no user filter, so rows of any user that share the server id are returned.
            return conn.Query<CollectionDBTable>("SELECT * FROM collections WHERE server_collection_id = @serverCollectionId", new { serverCollectionId }).AsList();
        }
    }

    /// <summary>
    /// Stores every column of the given rows, found by their collection id.
    /// </summary>
    public Task UpdateCollectionTables(List<CollectionDBTable> collections)
    {
        // Runs the update on a thread pool thread. Its faults surface only when the caller awaits
        // the returned task.
        return Task.Run(() => UpdateMultipleRecords(collections));
    }

    /// <summary>
    /// Keeps a history row of each stored collection that the service knows by this id.
    /// </summary>
    public async Task SaveCollection(int collectionId)
    {
        // The int is turned into its decimal string and matched against server_collection_id, not
        // collection_id; for example, 42 matches rows whose server id is "42". Each history insert
        // finishes before the next begins, and each row keeps its current status.
        foreach (CollectionDBTable collection in GetCollectionsByServerId(collectionId.ToString()))
        {
            await InsertHistoryAsync(collection);
        }
    }

    /// <summary>
    /// Deletes the collection's row and keeps a history row of it with the removed status.
    /// </summary>
    public async Task removeCollection(string collectionId)
    {
        using (var conn = CreateConnection())
        {
            // Selects by the local collection_id, unlike SaveCollection, which matches on the
            // server id.
            List<CollectionDBTable> removed = conn.Query<CollectionDBTable>("SELECT * FROM collections WHERE collection_id = @collectionId", new { collectionId }).AsList();
            foreach (CollectionDBTable collection in removed)
            {
                // The status is changed only on these in-memory copies, so that each history row
                // records the removal. The table row itself is deleted, not updated.
                collection.status = COLLECTION_STATUS_REMOVE;
                await InsertHistoryAsync(collection);
            }
            // Dapper.Contrib deletes each entity by its key. This runs only after every history
            // insert has succeeded. If one insert fails, the rows stay in place, but history rows
            // already written remain.
            await conn.DeleteAsync(removed);
        }
    }

    public Task<Result<MyCollectionDataModel>> getCollection(string mcode, string email)
    {
        // Creates a new service for each call and returns its task unawaited, so any failure
        // surfaces where the caller awaits it.
        return new MyCollectionService2().SyncMyCollectionAsync(new UserSyncMyCollectionRequest(mcode, email));
    }

    public Task<Result<UpdateCollectionsData>> updateCollections(UpdateCollectionRequest request)
    {
        // Creates a new updater for each call and hands the request straight through. The result
        // or fault comes back only through the returned task.
        return new CollectionUpdater().UpdateCollectionAsync(request);
    }

}
