/*
 * Backs a WPF book shelf. It loads books from the book store, narrows them to the current
 * collection, and groups them into shelf items: one item per series, per subscription, or per
 * standalone book. Search, filters and a series drill-down each rebuild the list the view shows.
 * The constructor must run settings setup before loading, because grouping reads ShelfMode and the
 * title header reads filterKey. Selection works on whichever list is active, series or filtered.
 * The menu handlers change collection membership, then reload, leave manage mode and invoke
 * RefreshRequested.
 */
using App.Ui;
using FluentResults;
using Microsoft.Web.WebView2.Wpf;
using valtara.Business.Consent;
using valtara.Business.MyBook;
using valtara.Business.MyBook.Model;
using valtara.CustomView.EmptyView;
using valtara.DataAccess.Database.CollectionDB;
using Microsoft.Toolkit.Wpf.UI.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

/// <summary>
/// Passes itself as IBookShelfHost to the sync worker and download monitors, so they can call back
/// into this instance.
/// </summary>
internal sealed class ShelfViewModel : ObservableObject, IBookShelfHost
{
  private IUserProfileService userProfileService;
  private IBookStore bookStore;
  private ICollectionStore collectionStore;
  private BookCacheService bookCacheService;
  private IConsentService consentService;
  /// <summary>
  /// Keyed by book ID. SaveSelectionAsync only sets existing entries to false and never adds keys.
  /// </summary>
  public System.Collections.Generic.Dictionary<string, bool> bookSelection;
  /// <summary>
  /// Invoked with no null check after every collection change and successful delete, so it must be
  /// assigned before those handlers run.
  /// </summary>
  public StatusCallback RefreshRequested;
  private string currentCollectionId;
  /// <summary>
  /// Holds the text ApplySearch last acted on, so an unchanged search returns early instead of
  /// rebuilding the list.
  /// </summary>
  private string lastSearchText;
  private string searchText;
  private ObservableCollection<valtara.Business.MyBook.Model.Book> bookList;
  private ObservableCollection<ShelfItemViewModel> items;
  private ObservableCollection<ShelfItemViewModel> filteredItems;
  private ObservableCollection<ShelfItemViewModel> seriesItems;
  /// <summary>
  /// Its meaning depends on the last rebuild: book count after grouping, per-book item count after
  /// search or series drill-down, and summed Books counts after a filter.
  /// </summary>
  public int itemCount;
  private string titleHeader;
  public string filterKey;
  /// <summary>
  /// Holds the raw sort key; SortBookByTitle holds its localized text.
  /// </summary>
  private string sortBookBy;
  public string filterDisplay;
  private bool isFilterActive;
  private string shelfModeTitle;
  private string shelfMode;
  private string sortBookByTitle;
  private bool isManageBook;
  private bool isSeriesMode;
  /// <summary>
  /// Whether every item in the active list is selected; it drives SelectedAllTitle and, through
  /// ApplySelectionToAll, HaveSelectedBook.
  /// </summary>
  private bool isAllSelected;
  private string selectedAllTitle;
  private bool haveSelectedBook;
  private EmptyGridModel emptyModel;
  public bool isShowLoading2;
  private ICommand searchCommand;
  private ICommand clearSearchCommand;

  public ShelfViewModel(string collectionId)
  {
    this.userProfileService = ServiceLocator2.GetLogger();
    this.bookStore = ServiceLocator2.GetDataService();
    this.collectionStore = ServiceLocator2.GetClipboardService();
    this.bookCacheService = ServiceLocator2.GetLocalStorage();
    this.consentService = ServiceLocator2.GetNotificationService();
    this.bookSelection = new System.Collections.Generic.Dictionary<string, bool>();
    // The backing field is preset before the property is assigned. The setter's equality check
    // then returns early when collectionId matches this value.
    this.currentCollectionId = StringTable.Get(-2033478618);
    this.CurrentCollectionID = collectionId;
    this.bookSelection.Clear();
    // Order matters here. InitializeSettings sets filterKey and ShelfMode, which LoadBooks needs:
    // CreateItems copies ShelfMode, and UpdateTitleHeader calls filterKey.Equals, so a null key
    // would fail.
    this.InitializeSettings();
    this.LoadBooks();
    this.SearchCommand = new RelayCommand(this.ApplySearch);
    this.ClearSearchCommand = new RelayCommand(this.ClearSearch);
    this.LoadShelf();
  }

  public string CurrentCollectionID
  {
    get
    {
      return this.currentCollectionId;
    }
    set
    {
      if (this.currentCollectionId == value)
      {
        return;
      }

      this.currentCollectionId = value;
    }
  }

  public string SearchText
  {
    get
    {
      return this.searchText;
    }
    set
    {
      if (this.searchText == value)
      {
        return;
      }

      // Every change runs ApplySearch at once, so typing filters as it goes. ApplySearch compares
      // against lastSearchText to skip repeats.
      this.searchText = value;
      this.RaisePropertyChanged(StringTable.Get(-2033458880));
      this.ApplySearch();
    }
  }

