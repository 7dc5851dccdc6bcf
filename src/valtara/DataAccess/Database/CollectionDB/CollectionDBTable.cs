/*
 * Maps one row of the "collections" table and carries the SQL steps that maintain a collection's
 * book list and related data. Each collection's books live in a table of their own, with a
 * primary-key book id and an order number. That table is rebuilt through a "_new" table and read
 * through a "_view" joined to mybooks. The steps depend on order: SQLite will not rename onto an
 * existing table, so the old table and view must be dropped before the rename, and the view
 * recreated after it. Side tables keyed by alrinia_id take plain INSERTs, which is why
 * makeCollectionSequenceTable deletes before inserting.
 */
namespace valtara.DataAccess.Database.CollectionDB
{
    using Business.MyCollection.Model;
    using Dapper;
    using Dapper.Contrib.Extensions;
    using System.Collections.Generic;
    using System.Data.SQLite;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;

    [Table("collections")]
    class CollectionDBTable
    {
        /// <summary>
        /// The field initializer runs before either constructor body, so the mapping constructor
        /// can already ask it for the current user's name.
        /// </summary>
        private IUserProfileService userManager = ServiceLocator2.GetLogger();

        public CollectionDBTable(Collections collection)
        {
            this.collection_id = collection.CollectionID;
            this.user_name = this.userManager.GetCurrentUser().UserName;
            this.collection_name = collection.CollectionName;
            this.server_collection_id = collection.CollectionID;
            // Books are stored as one comma-joined string, so ["b1","b2"] becomes "b1,b2". A null
            // list and an empty list both give an empty string.
            this.books = collection.BookIDList == null ? string.Empty : string.Join(",", collection.BookIDList.ToArray());
            this.edit_date = collection.EditDate;
            // Deleted equal to 1 maps to the remove status; any other value, 0 included, maps to
            // the default status.
            this.status = collection.Deleted == 1 ? Collections.COLLECTION_STATUS_REMOVE : Collections.COLLECTION_STATUS_DEFAULT;
            this.order_id = collection.SequenceNo;
        }

        public CollectionDBTable()
        {
        }

        [ExplicitKey]
        public string collection_id { get; }
        public string user_name { get; set; }
        public string collection_name { get; set; }
        public string server_collection_id { get; set; }
        public string books { get; set; }
        public int order_id { get; set; }
        public int status { get; set; }
        public string edit_date { get; set; }

        /// <summary>
        /// The collection's books are kept in a table of its own, "clct_" and its id, which Save
        /// rebuilds through a "_new" table; its "_view" joins them to the stored books.
        /// </summary>
        private static string Clct(string id, string suffix)
        {
            // Double quotes in the id are doubled and the whole name is wrapped in quotes. For
            // example, id 42 with suffix "_new" gives "clct_42_new" as one quoted identifier.
            return "\"clct_" + id.Replace("\"", "\"\"") + suffix + "\"";
        }

        /// <summary>
        /// The collections of this row's user, in their order.
        /// </summary>
        public async Task<List<CollectionSequenceModel>> GetCollectionSequenceDB()
        {
            using (SQLiteConnection connection = BaseRepository.CreateConnection())
            {
                // The aliases make the columns match the model's property names so Dapper can fill
                // them. The user filter uses this row's user_name.
                return (await connection.QueryAsync<CollectionSequenceModel>("SELECT collection_id AS CollectionID, order_id AS SequenceNo FROM collections WHERE user_name = @user_name ORDER BY order_id", new { user_name })).AsList();
            }
        }

        public async Task makeCollectionSequenceTable(List<CollectionSequenceModel> sequences)
        {
            // Deletion comes first because the sequence insert is a plain INSERT. Both calls use
            // this row's collection_id as alrinia_id.
            await deleteCollectionSequenceDB(collection_id);
            await updateCollectionSequenceDB(sequences, collection_id);
        }

        public Task createTableCollectionSchema(string id, bool isNew)
        {
            return BaseRepository.ExecuteAsync("CREATE TABLE IF NOT EXISTS " + Clct(id, isNew ? "_new" : "") + " (book_id TEXT PRIMARY KEY, order_id INTEGER)");
        }

        /// <summary>
        /// On an update the books already kept for the collection are carried into the new table.
        /// </summary>
        public async Task copyDataToClctNewTable(bool isUpdate)
        {
            if (isUpdate)
            {
                // Creating the main table first keeps the SELECT from failing for a collection
                // that has no table yet. SELECT * lines up because both tables come from the same
                // schema, and OR IGNORE skips rows already present.
                await createTableCollectionSchema(collection_id, false);
                await BaseRepository.ExecuteAsync("INSERT OR IGNORE INTO " + Clct(collection_id, "_new") + " SELECT * FROM " + Clct(collection_id, ""));
            }
        }

        /// <summary>
        /// Adds the books of the given row to this collection's new table, in their order.
        /// </summary>
        public Task copyDataToCollectionBookSelectTable(CollectionDBTable collection)
        {
            // Reads the given row's books but writes into this row's "_new" table. Each book's
            // order_id is its index in the list, so ["x","y"] inserts (x,0) and (y,1). Dapper runs
            // the insert once per element, and a book already present keeps its earlier order.
            return BaseRepository.ExecuteAsync("INSERT OR IGNORE INTO " + Clct(collection_id, "_new") + " (book_id, order_id) VALUES (@book_id, @order_id)",
                new Collections(collection).BookIDList.Select((book_id, order_id) => new { book_id, order_id }).ToList());
        }

