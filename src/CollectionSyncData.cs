/*
 * Bundles one collection sync step: the rows to store, the rows to delete, the sequence models and
 * an offset, all kept as the constructor receives them without checks.
 */
using System.Collections.Generic;
using valtara.Business.MyCollection.Model;
using valtara.DataAccess.Database.CollectionDB;

internal sealed class CollectionSyncData
{
    public List<CollectionDBTable> CollectionRows;
    public List<CollectionDBTable> DeletedRows;
    public List<CollectionSequenceModel> SequenceModels;
    public int Offset;

    public CollectionSyncData(List<CollectionDBTable> collectionRows, List<CollectionDBTable> deletedRows, List<CollectionSequenceModel> sequenceModels, int offset)
    {
        this.CollectionRows = collectionRows;
        this.DeletedRows = deletedRows;
        this.SequenceModels = sequenceModels;
        this.Offset = offset;
    }
}