  public ObservableCollection<valtara.Business.MyBook.Model.Book> BookList
  {
    get
    {
      return this.bookList;
    }
    set
    {
      this.bookList = value;
    }
  }

  public ObservableCollection<ShelfItemViewModel> Items
  {
    get
    {
      return this.items;
    }
    set
    {
      if (ReferenceEquals(this.items, value))
      {
        return;
      }

      // Assigning a different collection regroups. Grouping reads BookList, not this collection,
      // so BookList must already hold the books.
      this.items = value;
      this.GroupBooksIntoItems();
    }
  }

  public ObservableCollection<ShelfItemViewModel> FilteredItems
  {
    get
    {
      return this.filteredItems;
    }
    set
    {
      if (ReferenceEquals(this.filteredItems, value))
      {
        return;
      }

      // The empty-state model is updated before the change is raised, so the view sees both
      // together.
      this.filteredItems = value;
      this.UpdateEmptyModel();
      this.RaisePropertyChanged(StringTable.Get(-2033458765));
    }
  }

  public ObservableCollection<ShelfItemViewModel> SeriesItems
  {
    get
    {
      return this.seriesItems;
    }
    set
    {
      if (ReferenceEquals(this.seriesItems, value))
      {
        return;
      }

      this.seriesItems = value;
      this.RaisePropertyChanged(StringTable.Get(-2033458785));
    }
  }

  public string TitleHeader
  {
    get
    {
      return this.titleHeader;
    }
    set
    {
      if (this.titleHeader == value)
      {
        return;
      }

      this.titleHeader = value;
      this.RaisePropertyChanged(StringTable.Get(-2033458807));
    }
  }

  public bool IsFilterActive
  {
    get
    {
      return this.isFilterActive;
    }
    set
    {
      if (this.isFilterActive == value)
      {
        return;
      }

      this.isFilterActive = value;
      this.RaisePropertyChanged(StringTable.Get(-2033458693));
    }
  }

  public string ShelfModeTitle
  {
    get
    {
      return this.shelfModeTitle;
    }
    set
    {
      if (this.shelfModeTitle == value)
      {
        return;
      }

      this.shelfModeTitle = value;
      this.RaisePropertyChanged(StringTable.Get(-2033458714));
    }
  }

  public string ShelfMode
  {
    get
    {
      return this.shelfMode;
    }
    set
    {
      if (this.shelfMode == value)
      {
        return;
      }

      this.shelfMode = value;
      this.RaisePropertyChanged(StringTable.Get(-2033458739));
    }
  }

  public string SortBookByTitle
  {
    get
    {
      return this.sortBookByTitle;
    }
    set
    {
      if (this.sortBookByTitle == value)
      {
        return;
      }

      this.sortBookByTitle = value;
      this.RaisePropertyChanged(StringTable.Get(-2033458627));
    }
  }

  public bool IsManageBook
  {
    get
    {
      return this.isManageBook;
    }
    set
    {
      if (this.isManageBook == value)
      {
        return;
      }

      this.isManageBook = value;
      this.RaisePropertyChanged(StringTable.Get(-2033457959));
    }
  }

  public bool IsSeriesMode
  {
    get
    {
      return this.isSeriesMode;
    }
    set
    {
      if (this.isSeriesMode == value)
      {
        return;
      }

      this.isSeriesMode = value;
      this.RaisePropertyChanged(StringTable.Get(-2033458645));
    }
  }

  public string SelectedAllTitle
  {
    get
    {
      return this.selectedAllTitle;
    }
    set
    {
      if (this.selectedAllTitle == value)
      {
        return;
      }

      this.selectedAllTitle = value;
      this.RaisePropertyChanged(StringTable.Get(-2033458668));
    }
  }

  public bool HaveSelectedBook
  {
    get
    {
      return this.haveSelectedBook;
    }
    set
    {
      if (this.haveSelectedBook == value)
      {
        return;
      }

      this.haveSelectedBook = value;
      this.RaisePropertyChanged(StringTable.Get(-2033458563));
    }
  }

  public EmptyGridModel EmptyModel
  {
    get
    {
      return this.emptyModel;
    }
    set
    {
      // Raises the change on every assignment, including null, which UpdateEmptyModel uses to hide
      // the empty view.
      this.emptyModel = value;
      this.RaisePropertyChanged(StringTable.Get(-2033458582));
    }
  }

  public bool isShowLoading
  {
    get
    {
      return this.isShowLoading2;
    }
    set
    {
      this.isShowLoading2 = value;
      this.RaisePropertyChanged(StringTable.Get(-2033458603));
    }
  }

  public string SearchPlaceHolderText
  {
    get
    {
      return StringExtensions.Localize(StringTable.Get(-2033473407));
    }
  }

  public ICommand SearchCommand
  {
    get
    {
      return this.searchCommand;
    }
    set
    {
      this.searchCommand = value;
    }
  }

  public ICommand ClearSearchCommand
  {
    get
    {
      return this.clearSearchCommand;
    }
    set
    {
      this.clearSearchCommand = value;
    }
  }

