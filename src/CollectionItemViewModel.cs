/*
 * Wraps one collection database row as a bindable item with selection and edit-mode flags. Each
 * setter raises a change notification. The book count is not stored; it is read from the
 * collection store on every get.
 */
using valtara.Business.MyCollection.Model;
using valtara.DataAccess.Database.CollectionDB;

internal sealed class CollectionItemViewModel : ObservableObject
{
    private Collections _collection;
    private bool _selected;
    private bool _isEditMode;
    /// <summary>
    /// The store is fetched once per instance by a field initializer, which runs before the
    /// constructor body assigns Collection and Selected.
    /// </summary>
    private ICollectionStore _collectionStore = ServiceLocator2.GetClipboardService();

    public CollectionItemViewModel(CollectionDBTable collectionTable, bool selected)
    {
        Collection = new Collections(collectionTable);
        Selected = selected;
    }

    public Collections Collection
    {
        get { return _collection; }
        set
        {
            _collection = value;
            RaisePropertyChanged(StringTable.bti(-2033500967));
        }
    }

    public int CollectionCount
    {
        // Queries the store on each read, so the count reflects the store's current book IDs for
        // this collection.
        get { return _collectionStore.GetCollectionBookIds(_collection.CollectionID).Count; }
        set
        {
            // The setter keeps no value. Assigning to it only raises a notification, so that
            // bindings read the getter again.
            RaisePropertyChanged(StringTable.bti(-2033500984));
        }
    }

    public bool Selected
    {
        get { return _selected; }
        set
        {
            _selected = value;
            RaisePropertyChanged(StringTable.bti(-2033500874));
        }
    }

    public bool IsEditMode
    {
        get { return _isEditMode; }
        set
        {
            _isEditMode = value;
            RaisePropertyChanged(StringTable.bti(-2033500889));
        }
    }
}
