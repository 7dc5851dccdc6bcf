/*
 * Contract for the user's book collections held as CollectionDBTable rows. It reads collections
 * and their book ids, loads them, and checks for pending changes. Its Save and Delete overloads
 * differ only by the key, names or lists they take, so the argument types pick which one runs.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using valtara.Business.MyCollection.Model;
using valtara.DataAccess.Database.CollectionDB;

internal interface ICollectionStore
{
    List<CollectionDBTable> GetCollections();

    List<string> GetCollectionBookIds(string collectionId);

    Task LoadAsync();

    object GetStartupNotice();

    bool HasPendingChanges();

    void Save(bool value);

    void Save(CollectionSyncData data);

    Task Delete();

    Task Clear();

    Task Save(List<CollectionDBTable> collections, List<CollectionSequenceModel> sequences, bool flag);

    Task Delete(string key);

    Task Save(List<CollectionItemViewModel> items);

    Task Save(string key, List<string> values);

    Task Delete(string key, List<string> values);

    Task Save(string name);

    Task Save(string collectionId, string name);
}
