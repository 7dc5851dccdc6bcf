/*
 * Runs SQL against the SQLite database file through Dapper and Dapper.Contrib, opening a new
 * connection for every operation and disposing it afterwards, so no connection or transaction is
 * shared between calls. Writes go through ExecuteAsync, its blocking wrapper NonQuery, or
 * InTransaction, which wraps a Contrib bulk insert or update in a single transaction. The schema
 * helpers check whether the file exists, test it for the user table, delete it and create all
 * tables. They keep no state of their own, so the caller decides their order.
 */
using Dapper;
using Dapper.Contrib.Extensions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using valtara.DataAccess.Database.UserDB.Query;

/// <summary>
/// Base of the classes that keep the program's SQLite file, AppPaths.DatabaseFileName in the data
/// folder.
/// </summary>
internal abstract class BaseRepository
{
    /// <summary>
    /// The schema besides the user table (UserDBQuery.CREATE_TABLE): the tables of the [Table]
    /// classes, the collection history, and the tables CollectionDBTable keeps per collection.
    /// </summary>
    private const string CREATE_TABLES =
        "CREATE TABLE IF NOT EXISTS mybooks (" +
        "combined_primary_key TEXT PRIMARY KEY, user_name TEXT, book_id TEXT, " +
        "book_edition INTEGER, book_name TEXT, author TEXT, publisher_id INTEGER, " +
        "publisher_name TEXT, category_id INTEGER, category_name TEXT, is_sample BOOLEAN, " +
        "enc_book_filename TEXT, book_filesize INTEGER, sample_filesize INTEGER, " +
        "buy_date TEXT, page_count INTEGER, enc_page_loaded TEXT, enc_optkey TEXT, " +
        "current_page INTEGER, is_active BOOLEAN, has_new_edition BOOLEAN, is_new BOOLEAN, " +
        "download_date TEXT, last_open_date TEXT, local_buy_date TEXT, pack_size INTEGER, " +
        "has_struct BOOLEAN, file_type TEXT, current_chapter INTEGER, pdf_bookmarks TEXT, " +
        "epub_bookmarks TEXT, collection_id INTEGER, related_book TEXT, related_score TEXT, " +
        "book_id_offset INTEGER, subs_id INTEGER, subs_name TEXT, " +
        "invert_read_direction INTEGER, thumbnail_path TEXT, thumbnail_edition INTEGER, " +
        "valid_through_date TEXT, expire_type TEXT, valid_through_validation TEXT, " +
        "alter_is_available BOOLEAN, alter_file_type TEXT, alter_book_file_size INTEGER, " +
        "alter_sample_file_size INTEGER, alter_book_edition INTEGER, " +
        "alter_pack_size INTEGER, alter_page_count INTEGER, is_use_alter INTEGER, " +
        "last_open_date_alter TEXT, alter_enc_optkey TEXT, toc TEXT, toc_ver INTEGER, " +
        "series_id INTEGER, series_name TEXT, series_issue_id INTEGER, " +
        "epub_chapter_count INTEGER, content_type TEXT, current_chapter_audio INTEGER, " +
        "current_sec_audio INTEGER, audio_book_chapter_list TEXT);" +
        "CREATE TABLE IF NOT EXISTS appdata (" +
        "id INTEGER PRIMARY KEY, book_folder_path TEXT, " +
        "last_check_update_app_version_timestamp TEXT, win_latest_app_ver TEXT, salt TEXT, " +
        "uuid TEXT, migrate_device_id INTEGER, mac_address TEXT);" +
        "CREATE TABLE IF NOT EXISTS collections (" +
        "collection_id INTEGER PRIMARY KEY, user_name TEXT, collection_name TEXT, " +
        "server_collection_id TEXT, books TEXT, order_id INTEGER, status INTEGER, edit_date TEXT);" +
        "CREATE TABLE IF NOT EXISTS collection_history (" +
        "collection_name TEXT, status INTEGER, edit_date TEXT, collection_id TEXT, user_name TEXT);" +
        "CREATE TABLE IF NOT EXISTS collection_sequence (alrinia_id TEXT, collection_id TEXT, sequence_no INTEGER);" +
        "CREATE TABLE IF NOT EXISTS collection_index (alrinia_id TEXT, collection_id INTEGER);" +
        "CREATE TABLE IF NOT EXISTS collection_book_name (alrinia_id TEXT, collection_id INTEGER);" +
        "CREATE TABLE IF NOT EXISTS collection_book_tag (alrinia_id TEXT, collection_id INTEGER);" +
        "CREATE TABLE IF NOT EXISTS collection_tagged (alrinia_id TEXT, collection_id INTEGER)";