  /// <summary>
  /// Creates a new BookSyncWorker with this view model as its host on every call.
  /// </summary>
  public void LoadShelf()
  {
    BookSyncWorker worker = new BookSyncWorker(this);
    worker.StartWorker();
  }

  private void InitializeSettings()
  {
    // The filter always starts at All. Sort and shelf mode come from the current user profile and
    // fall back to defaults when empty. Both setters save the value back, so a default gets
    // persisted.
    this.SetFilterKey(FilterKeys.All);
    if (string.IsNullOrEmpty(this.userProfileService.GetCurrentUser().SortBookBy))
    {
      this.SetSortBookBy(StringConstants.Setting1);
    }
    else
    {
      this.SetSortBookBy(this.userProfileService.GetCurrentUser().SortBookBy);
    }

    if (string.IsNullOrEmpty(this.userProfileService.GetCurrentUser().ShelfMode))
    {
      this.SetShelfMode(ConfigValues.FirstValue);
      return;
    }

    this.SetShelfMode(this.userProfileService.GetCurrentUser().ShelfMode);
  }

  public void LoadBooks()
  {
    // Items is built with one item per book, all marked selected. Assigning Items triggers
    // GroupBooksIntoItems, which narrows BookList and rebuilds FilteredItems with grouped items.
    ObservableCollection<valtara.Business.MyBook.Model.Book> books = new ObservableCollection<valtara.Business.MyBook.Model.Book>(this.bookStore.GetBooks()) ?? new ObservableCollection<valtara.Business.MyBook.Model.Book>();
    this.BookList = books;
    System.Collections.Generic.List<ShelfItemViewModel> bookItems = this.CreateItems(this.BookList, true);
    this.Items = new ObservableCollection<ShelfItemViewModel>(bookItems);
  }

  public ObservableCollection<ShelfItemViewModel> GetActiveItems()
  {
    // Selection methods act on this list, so series mode must be switched off before selecting
    // against the main shelf.
    if (this.IsSeriesMode)
    {
      return this.SeriesItems;
    }

    return this.FilteredItems;
  }

  /// <summary>
  /// Makes one item per book, with expiry from the book store. ShelfMode and IsManageBook are
  /// copied at creation, so later changes to them do not reach these items.
  /// </summary>
  private System.Collections.Generic.List<ShelfItemViewModel> CreateItems(ObservableCollection<valtara.Business.MyBook.Model.Book> books, bool isSelected)
  {
    System.Collections.Generic.List<ShelfItemViewModel> result = new System.Collections.Generic.List<ShelfItemViewModel>();
    foreach (valtara.Business.MyBook.Model.Book book in books)
    {
      ShelfItemViewModel item = new ShelfItemViewModel(book, this.ShelfMode, this.bookStore.IsExpired(book), isSelected, this.IsManageBook);
      result.Add(item);
    }

    return result;
  }

  public void GroupBooksIntoItems()
  {
    ShelfItemViewModel item;
    System.Collections.Generic.List<ShelfItemViewModel> groupedItems = new System.Collections.Generic.List<ShelfItemViewModel>();
    System.Collections.Generic.Dictionary<string, ShelfItemViewModel> itemsByTag = new System.Collections.Generic.Dictionary<string, ShelfItemViewModel>();
    // Only books whose Tag is in this collection's book id list are kept; BookList is replaced
    // with that subset.
    System.Collections.Generic.List<string> collectionIds = this.collectionStore.GetCollectionBookIds(this.CurrentCollectionID);
    if (this.CurrentCollectionID == StringTable.Get(-2033478618))
    {
      this.BookList = new ObservableCollection<valtara.Business.MyBook.Model.Book>(this.BookList.Where(book => collectionIds.Contains(book.Tag)));
    }
    else
    {
      this.BookList = new ObservableCollection<valtara.Business.MyBook.Model.Book>(this.BookList.Where(book => collectionIds.Contains(book.Tag)));
    }

    // Books are grouped by a tag: the formatted series ID when SeriesID > 0, else the formatted
    // subscription ID when SubsID > 0, else the BookID. Example: A and B in series 7 plus a
    // standalone C give two items, series 7 holding [A, B] with IsSeries true, and C.
    foreach (valtara.Business.MyBook.Model.Book book in this.BookList)
    {
      if (book.SeriesID > 0)
      {
        if (!itemsByTag.TryGetValue(string.Format(StringTable.Get(-2033458623), book.SeriesID), out item))
        {
          item = new ShelfItemViewModel(this.ShelfMode, string.Format(StringTable.Get(-2033458623), book.SeriesID)) {Title = book.SeriesName};
        }
      }
      else if (book.SubsID > 0)
      {
        if (!itemsByTag.TryGetValue(string.Format(StringTable.Get(-2033458507), book.SubsID), out item))
        {
          item = new ShelfItemViewModel(this.ShelfMode, string.Format(StringTable.Get(-2033458507), book.SubsID)) {Title = book.SubsName};
        }
      }
      else
      {
        // A standalone book always gets a fresh item. If another item already uses the same BookID
        // tag, the new item is not added to the list.
        item = new ShelfItemViewModel(this.ShelfMode, book.BookID) {Title = book.BookName};
      }

      item.Books.Add(book);
      if (item.Books.Count > 1)
      {
        item.IsSeries = true;
      }
      else
      {
        item.IsSeries = false;
      }

      // Overwritten for each book added, so a group's IsExpired reflects the last book placed in
      // it.
      item.IsExpired = this.bookStore.IsExpired(book);
      // An existing group already sits in the list; adding the book to its Books was enough.
      if (itemsByTag.ContainsKey(item.Tag))
      {
        continue;
      }

      itemsByTag.Add(item.Tag, item);
      groupedItems.Add(item);
    }

    {
      System.Collections.Generic.List<ShelfItemViewModel> sortedItems = this.SortSeriesBooks(groupedItems);
      this.FilteredItems = new ObservableCollection<ShelfItemViewModel>(sortedItems);
      this.StartDownloadMonitor(this.FilteredItems);
      // This counts books, not groups. In the example above the header shows 3, although only two
      // items are shown.
      this.itemCount = this.BookList.Count;
      this.UpdateTitleHeader(null);
    }
  }

