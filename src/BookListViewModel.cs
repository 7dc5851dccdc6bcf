/*
 * Backs a view of the user's cloud shelf. It loads titles page by page from the cloud sync service
 * into CloudList, keeps a summary text and an empty-state model in step with each result, and
 * raises change notifications for bindings. SearchBooks loads page PageNo and LoadNextPage appends
 * the following one; each adds a trailing empty item while the counted books stay below
 * TotalBookCount. Both then start PrefetchMissingBooks, which caches uncached books and refreshes
 * their items through CheckBookStatus and MarkBookById. RefreshCloudList, ResetCloudList and the
 * per-item removals change the server list first and touch the shown list only on success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using valtara.Business;
using valtara.Business.MyCloud.Model;
using valtara.CustomView.EmptyView;
using System.Collections.ObjectModel;
using valtara.Business.MyBook.Model;
using App.Ui;
using FluentResults;
using System.Threading.Tasks;
using System.Windows;

internal sealed class BookListViewModel : INotifyPropertyChanged
{
    public bool IsBusy;

    private int totalBookCount;

    private bool isSeriesMode;

    /// <summary>
    /// Guards LoadNextPage so a second page request cannot start while one is still awaiting the
    /// server.
    /// </summary>
    private bool isLoadingNextPage;

    private ObservableCollection<BookShelfItem> cloudList;

    /// <summary>
    /// Holds items built from a single Book array and is filled by SetSubBooks.
    /// </summary>
    private ObservableCollection<BookShelfItem> subBookList;

    private EmptyGridModel emptyModel;

    private string sortBookByTitle;

    /// <summary>
    /// Summary text shown before any search result arrives; later results overwrite it.
    /// </summary>
    private string resultSearch = string.Format(StringTable.bti(-2033502125), "ห้องสมุดของฉัน".Localize());

    #region Properties
    public bool isShowLoading
    {
        get
        {
            return IsBusy;
        }

        set
        {
            IsBusy = value;
            Notify_prop_changed("isShowLoading");
        }
    }

    /// <summary>
    /// Starts at 1. SearchBooks requests it as is, while LoadNextPage requests PageNo + 1 and
    /// advances it only after a successful load.
    /// </summary>
    public int PageNo { get; set; } = 1;

    /// <summary>
    /// Server-reported total that CountLoadedBooks is compared with to decide whether more pages
    /// exist; the setter raises no change notification.
    /// </summary>
    public int TotalBookCount
    {
        get
        {
            return totalBookCount;
        }

        set
        {
            totalBookCount = value;
        }
    }

    public bool IsSeriesMode
    {
        get
        {
            return isSeriesMode;
        }

        set
        {
            // Returning early on an equal value keeps bindings from being notified when nothing
            // changed.
            if (isSeriesMode == value)
            {
                return;
            }

            isSeriesMode = value;
            Notify_prop_changed("IsSeriesMode");
        }
    }

    public EmptyGridModel EmptyModel
    {
        get
        {
            return emptyModel;
        }

        set
        {
            emptyModel = value;
            Notify_prop_changed("EmptyModel");
        }
    }

    public ObservableCollection<BookShelfItem> CloudList
    {
        get
        {
            return cloudList;
        }

        set
        {
            cloudList = value;
            Notify_prop_changed("CloudList");
        }
    }

    public ObservableCollection<BookShelfItem> SubBookList
    {
        get
        {
            return subBookList;
        }

        set
        {
            subBookList = value;
            Notify_prop_changed("SubBookList");
        }
    }

    public string ResultSearch
    {
        get
        {
            return resultSearch;
        }

        set
        {
            resultSearch = value;
            Notify_prop_changed("ResultSearch");
        }
    }

    public string SortBookByTitle
    {
        get
        {
            return sortBookByTitle;
        }

        set
        {
            if (sortBookByTitle == value)
            {
                return;
            }

            sortBookByTitle = value;
            Notify_prop_changed("SortBookByTitle");
        }
    }
    #endregion

    /// <summary>
    /// Counts the books in every item, skipping items whose book list is null and books whose
    /// series name equals one fixed table string. For example, items holding 3 and 1 books with
    /// none skipped give 4.
    /// </summary>
    private int CountLoadedBooks()
    {
        int count = 0;
        for (int i = 0; i < CloudList.Count; i++)
        {
            if (CloudList[i].BookList != null)
            {
                for (int j = 0; j < CloudList[i].BookList.Length; j++)
                {
                    if (CloudList[i].BookList[j].SeriesName != StringTable.bti(-2033474988))
                    {
                        count++;
                    }
                }
            }
        }
        return count;
    }

    /// <summary>
    /// Loads page PageNo for query a, where empty means the whole shelf, and appends its titles to
    /// the existing list. For that reason RefreshCloudList and ResetCloudList clear CloudList and
    /// reset PageNo before calling it.
    /// </summary>
    public async void SearchBooks(string a)
    {
        Result<CloudResult> result = await cloudSync.LoadCloudListAsync(PageNo, a);
        // Loading is switched off before the outcome is checked, so it ends on both success and
        // failure.
        SetLoading(false);
        if (result.IsSuccess)
        {
            if (result.Value != null)
            {
                // An empty query gets the plain shelf summary; a real query gets a summary that
                // includes the search term and the count.
                if (a.IsEmpty())
                {
                    ResultSearch = string.Format("\ue03c พบหนังสือ“{0}”จํานวน {1} เล่ม", "ห้องสมุดของฉัน".Localize(), result.Value.TotalBookCount);
                }
                else
                {
                    ResultSearch = string.Format(StringTable.bti(-2033500437), StringTable.bti(-2033473297).Localize(), a, result.Value.TotalBookCount);
                }
                TitleList[] titleList = result.Value.TitleList;
                foreach (TitleList titleList2 in titleList)
                {
                    cloudList.Add(new BookShelfItem(titleList2));
                }
                TotalBookCount = result.Value.TotalBookCount;
                PrefetchMissingBooks();
                EmptyModel = null;
                // Example: a total of 200 with 80 books counted after the first page gives 80 <
                // 200, so an empty item is appended at the end for LoadNextPage to drop later.
                if (CountLoadedBooks() < TotalBookCount)
                {
                    cloudList.Add(new BookShelfItem());
                }
            }
        }
        else
        {
            TotalBookCount = 0;
            // Only the first error is inspected, and it must be a Failure or the cast throws
            // InvalidCastException.
            Failure failure = (Failure)result.Errors[0];
            // These two messages hand control to the main window's navigation and leave the empty
            // state untouched.
            if (failure.Message == "invalid access: out of day"
                || failure.Message == "invalid access: out of page")
            {
                ((MainWindow2)Application.Current.MainWindow).NavigateWithDialogAsync();
            }
            else if (failure.Message == "invalid access: data not found")
            {
                // For not-found, an empty query shows the empty-shelf state and a real query shows
                // the no-match state.
                ResultSearch = string.Format("\ue03c พบหนังสือ“{0}", "ห้องสมุดของฉัน".Localize());
                if (a.IsEmpty())
                {
                    EmptyModel = new EmptyGridModel("ไม่พบหนังสือในห้องสมุด".Localize(), "เนื่องจากยังไม่ได้ทำการยืมหนังสือเล่มใดๆ เลย".Localize(), "\ue020");
                }
                else
                {
                    EmptyModel = new EmptyGridModel("ไม่พบหนังสือที่ตรงกับเงื่อนไข".Localize(), "ลองเปลี่ยนคําค้น หรือใช้คําที่สั้นลง".Localize(), StringTable.bti(-2033500350));
                }
            }
            else if (!NetworkStatus.IsInternetConnected())
            {
                EmptyModel = new EmptyGridModel(StringTable.bti(-2033500258).Localize(), string.Empty.Localize(), StringTable.bti(-2033500350));
            }
            else
            {
                EmptyModel = new EmptyGridModel(StringTable.bti(-2033470288).Localize(), failure.Message, StringTable.bti(-2033500350));
            }
            Console.WriteLine("\ue050 มีความผิดพลาดเรื่อง API (เว็บ library.example)");
        }
    }

    public void SetSubBooks(Book[] a)
    {
        // Replaces the previous contents rather than appending to them.
        subBookList.Clear();
        foreach (Book book in a)
        {
            subBookList.Add(new BookShelfItem(book));
        }
    }

    /// <summary>
    /// Raises change notifications on each item that holds a book with ID a, so its bindings
    /// re-read it. Items with more than one book also refresh their previous and next series
    /// entries.
    /// </summary>
    public void MarkBookById(string a)
    {
        foreach (BookShelfItem item in CloudList)
        {
            if (item.BookList == null)
            {
                continue;
            }

            Book[] bookList = item.BookList;
            foreach (Book book in bookList)
            {
                if (book.BookID == a)
                {
                    if (item.BookList.Length > 1)
                    {
                        item.RaisePropertyChanged("BookItem");
                        item.RaisePropertyChanged("SeriesBookItemPrev");
                        item.RaisePropertyChanged("SeriesBookItemNext");
                    }
                    else
                    {
                        item.RaisePropertyChanged("BookItem");
                    }

                    // The break leaves only the inner loop, so later items that hold the same ID
                    // are refreshed too.
                    break;
                }
            }
        }
    }

    public void NotifyCloudListChanged()
    {
        Notify_prop_changed("CloudList");
    }

    public async void LoadNextPage(string a)
    {
        // Paging stops once loaded books reach the server total; with TotalBookCount at 0 after a
        // failed search, no further page is requested, nor while the next page is still loading.
        if (!isLoadingNextPage && CountLoadedBooks() < TotalBookCount)
        {
            int pageIndex = PageNo + 1;
            isLoadingNextPage = true;
            // The flag is cleared straight after the await, whether or not the call succeeded.
            Result<CloudResult> result = await cloudSync.LoadCloudListAsync(pageIndex, a);
            isLoadingNextPage = false;
            if (result.IsSuccess)
            {
                if (CloudList.Count > 0)
                {
                    // Drops the trailing item, which the previous load appended when fewer books
                    // than the total were counted, so the new titles follow the real ones.
                    CloudList.RemoveAt(CloudList.Count - 1);
                }
                TitleList[] titleList = result.Value.TitleList;
                foreach (TitleList titleList2 in titleList)
                {
                    CloudList.Add(new BookShelfItem(titleList2));
                }

                Notify_prop_changed("CloudList");
                // Advancing only here means a failed page is requested again on the next call.
                PageNo = PageNo + 1;
                PrefetchMissingBooks();
                EmptyModel = null;

                if (CountLoadedBooks() < TotalBookCount)
                {
                    cloudList.Add(new BookShelfItem());
                }
            }
            else
            {
                _ = ((Failure)result.Errors[0]).Message;
                Console.WriteLine("\ue050 มีความผิดพลาดเรื่อง API (เว็บ library.example)");
            }
        }
    }

    /// <summary>
    /// Starts a caching task for each uncached book in every item and awaits them together. WhenAll
    /// waits for all of them before rethrowing, so one failure does not stop the others; only the
    /// rethrown exception's message is logged.
    /// </summary>
    public async void PrefetchMissingBooks()
    {
        List<Task> list = new List<Task>();
        // Iterates a copy, so the loop does not walk CloudList itself.
        foreach (BookShelfItem item in CloudList.ToList())
        {
            if (item.BookList != null && item.BookList.Length != 0)
            {
                Book[] bookList = item.BookList;
                foreach (Book book in bookList)
                {
                    if (!bookCache.IsBookCached(book))
                    {
                        list.Add(CheckBookStatus(book));
                    }
                }
            }
        }
        try
        {
            await Task.WhenAll(list);
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.Message);
        }
    }

    /// <summary>
    /// Caches book a and refreshes its item only when the ID returned by the cache call equals a's
    /// ID.
    /// </summary>
    public async Task CheckBookStatus(Book a)
    {
        var result = await bookCache.CacheBookAsync(a);
        if (result.IsSuccess)
        {
            string value = result.Value;
            if (a.BookID == value)
            {
                MarkBookById(result.Value);
            }
        }
    }

    /// <summary>
    /// Collects every shown book ID, parsing each as an int, so a non-numeric ID throws
    /// FormatException. It asks the server to remove them all and, on success, reloads from page 1
    /// with the empty query. With no books nothing is sent.
    /// </summary>
    public async void RefreshCloudList()
    {
        SetLoading(true);
        List<int> list = new List<int>();
        BookShelfItem[] array = CloudList.ToArray();
        foreach (BookShelfItem item in array)
        {
            if (item.BookList != null)
            {
                Book[] bookList = item.BookList;
                foreach (Book book in bookList)
                {
                    list.Add(int.Parse(book.BookID));
                }
            }
        }
        if (list.Count > 0)
        {
            Result result = await cloudSync.RemoveBooksAsync(list.ToArray());
            if (result.IsSuccess)
            {
                CloudList.Clear();
                ResultSearch = string.Format("\ue03c พบหนังสือ“{0}", "ห้องสมุดของฉัน".Localize());
                PageNo = 1;
                SearchBooks(string.Empty);
            }
            else
            {
                Console.WriteLine("\ue050 มีความผิดพลาดเรื่อง API (เว็บ library.example)");
            }
        }
        // SearchBooks is not awaited, so this line runs once SearchBooks reaches its first await;
        // SearchBooks turns loading off again when its result arrives.
        SetLoading(false);
    }

    /// <summary>
    /// Runs after an item is removed and uses TotalBookCount as it stands: an empty list gets the
    /// empty-shelf state, any other list gets the counted summary.
    /// </summary>
    private void UpdateResultSummary()
    {
        if (CloudList.Count == 0)
        {
            ResultSearch = string.Format("\ue03c พบหนังสือ“{0}", "ห้องสมุดของฉัน".Localize());
            EmptyModel = new EmptyGridModel("ไม่พบหนังสือในห้องสมุด".Localize(), "เนื่องจากยังไม่ได้ทำการยืมหนังสือเล่มใดๆ เลย".Localize(), "\ue020");
        }
        else
        {
            ResultSearch = string.Format("\ue03c พบหนังสือ“{0}”จํานวน {1} เล่ม", "ห้องสมุดของฉัน".Localize(), TotalBookCount);
        }
    }

    /// <summary>
    /// On success, rebuilds the list from page 1 with the empty query, in the same way as
    /// RefreshCloudList.
    /// </summary>
    public async void ResetCloudList()
    {
        SetLoading(true);
        Result result = await cloudSync.ClearBooksAsync(-1, new int[0]);
        if (result.IsSuccess)
        {
            // Marks the book store as changed before the list is cleared and reloaded.
            bookStore.HasBookChanges = true;
            ResultSearch = string.Format("\ue03c พบหนังสือ“{0}", "ห้องสมุดของฉัน".Localize());
            CloudList.Clear();
            PageNo = 1;
            SearchBooks(string.Empty);
        }
        else
        {
            Console.WriteLine("\ue050 มีความผิดพลาดเรื่อง API (เว็บ library.example)");
        }
        SetLoading(false);
    }

    /// <summary>
    /// Moves the item's books from the cloud list to the archive, where they join the shelf's
    /// books, and takes the item off the list.
    /// </summary>
    public async void AppendBookItem(BookShelfItem item)
    {
        TakeOffList(item, await cloudSync.ClearBooksAsync(item.SeriesID, item.BookList.Select(book => int.Parse(book.BookID)).ToArray()), true);
    }

    /// <summary>
    /// Removes the item's books from the cloud list, and the item from the shown list.
    /// </summary>
    public async void RemoveSeriesItem(BookShelfItem item)
    {
        TakeOffList(item, await cloudSync.RemoveBooksAsync(item.BookList.Select(book => int.Parse(book.BookID)).ToArray()), false);
    }

    /// <summary>
    /// Shared ending of AppendBookItem and RemoveSeriesItem. On success it flags the book store as
    /// changed when asked, removes the item and recomputes the summary. On failure it leaves the
    /// list as it was and logs a message.
    /// </summary>
    private void TakeOffList(BookShelfItem item, Result result, bool booksChanged)
    {
        if (result.IsSuccess)
        {
            if (booksChanged)
            {
                bookStore.HasBookChanges = true;
            }
            CloudList.Remove(item);
            UpdateResultSummary();
        }
        else
        {
            Console.WriteLine("\ue050 มีความผิดพลาดเรื่อง API (เว็บ library.example)");
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Raises the event only when a handler is attached.
    /// </summary>
    private void Notify_prop_changed(string a)
    {
        if (this.PropertyChanged != null)
        {
            this.PropertyChanged(this, new PropertyChangedEventArgs(a));
        }
    }

    /// <summary>
    /// Goes through the isShowLoading setter, which writes IsBusy.
    /// </summary>
    public void SetLoading(bool a)
    {
        isShowLoading = a;
        Notify_prop_changed("isShowLoading");
    }

    /// <summary>
    /// A null or empty order is ignored; any other order is saved to the user profile and shown
    /// localized.
    /// </summary>
    private void ApplySortOrder(string a)
    {
        if (!string.IsNullOrEmpty(a))
        {
            string sortOrder = a;
            userProfile.SaveSortMyCloud(sortOrder);
            SortBookByTitle = sortOrder.Localize();
        }
    }

    /// <summary>
    /// The order reaches cloudSync even when empty, because only ApplySortOrder checks it.
    /// </summary>
    public void ChangeSortOrder(string a)
    {
        ApplySortOrder(a);
        cloudSync.SetSortOrder(a);
    }
    #region dependency
    /// <summary>
    /// Field initializers run before the constructor body, so cloudSync is already set when the
    /// constructor reads the sort order.
    /// </summary>
    private ICloudSync cloudSync = ServiceLocator2.GetNetworkService();
    private BookCacheService bookCache = ServiceLocator2.GetLocalStorage();
    private IBookStore bookStore = ServiceLocator2.GetDataService();
    private IUserProfileService userProfile = ServiceLocator2.GetLogger();
    #endregion

    #region Initial
    public static int PageSize = 80;

    /// <summary>
    /// Both collections are created here, and the methods above use them without null checks.
    /// </summary>
    public BookListViewModel()
    {
        CloudList = new ObservableCollection<BookShelfItem>();
        SubBookList = new ObservableCollection<BookShelfItem>();
        // The initial sort label comes from cloudSync rather than from the user profile.
        SortBookByTitle = cloudSync.GetSortOrder().Localize();
    }
    #endregion
}