        public Task dropExistingTables(string id)
        {
            // Dropping the main table frees the name that renameTableNewToMain needs, since SQLite
            // refuses to rename onto an existing table. Both statements run in one command.
            return BaseRepository.ExecuteAsync("DROP VIEW IF EXISTS " + Clct(id, "_view") + "; DROP TABLE IF EXISTS " + Clct(id, ""));
        }

        public Task renameTableNewToMain(string id, bool isNew)
        {
            return isNew ? BaseRepository.ExecuteAsync("ALTER TABLE " + Clct(id, "_new") + " RENAME TO " + Clct(id, "")) : Task.CompletedTask;
        }

        /// <summary>
        /// The collection's stored books in its order; the order of the collections themselves is
        /// kept by makeCollectionSequenceTable.
        /// </summary>
        public Task createDatabaseViews(string id, List<CollectionSequenceModel> sequences)
        {
            // Uses an inner join, so book ids with no mybooks row are left out of the view.
            return BaseRepository.ExecuteAsync("CREATE VIEW IF NOT EXISTS " + Clct(id, "_view") + " AS SELECT mybooks.* FROM " + Clct(id, "") + " AS clct JOIN mybooks ON mybooks.book_id = clct.book_id ORDER BY clct.order_id");
        }

        /// <summary>
        /// The thumbnail of the collection's first stored book, or an empty stream.
        /// </summary>
        public Stream OpenCollectionAssetsDB()
        {
            using (SQLiteConnection connection = BaseRepository.CreateConnection())
            {
                // An empty book list gives a null id, and a missing row makes ExecuteScalar return
                // null. File.Exists is false for null or for a missing path, so both cases return
                // Stream.Null. The caller owns any opened file stream.
                string path = connection.ExecuteScalar<string>("SELECT thumbnail_path FROM mybooks WHERE book_id = @book_id", new { book_id = new Collections(this).BookIDList.FirstOrDefault() });
                return File.Exists(path) ? File.OpenRead(path) : Stream.Null;
            }
        }

        /// <summary>
        /// Writes the collection's image into the data folder as "collection_" and its id.
        /// </summary>
        public async Task copyCollectionImageFiles(Stream image)
        {
            // The passed stream is disposed here after the copy, and File.Create overwrites any
            // earlier image. A Stream.Null source produces an empty file.
            using (image)
            using (FileStream file = File.Create(Path.Combine(AppPaths.GetDataFolder(), "collection_" + collection_id)))
            {
                await image.CopyToAsync(file);
            }
        }

        // The data the service sends for a collection, one table each, keyed by alrinia_id, the
        // collection's own id.
        public Task deleteCollectionSequenceDB(string id)
        {
            return DeleteRows("collection_sequence", id);
        }

        public Task deleteIndexDB(string id)
        {
            return DeleteRows("collection_index", id);
        }

        public Task deleteBookNameDB(string id)
        {
            return DeleteRows("collection_book_name", id);
        }

        public Task deleteBookTagTableDB(string id)
        {
            return DeleteRows("collection_book_tag", id);
        }

        public Task deleteTaggedDB(string id)
        {
            return DeleteRows("collection_tagged", id);
        }

        public Task updateCollectionSequenceDB(List<CollectionSequenceModel> sequences, string id)
        {
            return BaseRepository.ExecuteAsync("INSERT INTO collection_sequence (alrinia_id, collection_id, sequence_no) VALUES (@id, @CollectionID, @SequenceNo)",
                sequences.Select(sequence => new { id, sequence.CollectionID, sequence.SequenceNo }).ToList());
        }

        public Task updateIndexDB(List<IndexModel> models, string id)
        {
            // Stores only each model's CollectionId, paired with the given id as alrinia_id.
            return InsertRows("collection_index", models.Select(model => model.CollectionId), id);
        }

        public Task updateBookNameDB(List<BookNameModel> models, string id)
        {
            return InsertRows("collection_book_name", models.Select(model => model.CollectionId), id);
        }

        public Task updateBookTagTableDB(List<BookTagModel> models, string id)
        {
            return InsertRows("collection_book_tag", models.Select(model => model.CollectionId), id);
        }

        public Task updateTaggedDB(List<BookTaggedModel> models, string id)
        {
            return InsertRows("collection_tagged", models.Select(model => model.CollectionId), id);
        }

        private static Task DeleteRows(string table, string id)
        {
            return BaseRepository.ExecuteAsync("DELETE FROM " + table + " WHERE alrinia_id = @id", new { id });
        }

        /// <summary>
        /// The table name is concatenated into the SQL, so it must be one of the fixed names the
        /// callers pass. ToList lets Dapper run the insert once per id, and an empty sequence
        /// inserts nothing.
        /// </summary>
        private static Task InsertRows(string table, IEnumerable<int> collectionIds, string id)
        {
            return BaseRepository.ExecuteAsync("INSERT INTO " + table + " (alrinia_id, collection_id) VALUES (@id, @collectionId)",
                collectionIds.Select(collectionId => new { id, collectionId }).ToList());
        }
    }
}