  /// <summary>
  /// Only multi-book groups are reordered. The user's SortSeriesBy setting gives descending or
  /// ascending SeriesIssueID. Otherwise the order is ascending only when sortBookBy is one of
  /// Setting2–Setting5, and insertion order stays for any other sort. Items are changed in place
  /// and the same list is returned.
  /// </summary>
  public System.Collections.Generic.List<ShelfItemViewModel> SortSeriesBooks(System.Collections.Generic.List<ShelfItemViewModel> shelfItems)
  {
    foreach (ShelfItemViewModel item in shelfItems)
    {
      if (!item.IsSeries)
      {
        continue;
      }

      if (this.userProfileService.GetCurrentUser().SortSeriesBy == StringTable.Get(-2033460076))
      {
        item.Books = new ObservableCollection<valtara.Business.MyBook.Model.Book>(item.Books.OrderByDescending(book => book.SeriesIssueID));
        continue;
      }

      if (this.userProfileService.GetCurrentUser().SortSeriesBy == StringTable.Get(-2033460060))
      {
        item.Books = new ObservableCollection<valtara.Business.MyBook.Model.Book>(item.Books.OrderBy(book => book.SeriesIssueID));
        continue;
      }

      if (this.sortBookBy != StringConstants.Setting2 && this.sortBookBy != StringConstants.Setting3 && this.sortBookBy != StringConstants.Setting4 && this.sortBookBy != StringConstants.Setting5)
      {
        continue;
      }

      item.Books = new ObservableCollection<valtara.Business.MyBook.Model.Book>(item.Books.OrderBy(book => book.SeriesIssueID));
    }

    return shelfItems;
  }

  public void ShowSeries(ShelfItemViewModel series)
  {
    // Each book in the series becomes its own item and inherits the group's IsSelected, so a
    // selected series opens with every issue selected.
    System.Collections.Generic.List<ShelfItemViewModel> seriesBooks = this.CreateItems(series.Books, series.IsSelected);
    this.SeriesItems = new ObservableCollection<ShelfItemViewModel>(seriesBooks);
    foreach (ShelfItemViewModel item in this.SeriesItems)
    {
      // Each item from CreateItems holds exactly one book, so FirstOrDefault here finds that book.
      // The issue number is shown only for positive SeriesIssueID.
      if (item.Books.FirstOrDefault().SeriesIssueID <= 0)
      {
        continue;
      }

      item.IsShowIssueNumber = true;
    }

    this.StartDownloadMonitor(this.SeriesItems);
    this.itemCount = this.SeriesItems.Count;
    this.UpdateTitleHeader(series.Title);
    // Set last, so GetActiveItems switches to SeriesItems only once the list and header are ready.
    this.IsSeriesMode = true;
  }

  /// <summary>
  /// Rebuilds the open series from the current FilteredItems, for example after regrouping. It
  /// requires FilteredItems to still hold a group whose first book has the open series' SeriesID;
  /// the first match is used.
  /// </summary>
  public void ShowSeriesFromSelection()
  {
    if (!this.IsSeriesMode || this.SeriesItems == null || this.SeriesItems.IsEmpty())
    {
      return;
    }

    int seriesId = this.SeriesItems.FirstOrDefault().Books.FirstOrDefault().SeriesID;
    ObservableCollection<ShelfItemViewModel> matches = new ObservableCollection<ShelfItemViewModel>(this.FilteredItems.Where(x => x.Books.FirstOrDefault().SeriesID == seriesId).ToList());
    System.Collections.Generic.List<ShelfItemViewModel> seriesBooks = this.CreateItems(matches.FirstOrDefault().Books, matches.FirstOrDefault().IsSelected);
    this.SeriesItems = new ObservableCollection<ShelfItemViewModel>(seriesBooks);
    foreach (ShelfItemViewModel item in this.SeriesItems)
    {
      if (item.Books.FirstOrDefault().SeriesIssueID <= 0)
      {
        continue;
      }

      item.IsShowIssueNumber = true;
    }

    this.StartDownloadMonitor(this.SeriesItems);
    this.itemCount = this.SeriesItems.Count;
    this.UpdateTitleHeader(matches.FirstOrDefault().Title);
    this.IsSeriesMode = true;
  }

