namespace valtara.Business.MyCollection
{
    using DataAccess.Database;
    using DataAccess.WebService.CollectionAPI.Request;
    using Model;
    using System.Linq;

    static class CollectionPropertyHelper
    {
        /// <summary>
        /// The request that sends the service the stored collections, as it sees them, with the
        /// signed-in user's token.
        /// </summary>
        public static UpdateCollectionRequest getLastCollectionUpdates()
        {
            return new UpdateCollectionRequest(ServiceLocator2.GetLogger().GetAccessToken(),
                CollectionDBAccess.GetListCollectionDB().Select(table => new Collections(table)).ToList());
        }
    }
}
