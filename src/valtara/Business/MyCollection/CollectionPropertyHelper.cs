/*
 * Builds the update request that reports the locally stored collections and their order to the
 * service. Every stored row is read once through CollectionDBAccess and turned into two matching
 * arrays.
 */
namespace valtara.Business.MyCollection
{
    using DataAccess.Database;
    using DataAccess.Database.CollectionDB;
    using DataAccess.WebService.CollectionAPI.Request;
    using Model;
    using System.Collections.Generic;
    using System.Linq;

    static class CollectionPropertyHelper
    {
        /// <summary>
        /// The request that sends the service the stored collections, as blocks in their order, with
        /// the signed-in user's token.
        /// </summary>
        public static UpdateCollectionRequest getLastCollectionUpdates()
        {
            // Read once and used for both arrays, so blocks and collectionSequence hold the same
            // rows in the same order.
            List<CollectionDBTable> collections = CollectionDBAccess.GetListCollectionDB();
            // int.Parse throws a FormatException on a collection id that is not a whole number.
            // The book, tag and tagged lists go as empty arrays rather than null, so only ids and
            // order are sent.
            return new UpdateCollectionRequest(ServiceLocator2.GetLogger().GetAccessToken(), new UpdateCollectionsData
            {
                blocks = collections.Select(table => new IndexModel { CollectionId = int.Parse(table.collection_id) }).ToArray(),
                bookList = new BookNameModel[0],
                tagList = new BookTagModel[0],
                tagged = new BookTaggedModel[0],
                collectionSequence = collections.Select(table => new CollectionSequenceModel { CollectionID = table.collection_id, SequenceNo = table.order_id }).ToArray()
            });
        }
    }
}