  private void StartDownloadMonitor(ObservableCollection<ShelfItemViewModel> shelfItems)
  {
    // Creates a new monitor for each call, bound to the given list and this host.
    BookDownloadMonitor monitor = new BookDownloadMonitor(shelfItems, this);
    monitor.StartDownload();
  }

  public void ApplySearch()
  {
    // Returns when both the previous and current text are empty, or when they are equal. Example:
    // last "ab" and now "ab" does nothing.
    if (string.IsNullOrEmpty(this.lastSearchText) && string.IsNullOrEmpty(this.SearchText) ||
        string.Equals(this.lastSearchText, this.SearchText))
    {
      return;
    }

    // An empty search, or no items to search, falls back to ApplyFilter(null). SetFilterKey keeps
    // the current key on null, so clearing a search restores the filtered, grouped view.
    if (string.IsNullOrEmpty(this.SearchText) || this.Items == null || this.Items.Count <= 0)
    {
      this.ApplyFilter(null);
      this.lastSearchText = this.SearchText;
      this.IsSeriesMode = false;
      return;
    }

    // Searches Items, which holds one item per book, so results list individual books rather than
    // series groups.
    this.FilteredItems = new ObservableCollection<ShelfItemViewModel>(this.Items.Where(this.MatchesSearch));
    foreach (ShelfItemViewModel item in this.FilteredItems)
    {
      if (item.Books.FirstOrDefault().SeriesIssueID <= 0)
      {
        continue;
      }

      item.IsShowIssueNumber = true;
    }

    this.itemCount = this.FilteredItems.Count;
    this.StartDownloadMonitor(this.FilteredItems);
    this.UpdateTitleHeader(null);
    this.IsSeriesMode = false;
    // In manage mode, a new result set starts with nothing selected.
    if (this.IsManageBook)
    {
      this.isAllSelected = false;
      this.ApplySelectionToAll();
    }

    this.lastSearchText = this.SearchText;
  }

  public void ClearSearch()
  {
    if (string.IsNullOrEmpty(this.SearchText))
    {
      return;
    }

    // Goes through the property, whose setter runs ApplySearch with the empty text.
    this.SearchText = string.Empty;
  }

  private void SetSortBookBy(string value)
  {
    // Empty values are ignored, so the previous sort and its saved setting stay.
    if (string.IsNullOrEmpty(value))
    {
      return;
    }

    this.sortBookBy = value;
    this.userProfileService.SaveSortBookBy(this.sortBookBy);
    this.SortBookByTitle = StringExtensions.Localize(this.sortBookBy);
  }

  private void SetShelfMode(string value)
  {
    if (string.IsNullOrEmpty(value))
    {
      return;
    }

    // Assigned through the property so the view is notified, then persisted and localized for the
    // title.
    this.ShelfMode = value;
    this.userProfileService.SaveShelfMode(this.ShelfMode);
    this.ShelfModeTitle = StringExtensions.Localize(this.ShelfMode);
  }

  private void SetFilterKey(string value)
  {
    // A null or empty key keeps the current key, which is how ApplySearch reapplies the existing
    // filter.
    this.filterKey = string.IsNullOrEmpty(value) ? this.filterKey : value;
    this.filterDisplay = StringExtensions.Localize(this.filterKey);
    this.UpdateFilterActive();
  }

  private void UpdateFilterActive()
  {
    // Any key other than All counts as an active filter.
    if (this.filterKey.Equals(FilterKeys.All))
    {
      this.IsFilterActive = false;
      return;
    }

    this.IsFilterActive = true;
  }

  /// <summary>
  /// Async void, so callers continue once the first await is reached. When ApplyFilter calls this,
  /// its own header and count run first, and LoadBooks rebuilds the lists again once Add(0)
  /// completes.
  /// </summary>
  public async void LoadCollectionAsync(string sortBy)
  {
    this.SetSortBookBy(sortBy);
    await this.bookStore.Add(0);
    this.LoadBooks();
  }

  public void ChangeShelfMode(string mode)
  {
    this.SetShelfMode(mode);
    // ApplyShelfMode changes each existing item in place. The new collection instance exists so
    // the FilteredItems setter raises the change.
    this.FilteredItems = new ObservableCollection<ShelfItemViewModel>(this.FilteredItems.Select(this.ApplyShelfMode));
  }

