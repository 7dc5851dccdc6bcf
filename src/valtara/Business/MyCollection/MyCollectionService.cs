/*
 * Keeps a local store of book collections in step with a remote sync service, and rebuilds each
 * collection's database tables. A cached list of collection rows is loaded from CollectionDBAccess
 * at construction and reloaded after each insert, removal, rename, book change or reorder. Those
 * edits read fresh rows, change them in memory and write them back through UpdateCollectionTables.
 * Downloaded updates for the selected collection replace the stored sequence, index, book name,
 * tag and tagged data, and Save then rebuilds the tables and views. A pending-update flag and the
 * last sync data are held here for callers to read back.
 */
using FluentResults;
using valtara.DataAccess.Database;
using valtara.DataAccess.Database.CollectionDB;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using static Dapper.SqlMapper;
using valtara.Business.MyCollection.Model;


namespace valtara.Business.MyCollection
{
    internal sealed class MyCollectionService : ICollectionStore
    {
        private IUserProfileService _userProfileService;
        private readonly CollectionSyncService _collectionSyncService;
        /// <summary>
        /// Cached rows used by LoadAsync, Delete() and Clear; between reloads it can lag behind the
        /// database.
        /// </summary>
        private List<CollectionDBTable> _list_CollectionDBTable;
        /// <summary>
        /// Set from outside through Save(bool) and cleared here only after a successful download in
        /// updateCollectionDBFromNio.
        /// </summary>
        private bool isUpdatable = false;
        private CollectionSyncData _collectionSyncData;



        public MyCollectionService()
        {
            this._collectionSyncService = new CollectionSyncService();
            // The database is read synchronously while the object is built, so the cache is filled
            // before any other method runs.
            this._list_CollectionDBTable = GetCollections();


        }


        public bool IsUpdatable
        {
            get { return isUpdatable; }
            set { isUpdatable = value; }
        }

        public CollectionSyncData SyncData
        {
            get { return _collectionSyncData; }
            set { _collectionSyncData = value; }
        }



        public List<CollectionDBTable> GetCollections()
        {
            return CollectionDBAccess.GetListCollectionDB();

        }



        /// <summary>
        /// Rebuilds the tables of every cached collection from each table's own stored sequences,
        /// because Save gets a null sequence list.
        /// </summary>
        public async Task LoadAsync()
        {
            if (this._list_CollectionDBTable.Count > 0)
            {
                await Save(this._list_CollectionDBTable, null, false);
            }

        }


        public List<string> GetCollectionBookIds(string AlriniaID)
        {
            return CollectionDBAccess.GetListBookTagIDs(AlriniaID);
        }







        /// <summary>
        /// The cache is reloaded first so the download and the rebuild both work on the rows as
        /// they are now in the database.
        /// </summary>
        public async Task updateCollectionDBFromNio(MyCollectionDataModel CurrentSelectedCollection)
        {


            _list_CollectionDBTable = GetCollections();
            bool resultcompare = await this.downloadCollectionUpdate(_list_CollectionDBTable, CurrentSelectedCollection);

            // On a failed download nothing is rebuilt and the pending flag stays set, so a later
            // call can retry.
            if (resultcompare == true)
            {
                await Save(_list_CollectionDBTable, null, true);

                isUpdatable = false;
            }


        }




        public async Task<Result<MyCollectionDataModel>> FindCollectionAsync(string mcode, string email)
        {

            return await _collectionSyncService.getCollection(mcode, email);



        }

        /// <summary>
        /// Does the same rebuild as LoadAsync but skips its empty-list check.
        /// </summary>
        public async Task Delete()
        {
            await Save(_list_CollectionDBTable, null, false);

        }



