namespace valtara.DataAccess.Database
{
    using Business.MyCollection.Model;
    using CollectionDB;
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
        /// The book ids of one collection; none when no collection has this id.
        /// </summary>
        public static List<string> GetListBookTagIDs(string alriniaId)
        {
            CollectionDBTable collection = GetListCollectionDB().Find(table => table.collection_id == alriniaId);
            return collection == null ? new List<string>() : new Collections(collection).BookIDList;
        }
    }
}