  public void ApplyFilter(string key)
  {
    // The key is set first because GroupBooksIntoItems ends by building the header from filterKey.
    // Grouping also resets FilteredItems to the full grouped list before any narrowing.
    this.SetFilterKey(key);
    this.GroupBooksIntoItems();
    if (this.filterKey.Equals(FilterKeys.All))
    {
      this.LoadCollectionAsync(this.sortBookBy);
    }
    else if (this.filterKey.Equals(FilterKeys.Expired))
    {
      // Expired and NotExpired narrow the grouped FilteredItems. The keys from Active onward
      // select from Items, so those results are per-book items.
      this.FilteredItems = new ObservableCollection<ShelfItemViewModel>((from x in this.FilteredItems
        where x.IsExpired
        select x).ToList());
    }
    else if (this.filterKey.Equals(FilterKeys.NotExpired))
    {
      this.FilteredItems = new ObservableCollection<ShelfItemViewModel>((from x in this.FilteredItems
        where !x.IsExpired
        select x).ToList());
    }
    else if (this.filterKey.Equals(FilterKeys.Active))
    {
      this.FilteredItems = new ObservableCollection<ShelfItemViewModel>((from x in this.Items
        where !x.IsExpired
        select x).ToList());
    }
    else if (this.filterKey.Equals(FilterKeys.Inactive))
    {
      this.FilteredItems = new ObservableCollection<ShelfItemViewModel>((from x in this.Items
        where x.IsExpired
        select x).ToList());
    }
    else if (this.filterKey.Equals(FilterKeys.Favorite))
    {
      this.FilteredItems = new ObservableCollection<ShelfItemViewModel>((from x in this.Items
        where x.IsFavorite
        select x).ToList());
    }
    else if (this.filterKey.Equals(FilterKeys.NeedUpdate))
    {
      this.FilteredItems = new ObservableCollection<ShelfItemViewModel>((from x in this.Items
        where x.IsNeedUpdate
        select x).ToList());
    }
    else if (this.filterKey.Equals(FilterKeys.Available))
    {
      this.FilteredItems = new ObservableCollection<ShelfItemViewModel>((from x in this.Items
        where x.IsAvailable
        select x).ToList());
    }
    else if (this.filterKey.Equals(FilterKeys.Downloaded))
    {
      // Download state is refreshed for every book item from BookProgressHelper before filtering,
      // so the result reflects the current files rather than a stale flag.
      foreach (ShelfItemViewModel item in this.Items)
      {
        if (BookProgressHelper.IsBookDownloaded(item.Books.FirstOrDefault()))
        {
          item.IsBookDownloadFinish = true;
        }
        else
        {
          item.IsBookDownloadFinish = false;
        }
      }

      this.FilteredItems = new ObservableCollection<ShelfItemViewModel>((from x in this.Items
        where x.IsBookDownloadFinish
        select x).ToList());
    }
    else if (this.filterKey.Equals(FilterKeys.NotDownloaded))
    {
      foreach (ShelfItemViewModel item in this.Items)
      {
        if (BookProgressHelper.IsBookDownloaded(item.Books.FirstOrDefault()))
        {
          item.IsBookDownloadFinish = true;
        }
        else
        {
          item.IsBookDownloadFinish = false;
        }
      }

      this.FilteredItems = new ObservableCollection<ShelfItemViewModel>((from x in this.Items
        where !x.IsBookDownloadFinish
        select x).ToList());
    }

    // Counts books, not items. Example: a three-issue series plus one standalone book gives 4. An
    // unrecognized key leaves the grouped list from GroupBooksIntoItems.
    this.itemCount = 0;
    foreach (ShelfItemViewModel item in this.FilteredItems)
    {
      this.itemCount += item.Books.Count;
    }

    this.UpdateTitleHeader(null);
    if (!this.IsManageBook)
    {
      return;
    }

    this.isAllSelected = false;
    this.ApplySelectionToAll();
  }

  /// <summary>
  /// Every header uses the same format string with itemCount. The label is the given title, else a
  /// search label while searching, else an All label or the localized filter key.
  /// </summary>
  public void UpdateTitleHeader(string title)
  {
    if (string.IsNullOrEmpty(title))
    {
      if (string.IsNullOrEmpty(this.SearchText))
      {
        if (this.filterKey.Equals(FilterKeys.All))
        {
          this.TitleHeader = string.Format(StringTable.Get(-2033458519), StringExtensions.Localize(StringTable.Get(-2033468890)), this.itemCount);
          return;
        }

        this.TitleHeader = string.Format(StringTable.Get(-2033458519), StringExtensions.Localize(this.filterKey), this.itemCount);
      }
      else
      {
        this.TitleHeader = string.Format(StringTable.Get(-2033458519), StringExtensions.Localize(StringTable.Get(-2033473318)), this.itemCount);
      }
    }
    else
    {
      this.TitleHeader = string.Format(StringTable.Get(-2033458519), title, this.itemCount);
    }
  }

  public void SetManageMode(bool isManage)
  {
    if (this.IsManageBook == isManage)
    {
      return;
    }

    this.IsManageBook = isManage;
    // Entering manage mode clears all selections. Leaving it marks every active item selected with
    // IsManageBook false, and sets HaveSelectedBook true.
    this.isAllSelected = !isManage;
    this.ApplySelectionToAll();
  }

  public void ToggleSelectAll()
  {
    this.isAllSelected = !this.isAllSelected;
    this.ApplySelectionToAll();
  }

  private void ApplySelectionToAll()
  {
    foreach (ShelfItemViewModel item in this.GetActiveItems())
    {
      item.IsSelected = this.isAllSelected;
      item.IsManageBook = this.IsManageBook;
    }

    this.UpdateSelectedAllTitle();
    // Mirrors the all flag directly, so selecting all on an empty list still reports a selection.
    this.HaveSelectedBook = this.isAllSelected;
  }