    /// <summary>
    /// The database file's path; the data folder is created first, since on a new machine nothing
    /// else has made it.
    /// </summary>
    private static string DatabasePath()
    {
        // CreateDirectory does nothing if the folder already exists, and FullName makes the path
        // absolute, so every call works on a new machine.
        return Path.Combine(Directory.CreateDirectory(AppPaths.GetDataFolder()).FullName, AppPaths.DatabaseFileName);
    }

    /// <summary>
    /// A new connection to the database file, not yet open.
    /// </summary>
    internal static SQLiteConnection CreateConnection()
    {
        // System.Data.SQLite creates an empty file when such a connection opens and the file is
        // missing.
        return new SQLiteConnection("Data Source=" + DatabasePath());
    }

    /// <summary>
    /// Dapper opens the closed connection itself for the command; the using block disposes it only
    /// after the await completes.
    /// </summary>
    internal static async Task ExecuteAsync(string sql, object param = null)
    {
        using (SQLiteConnection connection = CreateConnection())
        {
            await connection.ExecuteAsync(sql, param);
        }
    }

    /// <summary>
    /// ExecuteAsync for callers that wait for it to finish.
    /// </summary>
    protected void NonQuery(string sql, object param = null)
    {
        // GetResult blocks the calling thread and rethrows the original exception rather than an
        // AggregateException.
        ExecuteAsync(sql, param).GetAwaiter().GetResult();
    }

    protected void BatchInsert<T>(List<T> records) where T : class
    {
        // Every record is inserted inside one transaction, so a failure on any record leaves none
        // of them stored.
        InTransaction((connection, transaction) => connection.Insert(records, transaction));
    }

    protected void UpdateMultipleRecords<T>(List<T> records) where T : class
    {
        InTransaction((connection, transaction) => connection.Update(records, transaction));
    }

    /// <summary>
    /// Contrib needs an open connection before BeginTransaction, hence the explicit Open.
    /// </summary>
    private static void InTransaction(Action<IDbConnection, IDbTransaction> write)
    {
        using (SQLiteConnection connection = CreateConnection())
        {
            connection.Open();
            using (SQLiteTransaction transaction = connection.BeginTransaction())
            {
                write(connection, transaction);
                // If write throws, Commit is skipped and disposing the uncommitted transaction
                // rolls back every change.
                transaction.Commit();
            }
        }
    }

    protected bool DatabaseExists()
    {
        // Only the file's presence is checked; an empty or foreign file also counts, which is why
        // RequiresRebuild exists.
        return File.Exists(DatabasePath());
    }

    protected void CreateSchema()
    {
        // The two parts are joined with a semicolon so they run as one batch; every statement in
        // CREATE_TABLES uses IF NOT EXISTS, so running it again leaves those tables intact.
        NonQuery(UserDBQuery.CREATE_TABLE + ";" + CREATE_TABLES);
    }

    protected void DeleteDatabase()
    {
        // File.Delete does nothing for a missing file but throws IOException while another process
        // still holds it open.
        File.Delete(DatabasePath());
    }

    /// <summary>
    /// A file without the user table holds none of this program's schema, so it is built anew.
    /// </summary>
    protected bool RequiresRebuild()
    {
        using (SQLiteConnection connection = CreateConnection())
        {
            // sqlite_master lists tables, indexes, views and triggers alike, so any object named
            // user counts. A missing file is created empty here and yields 0, so this returns
            // true.
            return connection.ExecuteScalar<int>("SELECT COUNT(*) FROM sqlite_master WHERE name = @name", new { name = "user" }) == 0;
        }
    }

    protected void LogDebug(string message, object data = null)
    {
        // Debug.WriteLine is conditional on DEBUG, so release builds log nothing; data is appended
        // through its ToString.
        Debug.WriteLine(data == null ? message : message + " " + data);
    }
}