        /// <summary>
        /// Returns false only when the sync call fails; once the download succeeds, all stored data
        /// is replaced and true is returned.
        /// </summary>
        private async Task<bool> downloadCollectionUpdate(List<CollectionDBTable> list_CollectionDBTable, MyCollectionDataModel myCollectionDataModel)
        {



            Result<UpdateCollectionsData> result = await _collectionSyncService.updateCollections(CollectionPropertyHelper.getLastCollectionUpdates());
            if (result.IsFailed)
            {
                return false;
            }

            // The four downloaded lists are each copied and then cut down to the rows whose
            // CollectionId equals the selected collection's id.
            List<IndexModel> list_IndexModel = result.Value.blocks.ToList();
            List<BookNameModel> list_BookNameModel = result.Value.bookList.ToList();
            List<BookTagModel> list_BookTagModel = result.Value.tagList.ToList();
            List<BookTaggedModel> list_BookTaggedModel = result.Value.tagged.ToList();


            // Sequence rows carry the id as a string, so the selected id is turned into text for
            // the compare; for id 7 only rows with CollectionID "7" are kept.
            List<CollectionSequenceModel> list_CollectionSequenceModel =
              result.Value.collectionSequence.Where(item => item.CollectionID == myCollectionDataModel.CollectionId.ToString()).ToList();


            List<IndexModel> list_IndexModelTemp = new List<IndexModel>();

            foreach (var item in list_IndexModel)
            {
                if (item.CollectionId == myCollectionDataModel.CollectionId)
                {
                    list_IndexModelTemp.Add(item);
                }
            }

            List<BookNameModel> list_BookNameModelTemp = new List<BookNameModel>();

            foreach (var item in list_BookNameModel)
            {
                if (item.CollectionId == myCollectionDataModel.CollectionId)
                {
                    list_BookNameModelTemp.Add(item);
                }
            }



            List<BookTagModel> list_BookTagModelTemp = new List<BookTagModel>();

            foreach (var item in list_BookTagModel)
            {
                if (item.CollectionId == myCollectionDataModel.CollectionId)
                {
                    list_BookTagModelTemp.Add(item);
                }
            }

            List<BookTaggedModel> list_BookTaggedModelTemps = new List<BookTaggedModel>();

            foreach (var item in list_BookTaggedModel)
            {
                if (item.CollectionId == myCollectionDataModel.CollectionId)
                {
                    list_BookTaggedModelTemps.Add(item);
                }
            }

            // Every delete for every table finishes before any write starts, so the writes below
            // fill empty tables.
            foreach (CollectionDBTable collectionDBTable in list_CollectionDBTable)
            {
                await collectionDBTable.deleteCollectionSequenceDB(collectionDBTable.collection_id);
                await collectionDBTable.deleteIndexDB(collectionDBTable.collection_id);
                await collectionDBTable.deleteBookNameDB(collectionDBTable.collection_id);
                await collectionDBTable.deleteBookTagTableDB(collectionDBTable.collection_id);
                await collectionDBTable.deleteTaggedDB(collectionDBTable.collection_id);

            }











            // The same filtered lists are passed for each table, together with that table's
            // collection_id.
            foreach (CollectionDBTable collectionDBTable in list_CollectionDBTable)
            {

                await collectionDBTable.updateCollectionSequenceDB(list_CollectionSequenceModel, collectionDBTable.collection_id);


                await collectionDBTable.updateIndexDB(list_IndexModelTemp, collectionDBTable.collection_id);

                await collectionDBTable.updateBookNameDB(list_BookNameModelTemp, collectionDBTable.collection_id);
                await collectionDBTable.updateBookTagTableDB(list_BookTagModelTemp, collectionDBTable.collection_id);
                await collectionDBTable.updateTaggedDB(list_BookTaggedModelTemps, collectionDBTable.collection_id);
            }





            return true;
        }


        /// <summary>
        /// When the sequence list is null, each table's own stored sequences are used; when it is
        /// given, that one list is used for every table.
        /// </summary>
        public async Task Save(List<CollectionDBTable> list_CollectionDBTable, List<CollectionSequenceModel> list_CollectionSequenceModel, bool isupdate)
        {
            // The rows are kept as given first, so a version picked in a conflict is the one stored.
            await _collectionSyncService.UpdateCollectionTables(list_CollectionDBTable);
            foreach (CollectionDBTable collectionDBTable in list_CollectionDBTable)
            {
                // The chosen list feeds both the sequence table and the views built at the end, so
                // both use the same order.
                List<CollectionSequenceModel> tableSequences = list_CollectionSequenceModel ?? await collectionDBTable.GetCollectionSequenceDB();


                await collectionDBTable.makeCollectionSequenceTable(tableSequences);

                // The data is copied into the new tables before the old ones are dropped and the
                // new ones renamed, so the old data is still in place until the new copy is
                // filled.
                await collectionDBTable.createTableCollectionSchema(collectionDBTable.collection_id, true);
                await collectionDBTable.copyDataToClctNewTable(isupdate);
                await collectionDBTable.copyDataToCollectionBookSelectTable(collectionDBTable);
                await collectionDBTable.dropExistingTables(collectionDBTable.collection_id);
                await collectionDBTable.renameTableNewToMain(collectionDBTable.collection_id, true);
                await collectionDBTable.createDatabaseViews(collectionDBTable.collection_id, tableSequences);




            }

        }


