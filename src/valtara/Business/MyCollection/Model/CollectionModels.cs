using valtara.DataAccess.WebService;

namespace valtara.Business.MyCollection.Model
{
    /// <summary>
    /// The place of a collection in the user's order.
    /// </summary>
    public class CollectionSequenceModel
    {
        public string CollectionID { get; set; }
        public int SequenceNo { get; set; }
    }

    /// <summary>
    /// Pairs the id a collection got on this machine with the id the service gave it.
    /// </summary>
    public class MatchCreateCollectionModel
    {
        public string ClientCollectionID { get; set; }
        public string CollectionID { get; set; }
    }

    /// <summary>
    /// The service's answer to a collection sync: the collection it refers to and how the call went.
    /// </summary>
    public class MyCollectionDataModel
    {
        public int CollectionId { get; set; }
        public ResponseStatus Status { get; set; }
    }

    /// <summary>
    /// The changes to the collections that the service sends back on an update.
    /// </summary>
    public class UpdateCollectionsData
    {
        public IndexModel[] blocks { get; set; }
        public BookNameModel[] bookList { get; set; }
        public BookTagModel[] tagList { get; set; }
        public BookTaggedModel[] tagged { get; set; }
        public CollectionSequenceModel[] collectionSequence { get; set; }
    }

    public class IndexModel
    {
        public int CollectionId { get; set; }
    }

    public class BookNameModel
    {
        public int CollectionId { get; set; }
    }

    public class BookTagModel
    {
        public int CollectionId { get; set; }
    }

    public class BookTaggedModel
    {
        public int CollectionId { get; set; }
    }
}
