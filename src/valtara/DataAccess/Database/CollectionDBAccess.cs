namespace valtara.DataAccess.Database
{
    using Business.MyCollection.Model;
    using CollectionDB;
    using Dapper;
    using System.Collections.Generic;

    /// <summary>
    /// The stored collections, as MyCollectionService reads them.
    /// </summary>
    static class CollectionDBAccess
    {
        public static List<CollectionDBTable> GetListCollectionDB()
        {
            return new CollectionSyncService().GetCollectionTables();
        }

        /// <summary>
        /// The book ids of one collection; none when no collection has this id. The all-books id
        /// (the shelf's first) gives every book the signed-in user has in the local store.
        /// </summary>
        public static List<string> GetListBookTagIDs(string alriniaId)
        {
            if (alriniaId == StringTable.Get(-2033478618))
            {
                using (var connection = BaseRepository.CreateConnection())
                {
                    return connection.Query<string>("SELECT book_id FROM mybooks WHERE user_name = @user_name",
                        new { user_name = ServiceLocator2.GetLogger().GetCurrentUser().UserName }).AsList();
                }
            }
            CollectionDBTable collection = GetListCollectionDB().Find(table => table.collection_id == alriniaId);
            return collection == null ? new List<string>() : new Collections(collection).BookIDList;
        }
    }
}
