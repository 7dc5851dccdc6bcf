namespace valtara.DataAccess.Database.CollectionDB
{
    using Business.MyCollection.Model;
    using Dapper.Contrib.Extensions;

    /// <summary>
    /// One user's collection row; the column names must match the "collections" table for
    /// Dapper.Contrib.
    /// </summary>
    [Table("collections")]
    class CollectionDBTable
    {
        /// <summary>
        /// The field initializer runs before the constructor body, so the service is looked up on
        /// every instance, including rows that Dapper materializes.
        /// </summary>
        private IUserProfileService userManager = ServiceLocator2.GetLogger();

        public CollectionDBTable(Collections collection)
        {
            this.collection_id = collection.CollectionID;
            // The row is tagged with whoever is logged in at that moment, not taken from the
            // collection.
            this.user_name = this.userManager.GetCurrentLoggedInUser().UserName;
            this.collection_name = collection.CollectionName;
            this.server_collection_id = collection.CollectionID;
            // Book ids are stored comma-joined, e.g. ["12","34"] becomes "12,34"; a null list is
            // stored as "".
            this.books = collection.BookIDList == null ? string.Empty : string.Join(",", collection.BookIDList.ToArray());
            this.edit_date = collection.EditDate;
            // Any Deleted value other than 1 maps to the default status.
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
    }
}
