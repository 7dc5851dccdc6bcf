/*
 * StoreViewModel backs a sidebar of three menu entries, the current user's name and picture, and
 * the list of collections shown under the second entry. Services come from ServiceLocator2 in
 * field initializers, so they exist before the constructor body runs. Items[1] is always taken to
 * be the collection menu, which holds only because of the order the constructor builds Items in.
 * LoadCollectionsAsync is async void and is not awaited by the constructor, UpdateCollectionAsync
 * or DeleteCollectionAsync, so when the store must load from scratch the list fills in after those
 * calls return.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Collections.Generic;
using valtara.DataAccess.Database.CollectionDB;

sealed class StoreViewModel : ObservableObject
{
    string Username_Field;
    string Thumbnail_Field;
    string BookStoreTitle_Field;
    bool IsHideBookStore_Field;
    ObservableCollection<FilterMenuItem> Items_Field;
    public bool IsEditMode;
    IUserProfileService _UserControl_IUserProfileService = ServiceLocator2.GetLogger();
    IBookStore _UserControl_IBookStore = ServiceLocator2.GetDataService();
    ICollectionStore _UserControl_ICollectionStore = ServiceLocator2.GetClipboardService();
    /// <summary>
    /// Holds the all-books shelf id until a loaded collection or the empty-list marker replaces it.
    /// </summary>
    public string SelectedCollectionId = CurrentSidebarMenuMode.ModeIonic;

    public StoreViewModel()
    {
        List<FilterMenuItem> arraySidebarMenuItemModel = new List<FilterMenuItem>
        {
            new FilterMenuItem(true, StringExtensions.Localize("Book store"), new List<CollectionItemViewModel>()),
            new FilterMenuItem(false, StringExtensions.Localize("Your Collections"), new List<CollectionItemViewModel>()),
            new FilterMenuItem(false, StringExtensions.Localize("Offline books"), new List<CollectionItemViewModel>())
        };

        Items = new ObservableCollection<FilterMenuItem>(arraySidebarMenuItemModel);
        BookStoreTitle = StringExtensions.Localize("Warm Welcome");
        // The book store is hidden whenever AppHelpers.IsUpToDate returns false.
        IsHideBookStore = !AppHelpers.IsUpToDate();

        LoadUserProfile();
        LoadCollectionsAsync();
    }

    public string Username
    {
        get => Username_Field;
        set
        {
            if (Username_Field == value)
                return;
            Username_Field = value;
            RaisePropertyChanged("Username");
        }
    }

    public string Thumbnail
    {
        get => Thumbnail_Field;
        set
        {
            if (Thumbnail_Field == value)
                return;
            Thumbnail_Field = value;
            RaisePropertyChanged("Thumbnail");
        }
    }

    public string BookStoreTitle
    {
        get => BookStoreTitle_Field;
        set
        {
            if (BookStoreTitle_Field == value)
                return;
            BookStoreTitle_Field = value;
            RaisePropertyChanged("BookStoreTitle");
        }
    }

    /// <summary>
    /// Unlike the other properties, this setter raises PropertyChanged even when the value is
    /// unchanged.
    /// </summary>
    public bool IsHideBookStore
    {
        get => IsHideBookStore_Field;
        set
        {
            IsHideBookStore_Field = value;
            RaisePropertyChanged("IsHideBookStore");
        }
    }

    public ObservableCollection<FilterMenuItem> Items
    {
        get => Items_Field;
        // Replacing Items raises no change notification.
        set => Items_Field = value;
    }

    public void LoadUserProfile()
    {
        var data = _UserControl_IUserProfileService.GetCurrentUser();
        Username = data.UserName;
        Thumbnail = "pack://application:,,,/style/assets/image/user-default.png";
    }

    public async void LoadCollectionsAsync()
    {
        // A null list means the store has not loaded yet; it is loaded once and read again, and a
        // second null makes the foreach throw.
        List<CollectionDBTable> arrayCollection = _UserControl_ICollectionStore.GetCollections();

        if (arrayCollection == null)
        {
            await _UserControl_ICollectionStore.LoadAsync();
            arrayCollection = _UserControl_ICollectionStore.GetCollections();
        }

        var collectionItems = new List<CollectionItemViewModel>();
        foreach (var models in arrayCollection)
        {
            var collectionItem = new CollectionItemViewModel(models, false);
            // Each new item takes the current edit mode, so reloading while editing keeps items
            // editable.
            collectionItem.IsEditMode = IsEditMode;
            collectionItems.Add(collectionItem);
        }

        var collectionMenu = Items[1];
        if (collectionItems.Count > 0)
        {
            // The first collection is selected by default and its id becomes the current
            // selection.
            collectionItems[0].Selected = true;
            SelectedCollectionId = collectionItems[0].Collection.CollectionID;
            collectionMenu.IsEnableManageButton = true;
        }
        else
        {
            // With no collections, this marker string stands for the selection and edit mode is
            // switched off.
            SelectedCollectionId = "0 Collection";

            collectionMenu.IsEnableManageButton = false;
            collectionMenu.IsEnabledCreateButton = true;
            IsEditMode = false;
            collectionMenu.RaisePropertyChanged("FilterCollection");
        }

        // The list is assigned after the first item is marked selected, so the menu receives it
        // with the selection already set.
        Items[1].FilterCollectionMenu = collectionItems;
        _UserControl_ICollectionStore.Save(true);
    }

    public bool SelectCategory(FilterMenuItem menuItemModel)
    {
        // Returns false when the item is already selected; otherwise items are matched by Title,
        // so two entries sharing a title would both be selected.
        if (menuItemModel.Selected) return false;

        foreach (var item in Items)
        {
            if (item.Title.Equals(menuItemModel.Title))
                item.Selected = true;
            else
                item.Selected = false;
        }

        return true;
    }

    public async void UpdateCollectionAsync(string value)
    {
        await _UserControl_ICollectionStore.Save(value);
        LoadCollectionsAsync();
    }

    public async Task DeleteCollectionAsync(string value)
    {
        await _UserControl_ICollectionStore.Delete(value);
        // When the store has to load, the reload reaches its await and returns, so this
        // notification fires before the new list is assigned.
        LoadCollectionsAsync();
        Items[1].RaisePropertyChanged("FilterCollection");
    }

    public void ToggleEditMode()
    {
        IsEditMode = !IsEditMode;
        // The create button stays disabled for as long as edit mode is on.
        Items[1].IsEnabledCreateButton = !IsEditMode;

        foreach (var getFilterCollection in Items[1].FilterCollectionMenu)
        {
            // Null entries are skipped, and a notification is raised once per non-null item.
            if (getFilterCollection == null) continue;
            getFilterCollection.IsEditMode = IsEditMode;
            Items[1].RaisePropertyChanged("FilterCollection");
        }

        // The store is cleared only when leaving edit mode, not when entering it.
        if (!IsEditMode)
            _UserControl_ICollectionStore.Clear();
    }
}

/// <summary>
/// The sidebar's selection; ModeIonic is the all-books shelf, the default collection id the shelf
/// and the main page start from.
/// </summary>
internal static class CurrentSidebarMenuMode
{
    /// <summary>
    /// Read once by the static initializer; each StoreViewModel copies it into SelectedCollectionId
    /// when constructed.
    /// </summary>
    public static string ModeIonic = StringTable.Get(-2033478618);
}