  public void ToggleItemSelection(ShelfItemViewModel target)
  {
    int selectedCount = 0;
    foreach (ShelfItemViewModel item in this.GetActiveItems())
    {
      // Items are matched by Tag, so every active item sharing the target's tag is flipped.
      if (item.Tag == target.Tag)
      {
        item.IsSelected = !item.IsSelected;
      }

      if (item.IsSelected)
      {
        selectedCount++;
      }
    }

    // An empty list or no selection reports none. All selected sets the all flag; a partial
    // selection, such as 2 of 4, clears the flag but keeps HaveSelectedBook true.
    if (selectedCount == 0)
    {
      this.isAllSelected = false;
      this.HaveSelectedBook = false;
    }
    else if (selectedCount == this.GetActiveItems().Count)
    {
      this.isAllSelected = true;
      this.HaveSelectedBook = true;
    }
    else
    {
      this.isAllSelected = false;
      this.HaveSelectedBook = true;
    }

    this.UpdateSelectedAllTitle();
  }

  /// <summary>
  /// Returns per-book entries from Items whose BookID appears in any selected item of the active
  /// list. A selected series group holding A and B therefore yields the items for A and B.
  /// </summary>
  public System.Collections.Generic.List<ShelfItemViewModel> GetSelectedItems()
  {
    if (this.IsSeriesMode)
    {
      return new ObservableCollection<ShelfItemViewModel>(this.Items.Where(this.IsInSelectedSeries)).ToList();
    }

    return new ObservableCollection<ShelfItemViewModel>(this.Items.Where(this.IsInFilteredItems)).ToList();
  }

  private void UpdateSelectedAllTitle()
  {
    if (this.isAllSelected)
    {
      this.SelectedAllTitle = StringExtensions.Localize(StringTable.Get(-2033468519));
      return;
    }

    this.SelectedAllTitle = StringExtensions.Localize(StringTable.Get(-2033473338));
  }

  /// <summary>
  /// The parent menu item's DataContext holds the selected items, and this item's DataContext holds
  /// the target collection ID. Tags from every book are added to the target. They are also deleted
  /// from the current collection unless it equals the value compared below.
  /// </summary>
  public async void OnRemoveFromCollectionClick(object sender, System.Windows.RoutedEventArgs e)
  {
    System.Windows.Controls.MenuItem menuItem = (System.Windows.Controls.MenuItem)sender;
    System.Collections.Generic.List<string> tags = ((menuItem.Parent as System.Windows.Controls.MenuItem).DataContext as System.Collections.Generic.List<ShelfItemViewModel>)
      .SelectMany(x => x.Books.Select(y => y.Tag)).ToList();
    await this.collectionStore.Save(menuItem.DataContext as string, tags);
    if (this.CurrentCollectionID != StringTable.Get(-2033478618))
    {
      await this.collectionStore.Delete(this.CurrentCollectionID, tags);
    }

    // Afterwards the shelf is reloaded against the new membership and manage and series modes are
    // left. A refresh is requested, and the store's Clear runs last.
    this.LoadBooks();
    this.SetManageMode(false);
    this.IsSeriesMode = false;
    this.RefreshRequested.Invoke(ConfigKeys2.SecondaryKey);
    await this.collectionStore.Clear();
  }

  public async void OnAddToCollectionClick(object sender, System.Windows.RoutedEventArgs e)
  {
    System.Windows.Controls.MenuItem menuItem = (System.Windows.Controls.MenuItem)sender;
    System.Collections.Generic.List<string> tags = ((menuItem.Parent as System.Windows.Controls.MenuItem).DataContext as System.Collections.Generic.List<ShelfItemViewModel>)
      .SelectMany(x => x.Books.Select(y => y.Tag)).ToList();
    await this.collectionStore.Save(menuItem.DataContext as string, tags);
    this.LoadBooks();
    this.SetManageMode(false);
    this.IsSeriesMode = false;
    this.RefreshRequested.Invoke(ConfigKeys2.SecondaryKey);
    await this.collectionStore.Clear();
  }

  public async void OnDeleteBooksClick(object sender, System.Windows.RoutedEventArgs e)
  {
    // Here the clicked item's own DataContext holds the selection, unlike the add and remove
    // handlers, which read the parent's.
    System.Collections.Generic.List<string> tags = (((System.Windows.Controls.MenuItem)sender).DataContext as System.Collections.Generic.List<ShelfItemViewModel>)
      .SelectMany(x => x.Books.Select(y => y.Tag)).ToList();
    await this.collectionStore.Delete(this.CurrentCollectionID, tags);
    this.LoadBooks();
    this.SetManageMode(false);
    this.IsSeriesMode = false;
    this.RefreshRequested.Invoke(ConfigKeys2.SecondaryKey);
    await this.collectionStore.Clear();
  }