        /// <summary>
        /// Copies the image files of each collection out of its assets stream.
        /// </summary>
        public async Task Clear()
        {

            // The check is made on the cache before it is reloaded, so an empty cache means
            // nothing is copied even if the database has rows by now.
            if (this._list_CollectionDBTable.Count > 0)
            {
                _list_CollectionDBTable = GetCollections();

                foreach (CollectionDBTable collectionDBTable in _list_CollectionDBTable)
                {

                    Stream fs = collectionDBTable.OpenCollectionAssetsDB();
                    await collectionDBTable.copyCollectionImageFiles(fs);

                }
            }





        }

        public async Task SaveCollectionData(MyCollectionDataModel myCollectionDataModel)
        {
            int collectionId = myCollectionDataModel.CollectionId;
            // Only the collection id is passed on; the rest of the model is not used here.
            await _collectionSyncService.SaveCollection(collectionId);
        }


        public async Task Delete(string alriniaID)
        {
            // The cache is reloaded after the removal so the removed collection no longer appears
            // in it.
            await _collectionSyncService.removeCollection(alriniaID);
            _list_CollectionDBTable = GetCollections();
        }

        public object GetStartupNotice()
        {
            return SyncData;
        }

        public bool HasPendingChanges()
        {
            return IsUpdatable;
        }

        /// <summary>
        /// Sets the pending-update flag that HasPendingChanges reports.
        /// </summary>
        public void Save(bool value)
        {
            IsUpdatable = value;
        }

        /// <summary>
        /// Stores the sync data that GetStartupNotice returns.
        /// </summary>
        public void Save(CollectionSyncData data)
        {
            SyncData = data;
        }

        /// <summary>
        /// A new, empty collection of the signed-in user, placed after the others.
        /// </summary>
        public async Task Save(string name)
        {
            // The new sequence number is the current count plus one; with 3 collections stored the
            // new one gets 4.
            await _collectionSyncService.InsertCollectionAsync(new CollectionDBTable(new Collections { CollectionName = name, SequenceNo = GetCollections().Count + 1 }));
            _list_CollectionDBTable = GetCollections();
        }

        public async Task Save(string collectionId, string name)
        {
            await UpdateCollection(collectionId, collection => collection.collection_name = name);
        }

        public async Task Save(string collectionId, List<string> bookIds)
        {
            // Union keeps the existing ids first and drops duplicates; "a,b" with [b, c] becomes
            // "a,b,c".
            await UpdateCollection(collectionId, collection => collection.books = string.Join(",", new Collections(collection).BookIDList.Union(bookIds)));
        }

        public async Task Delete(string collectionId, List<string> bookIds)
        {
            // Except also removes repeats in the existing list; "a,b,a" without [b] becomes "a".
            await UpdateCollection(collectionId, collection => collection.books = string.Join(",", new Collections(collection).BookIDList.Except(bookIds)));
        }

        /// <summary>
        /// Keeps the collections in the order of the menu.
        /// </summary>
        public async Task Save(List<CollectionItemViewModel> items)
        {
            List<CollectionDBTable> collections = GetCollections();
            foreach (CollectionDBTable collection in collections)
            {
                // Positions are 1-based; the third menu item gets 3, and a collection missing from
                // the menu gets 0 because FindIndex returns -1.
                collection.order_id = items.FindIndex(item => item.Collection.CollectionID == collection.collection_id) + 1;
            }
            await _collectionSyncService.UpdateCollectionTables(collections);
            _list_CollectionDBTable = GetCollections();
        }

        private async Task UpdateCollection(string collectionId, Action<CollectionDBTable> change)
        {
            // Every row with a matching id is changed; when none match, an empty list is passed on
            // to UpdateCollectionTables.
            List<CollectionDBTable> collections = GetCollections().FindAll(collection => collection.collection_id == collectionId);
            collections.ForEach(change);
            await _collectionSyncService.UpdateCollectionTables(collections);
            _list_CollectionDBTable = GetCollections();
        }



    }
}
