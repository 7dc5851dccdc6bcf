/*
 * Turns a stored collection row into the model the service and the shelf use. The comma-separated
 * books column becomes a list of ids, and the row's status becomes a deleted flag.
 */
using System.Collections.Generic;
using System.Linq;
using valtara.DataAccess.Database.CollectionDB;

namespace valtara.Business.MyCollection.Model
{
    /// <summary>
    /// A collection of books as the service and the shelf see it; CollectionDBTable is its row.
    /// </summary>
    public class Collections
    {
        public const int COLLECTION_STATUS_DEFAULT = 0;
        public const int COLLECTION_STATUS_MOVE = 1;
        public const int COLLECTION_STATUS_REMOVE = 2;

        public Collections()
        {
        }

        internal Collections(CollectionDBTable table)
        {
            CollectionID = table.collection_id;
            CollectionName = table.collection_name;
            // An empty or null books column gives an empty list. Otherwise "12,7" gives
            // ["12","7"], keeping duplicates and any spaces around the ids.
            BookIDList = string.IsNullOrEmpty(table.books) ? new List<string>() : table.books.Split(',').ToList();
            EditDate = table.edit_date;
            // Only the remove status (2) counts as deleted; move (1) and default (0) both give 0.
            Deleted = table.status == COLLECTION_STATUS_REMOVE ? 1 : 0;
            SequenceNo = table.order_id;
        }

        public string CollectionID { get; set; }
        public string CollectionName { get; set; }
        public List<string> BookIDList { get; set; }
        public string EditDate { get; set; }
        public int Deleted { get; set; }
        public int SequenceNo { get; set; }
    }
}