  public async void OnMoveBooksClick(object sender, System.Windows.RoutedEventArgs e)
  {
    System.Collections.Generic.List<string> tags = (((System.Windows.Controls.MenuItem)sender).DataContext as System.Collections.Generic.List<ShelfItemViewModel>)
      .SelectMany(x => x.Books.Select(y => y.Tag)).ToList();
    // Removes the tags from every collection in turn, awaiting each delete before the next.
    foreach (valtara.DataAccess.Database.CollectionDB.CollectionDBTable collection in this.collectionStore.GetCollections())
    {
      await this.collectionStore.Delete(collection.collection_id, tags);
    }

    this.LoadBooks();
    this.SetManageMode(false);
    this.IsSeriesMode = false;
    this.RefreshRequested.Invoke(ConfigKeys2.SecondaryKey);
    await this.collectionStore.Clear();
  }

  public async System.Threading.Tasks.Task SaveSelectionAsync(System.Collections.Generic.List<ShelfItemViewModel> selectedItems)
  {
    // Only the first book of each item is used, so pass per-book items such as those from
    // GetSelectedItems; for a series group, the remaining books would be left out.
    System.Collections.Generic.List<string> bookIds = selectedItems.Select(x => x.Books.FirstOrDefault().BookID).ToList();
    await this.bookStore.RemoveDownloadedBooks(bookIds);
    foreach (ShelfItemViewModel item in selectedItems)
    {
      if (this.bookSelection.ContainsKey(item.Books.FirstOrDefault().BookID))
      {
        this.bookSelection[item.Books.FirstOrDefault().BookID] = false;
      }
    }

    // Restarts monitoring on the active list so download state is re-read after the removal.
    this.StartDownloadMonitor(this.IsSeriesMode ? this.SeriesItems : this.FilteredItems);
  }

  public void ReleaseBookCache()
  {
    // A full collection and finalizer wait run before each book in BookList is released through
    // the cache service.
    GC.Collect();
    GC.WaitForPendingFinalizers();
    foreach (valtara.Business.MyBook.Model.Book book in this.BookList)
    {
      this.bookCacheService.ReleaseBook(book);
    }
  }

  private void UpdateEmptyModel()
  {
    // The empty view appears only when nothing is listed and no search is active. There are two
    // text variants, chosen by the collection ID, and null hides it.
    if (this.FilteredItems.Count == 0 && string.IsNullOrEmpty(this.SearchText))
    {
      if (this.CurrentCollectionID == StringTable.Get(-2033478618))
      {
        this.EmptyModel = new EmptyGridModel(StringExtensions.Localize(StringTable.Get(-2033473708)), StringExtensions.Localize(StringTable.Get(-2033474042)),
          StringTable.Get(-2033458535));
      }
      else
      {
        this.EmptyModel = new EmptyGridModel(StringExtensions.Localize(StringTable.Get(-2033473676)), StringExtensions.Localize(StringTable.Get(-2033474088)),
          StringTable.Get(-2033458535));
      }
    }
    else
    {
      this.EmptyModel = null;
    }
  }

  public async System.Threading.Tasks.Task<bool> ConfirmRemoveAsync(System.Collections.Generic.List<ShelfItemViewModel> selectedItems)
  {
    // Collects the IDs of every book in every selected item, so a series group deletes all its
    // issues.
    System.Collections.Generic.List<string> bookIds = selectedItems.SelectMany(x => x.Books.Select(y => y.BookID)).ToList();
    Result result = await this.bookStore.DeleteBooks(bookIds);
    // The follow-up Add(0) and refresh run only on success; a failed result leaves state unchanged
    // and returns false.
    if (result.IsSuccess)
    {
      await this.bookStore.Add(0);
      this.RefreshRequested.Invoke(ConfigKeys2.SecondaryKey);
    }

    return result.IsSuccess;
  }

  private bool MatchesSearch(ShelfItemViewModel item)
  {
    // Case-insensitive substring match on the first book's name, publisher, author or category.
    // Each of these fields must be non-null, and matching stops at the first hit.
    return item.Books.FirstOrDefault().BookName.ToLower().Contains(this.SearchText.ToLower()) ||
           item.Books.FirstOrDefault().PublisherName.ToLower().Contains(this.SearchText.ToLower()) ||
           item.Books.FirstOrDefault().BookAuthor.ToLower().Contains(this.SearchText.ToLower()) ||
           item.Books.FirstOrDefault().CategoryName.ToLower().Contains(this.SearchText.ToLower());
  }

  private ShelfItemViewModel ApplyShelfMode(ShelfItemViewModel item)
  {
    // Changes the item in place and returns the same instance, so it can be used inside Select.
    item.ShelfMode = this.ShelfMode;
    return item;
  }

  private bool IsInSelectedSeries(ShelfItemViewModel item)
  {
    // Matches on the candidate's first book ID against all books of each selected series item.
    return this.SeriesItems.Any(x => x.IsSelected && x.Books.Any(book => book.BookID == item.Books.FirstOrDefault().BookID));
  }

  private bool IsInFilteredItems(ShelfItemViewModel item)
  {
    return this.FilteredItems.Any(x => x.IsSelected && x.Books.Any(book => book.BookID == item.Books.FirstOrDefault().BookID));
  }
}
