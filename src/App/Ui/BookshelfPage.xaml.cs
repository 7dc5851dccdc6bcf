/*
 * Shows the books of one collection on a shelf and turns user actions into opening, downloading,
 * removing, filtering, sorting and collection changes. A ShelfViewModel is the page's DataContext
 * and holds the items, selection, search and mode state. Each constructor builds that view model,
 * sets ReloadBooks as the book store's callback and subscribes three download handlers on the
 * shared DownloadManager. Those handlers find the shown item by the ID of its first book and
 * update that book's download state. OpenBook routes a book to a detail page, a reader page or
 * StartDownload, depending on whether it is downloaded, its format flags and the user's preferred
 * format. One ContextMenu instance is cleared and refilled for the item, filter, sort, shelf-mode
 * and collection menus, and every navigation away first drops the download subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;

namespace App.Ui;

/// <summary>
/// Working with LibraryPage
/// </summary>
public sealed partial class BookshelfPage : System.Windows.Controls.Page
{
    /// <summary>
    /// Listeners set from outside the page. RaiseStateChanged forwards only the secondary-key state
    /// to it; while it is null, states are dropped.
    /// </summary>
    public MessageCallback? StateChanged = null;

    /// <summary>
    /// Supplies the current user, the preferred reading format (1 or 2, anything else means "ask")
    /// and the web token appended to the folder links.
    /// </summary>
    private IUserProfileService? userProfileService = ServiceLocator2.GetLogger();

    /// <summary>
    /// Used to look up books by ID, check expiry, refresh and load details. Its Callback is set to
    /// ReloadBooks by SubscribeServiceEvents.
    /// </summary>
    private IBookStore bookStore = ServiceLocator2.GetDataService();

    /// <summary>
    /// Replaced on every InitializeViewModel. Write it only through SetViewModel so that
    /// DataContext follows it.
    /// </summary>
    private ShelfViewModel viewModel;

    /// <summary>
    /// Gives the collection records listed in the two collection submenus of
    /// OnCollectionButtonClick.
    /// </summary>
    private ICollectionStore collectionStore = ServiceLocator2.GetClipboardService();

    /// <summary>
    /// Shared instance from GetInstance. Handlers are added in the constructors and removed with
    /// UnsubscribeAll before the page navigates to a book.
    /// </summary>
    private DownloadManager downloadManager = DownloadManager.GetInstance();

    /// <summary>
    /// Single menu reused by every menu on this page. Each builder clears Items first, so only one
    /// menu can be open at a time.
    /// </summary>
    private System.Windows.Controls.ContextMenu contextMenu = new System.Windows.Controls.ContextMenu();

    /// <summary>
    /// Initializes a new instance of the <see cref="BookshelfPage"/> class.
    /// </summary>
    public BookshelfPage()
    {
        // Must run before InitializeViewModel, because RefreshButtonLabels writes to the named
        // buttons that InitializeComponent creates.
        InitializeComponent();
        // Uses a fixed collection ID from the string table. OnCollectionButtonClick compares
        // against the same key to choose its shorter menu.
        InitializeViewModel(StringTable.bti(-2033478618));
        SubscribeServiceEvents();
        SubscribeDownloadEvents();
        WarmUpAsync();

        // Only the parameterless constructor calls Clear, and it does so after the callback and
        // download handlers are in place.
        bookStore.Clear();
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="BookshelfPage"/> class.
    /// </summary>
    /// <param name="collection_id">The collection ID.</param>
    public BookshelfPage(string collection_id)
    {
        // Same setup as the other constructor for a given collection, but without WarmUpAsync and
        // without clearing the book store.
        InitializeComponent();
        InitializeViewModel(collection_id);
        SubscribeServiceEvents();
        SubscribeDownloadEvents();
    }

    /// <summary>
    /// 获取<see cref="ShelfViewModel"/>实例。
    /// </summary>
    private ShelfViewModel GetViewModel()
    {
        return viewModel;
    }

    /// <summary>
    /// 设置<see cref="ShelfViewModel"/>实例。
    /// </summary>
    /// <param name="newViewModel">The view model.</param>
    private void SetViewModel(ShelfViewModel newViewModel)
    {
        // Reference comparison. InitializeViewModel always passes a new instance, so the early
        // return only matters for other callers.
        if (viewModel == newViewModel)
            return;

        viewModel = newViewModel;
        // Rebinds every XAML binding on the page to the new view model.
        this.DataContext = viewModel;
    }

    /// <summary>
    /// Initializes the specified collection identifier.
    /// </summary>
    /// <param name="collectionId">The collection identifier.</param>
    public void InitializeViewModel(string collectionId)
    {
        // Each call drops the old view model with its selection, search, filter and mode state.
        // Callers pass CurrentCollectionID to reload the same collection.
        SetViewModel(new ShelfViewModel(collectionId));

        // Hook event after View Model initialized. 
        viewModel!.RefreshRequested = new StatusCallback(RaiseStateChanged);

        // Besides setting the labels, this leaves manage mode and series mode, so a rebuilt view
        // model always starts in normal shelf mode.
        RefreshButtonLabels();
    }

    /// <summary>
    /// Passes the state on to <see cref="StateChanged"/> when it is the secondary key.
    /// </summary>
    /// <param name="stateName">The state name.</param>
    private async void RaiseStateChanged(string stateName)
    {
        // Equals is called on stateName, so the state must not be null. Any state other than the
        // secondary key is dropped here.
        if (stateName.Equals(ConfigKeys2.SecondaryKey) && StateChanged is not null)
        {
            StateChanged.Invoke(stateName);
        }
    }

    /// <summary>
    /// Initializes the background agent.
    /// </summary>
    private void SubscribeDownloadEvents()
    {
        // The removed event goes to OnDownloadCompleted and the failed event to
        // OnDownloadCanceled. Each page instance adds its own three handlers.
        downloadManager.SubscribeRemoved(new DownloadManager.DownloadEventHandler(OnDownloadCompleted));
        downloadManager.SubscribeProgress(new DownloadManager.DownloadEventHandler(OnDownloadProgress));
        downloadManager.SubscribeFailed(new DownloadManager.DownloadEventHandler(OnDownloadCanceled));
    }

    /// <summary>
    /// Refreshes this instance.
    /// </summary>
    public void RefreshButtonLabels()
    {
        // The labels are localized again on every call, so the filter and sort handlers call this
        // method to refresh the texts.
        ShowSeriesButton.Content = StringExtensions.Localize(StringTable.bti(-2033470729));
        ExitSeriesButton.Content = StringExtensions.Localize(StringTable.bti(-2033468703));
        CollectionButton.Content = StringExtensions.Localize(StringTable.bti(-2033470848));
        DownloadButton.Content = StringExtensions.Localize(StringTable.bti(-2033469686));
        // ExitSeries ignores its arguments, so the null values are not used; it turns manage mode
        // off.
        ExitSeries(null!, null!);

        GetViewModel().IsSeriesMode = false;
    }

    public async void WarmUpAsync()
    {
    }

    /// <summary>
    /// Subscribes to the book store refresh callback.
    /// </summary>
    public void SubscribeServiceEvents()
    {
        // Setting the callback to null first makes Combine(null, d) return just d. The callback
        // then holds exactly this page's ReloadBooks and replaces any handler set before.
        bookStore.Callback = null!;
        bookStore.Callback = (VoidCallback)System.Delegate.Combine(bookStore.Callback, new VoidCallback(ReloadBooks));
    }

    /// <summary>
    /// Logins the check.
    /// </summary>
    /// <returns></returns>
    public async Task LoadBooksAsync(bool isRetry)
    {
        valtara.Business.Failure loginFailure;

        // The cast throws if the main window is not a MainWindow2. Every branch below reports
        // through this window.
        MainWindow2 application = (MainWindow2)System.Windows.Application.Current.MainWindow;

        // On success with true, the view model is rebuilt for the current collection. On success
        // with false, nothing happens.
        FluentResults.Result<bool> logincheck = await bookStore!.RefreshAsync(isRetry);
        if (logincheck.IsSuccess)
        {
            if (logincheck.Value)
            {
                InitializeViewModel(GetViewModel().CurrentCollectionID);
            }
        }
        else
        {
            // Only the first error is inspected. The cast requires it to be a Failure, so the code
            // can be checked.
            loginFailure = (valtara.Business.Failure)logincheck.Errors[0];
            if (loginFailure.Code == valtara.Business.Failure.ErrorCodes.Code888)
            {
                // Not awaited, so this method returns before the update check finishes.
                application.CheckForUpdatesAsync(true);
            }
            else if (loginFailure.Code == 51 || loginFailure.Code == valtara.Business.Failure.ErrorCodes.Code97 || loginFailure.Code == valtara.Business.Failure.ErrorCodes.Code5)
            {
                // Codes 51, Code97 and Code5 all lead to the same dialog navigation on the main
                // window.
                application.NavigateWithDialogAsync();
            }
            else if (loginFailure.Code == valtara.Business.Failure.ErrorCodes.CodeMinus99)
            {
                // This code only writes a line to the console; the user sees nothing.
                System.Console.WriteLine(StringTable.bti(-2033457551));
            }
            else
            {
                // Any other failure code shows the failure's own message.
                application.ShowMessageAsync(loginFailure.Message);
            }
        }
    }

    /// <summary>
    /// Reloads the view model when the book store reports a change.
    /// </summary>
    /// <returns>Whether the book store reported a change.</returns>
    public async Task<bool> RefreshIfNeededAsync()
    {
        // A failed load returns false, the same as "no change", so callers cannot tell the two
        // cases apart.
        FluentResults.Result<bool> refreshCheck = await bookStore.LoadBookDetailsAsync();
        if (refreshCheck.IsSuccess)
        {
            bool needsRefresh = refreshCheck.Value;
            if (needsRefresh)
            {
                // The view model is rebuilt only when the store reports a change, keeping the
                // current collection.
                InitializeViewModel(GetViewModel().CurrentCollectionID);
            }
            return needsRefresh;
        }

        return false;
    }

    /// <summary>
    /// Occurs when [Check App update].
    /// </summary>
    public async void CheckAppUpdateAsync()
    {
        // async void, so an exception here goes to the dispatcher instead of to a caller. The
        // request is made with false.
        FluentResults.Result<valtara.DataAccess.WebService.StoreAPI.Response.GetLatestAutoUpdateAppVerResponse> latestAppVer = await ServiceLocator2.GetFileService()!.GetLatestAutoUpdateAppVerAsync(false);

        if (latestAppVer.IsSuccess)
        {
            valtara.DataAccess.WebService.StoreAPI.Response.GetLatestAutoUpdateAppVerResponse response = latestAppVer.Value;

            // A successful result can still carry a null response; then no prompt is shown.
            if (response is not null)
            {
                // The prompt appears only when the reported version is newer than the running one.
                if (AppHelpers.IsNewerThanCurrent(response.UWPAutoUpdateAppVer))
                {
                    UpdatePromptService appUpd = new UpdatePromptService();
                    // Passes the server's need-update flag and download URL on to the prompt.
                    appUpd!.ShowUpdatePrompt(response.UWPNeedUpdateApp, response.UWPAutoUpdateAppUrl);
                }
            }
        }
    }

    /// <summary>
    /// Occurs when the page is clicked.
    /// </summary>
    private void OnPageMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        // Ignored while a menu is open, so a click that closes the menu keeps focus. Otherwise the
        // placeholder comes back only when the box is empty: the text "ab" gives Hidden, and ""
        // gives Visible.
        if (!contextMenu.IsOpen)
        {
            System.Windows.Input.Keyboard.ClearFocus();
            SearchPlaceholder.Visibility = SearchBox.Text.Length > 0 ? System.Windows.Visibility.Hidden : System.Windows.Visibility.Visible;
        }
    }

    /// <summary>
    /// Occurs when [book content mouse left button down].
    /// </summary>
    private void OnItemMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        // The second click of a double-click has ClickCount 2 and is dropped, so the first click's
        // action does not run twice.
        if (e.ClickCount > 1)
        {
            return;
        }

        // The sender must be a StackPanel. If its DataContext is not a ShelfItemViewModel, the
        // click does nothing.
        ShelfItemViewModel model = (sender as System.Windows.Controls.StackPanel)!.DataContext as ShelfItemViewModel;
        if (model is not null)
        {
            // In manage mode a click only toggles the item's selection and never opens anything.
            if (GetViewModel().IsManageBook)
            {
                GetViewModel().ToggleItemSelection(model);
            }
            else
            {
                if (model.IsSeries)
                {
                    // A series item opens its series view instead of a book.
                    GetViewModel().ShowSeries(model);
                }
                else
                {
                    // Opens the first book with isRead false, so a book that is not downloaded
                    // goes to its detail page instead of being downloaded.
                    OpenBook(System.Linq.Enumerable.FirstOrDefault<valtara.Business.MyBook.Model.Book>(model.Books)!);
                }
            }
        }
    }

    /// <summary>
    /// Occurs when [book content mouse right button down].
    /// </summary>
    private void OnItemMouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        System.Windows.Controls.StackPanel holderPanel = (sender as System.Windows.Controls.StackPanel)!;
        // No context menu is shown in manage mode.
        if (GetViewModel().IsManageBook)
        {
            return;
        }
        object dataContext = holderPanel.DataContext;

        ShowBookContextMenu(sender, dataContext);
    }

    /// <summary>
    /// Books the show on win book.
    /// </summary>
    /// <param name="book">The book.</param>
    private async void OpenBook(valtara.Business.MyBook.Model.Book book)
    {
        // Has no await; it only calls the two-argument overload with isRead false.
        OpenBook(book, false);
    }

    /// <summary>
    /// Occurs when [menu item read click].
    /// </summary>
    private void OnOpenBookMenuClick(object sender, System.Windows.RoutedEventArgs e)
    {
        // The menu item's DataContext is expected to hold the ShelfItemViewModel the menu was
        // built with; only its first book is opened.
        ShelfItemViewModel model = (sender as System.Windows.Controls.MenuItem)!.DataContext as ShelfItemViewModel;
        OpenBook(System.Linq.Enumerable.FirstOrDefault<valtara.Business.MyBook.Model.Book>(model!.Books)!, false);
    }

    /// <summary>
    /// Opens the specified book, or downloads it first when it is not on the device.
    /// </summary>
    private void OpenBook(valtara.Business.MyBook.Model.Book book, bool isRead)
    {
        // Gets the store's current copy of the book by ID. Later checks read this copy, while the
        // expiry check uses the passed object.
        valtara.Business.MyBook.Model.Book currentBook = bookStore.GetBook(book.BookID)!;

        // An expired book is left without any message.
        if (bookStore!.IsExpired(book))
        {
            return;
        }

        // A book whose content type or file type matches these string-table entries shows a
        // 280-wide message dialog and is not opened.
        if (currentBook.ContentType == StringTable.bti(-2033475350) || currentBook.FileType.Equals(StringTable.bti(-2033457588)))
        {
            MessageDialog customMsg = new MessageDialog(StringTable.bti(-2033457597), StringTable.bti(-2033457526));
            customMsg!.SetWidth(280);
            customMsg.Owner = System.Windows.Window.GetWindow(this);
            customMsg.ShowDialog();
            return;
        }

        // A downloaded book is routed by its format: with isUseAlter == 1 by AlterFileType,
        // otherwise by FileType. The alternate-format key goes to NavigateToBookDetail, and any
        // other type goes to NavigateToReader.
        if (BookProgressHelper.IsBookDownloaded(currentBook))
        {

            if (currentBook.isUseAlter == 1)
            {
                if (currentBook.AlterFileType.Equals(StringTable.bti(-2033455287)))
                {
                    NavigateToBookDetail(currentBook);
                }
                else
                {

                    NavigateToReader(currentBook);
                }
            }
            else
            {
                if (currentBook.FileType.Equals(StringTable.bti(-2033455287)))
                {
                    NavigateToBookDetail(currentBook);
                }
                else
                {
                    NavigateToReader(currentBook);
                }
            }
        }
        else
        {
            //新增多格式
            if (currentBook.isUseAlter == -1 && currentBook.AlterIsAvailable)
            {
                //多格式都存在，先判断系统是否设置了首选格式
                //如果没有，则弹出按钮让用户选择
                if (userProfileService.GetCurrentUser()!.PreferredReadingFormat == 1)
                {
                    // Preference 1 uses the same key as the primary-format menu item. isRead
                    // chooses between downloading at once and showing the detail page for that
                    // format.
                    if (isRead)
                    {
                        StartDownload(currentBook, StringTable.bti(-2033475344), false);
                    }
                    else
                    {
                        ShowBookDetail(currentBook, StringTable.bti(-2033475344));
                    }
                }
                else if (userProfileService.GetCurrentUser()!.PreferredReadingFormat == 2)
                {
                    // Preference 2 uses the alternate-format key, the one that StartDownload
                    // serves with BookFileLoader.
                    if (isRead)
                    {
                        StartDownload(currentBook, StringTable.bti(-2033455287), false);
                    }
                    else
                    {
                        ShowBookDetail(currentBook, StringTable.bti(-2033455287));
                    }
                }
                else
                {
                    // With no saved preference, the user chooses in a modal window. If the window
                    // is closed without true, or returns neither message, nothing happens.
                    ConsentPromptWindow formatView = new ConsentPromptWindow();
                    formatView.Owner = System.Windows.Window.GetWindow(this);
                    if (formatView.ShowDialog() == true)
                    {
                        //设置格式，处理下载
                        if (formatView.GetMessage() == StringTable.bti(-2033457249))
                        {
                            if (formatView.GetConsentGiven())
                            {
                                // Saved only when consent is given, so the next open skips the
                                // window and follows the branch for preference 1.
                                userProfileService.SetPreferredReadingFormat(1);
                            }
                            if (isRead)
                            {
                                StartDownload(currentBook, StringTable.bti(-2033475344), false);
                            }
                            else
                            {
                                ShowBookDetail(currentBook, StringTable.bti(-2033475344));
                            }
                        }
                        else if (formatView.GetMessage() == StringTable.bti(-2033457263))
                        {
                            if (formatView.GetConsentGiven())
                            {
                                // Same as above, for the alternate format and preference 2.
                                userProfileService.SetPreferredReadingFormat(2);
                            }
                            if (isRead)
                            {
                                StartDownload(currentBook, StringTable.bti(-2033455287), false);
                            }
                            else
                            {
                                ShowBookDetail(currentBook, StringTable.bti(-2033455287));
                            }
                        }
                    }
                }
            }
            else
            {
                // Only one format applies here. With isUseAlter == 1 the format comes from
                // AlterFileType: the alternate key when it matches, the primary key otherwise.
                if (currentBook.isUseAlter == 1)
                {
                    if (currentBook.AlterFileType.Equals(StringTable.bti(-2033455287)))
                    {
                        if (isRead)
                        {
                            StartDownload(currentBook, StringTable.bti(-2033455287), false);
                        }
                        else
                        {
                            ShowBookDetail(currentBook, StringTable.bti(-2033455287));
                        }
                    }
                    else
                    {
                        if (isRead)
                        {
                            StartDownload(currentBook, StringTable.bti(-2033475344), false);
                        }
                        else
                        {
                            ShowBookDetail(currentBook, StringTable.bti(-2033475344));
                        }
                    }
                }
                else
                {
                    // Any other isUseAlter value uses the book's own FileType. StartDownload
                    // serves it with BookFileLoader only if it equals the alternate key.
                    if (isRead)
                    {
                        StartDownload(currentBook, currentBook.FileType, false);
                    }
                    else
                    {
                        ShowBookDetail(currentBook, currentBook.FileType);
                    }
                }
            }

        }
    }

    public void NavigateToBookDetail(valtara.Business.MyBook.Model.Book book)
    {
        // Drops this page's download handlers before the page is left.
        downloadManager.UnsubscribeAll();

        // The book info is fetched by ID with false and shown in ReaderPage2.
        var eBookView = new ReaderPage2(bookStore!.GetBookInfo(book.BookID, false), false);
        MainWindow2 mainPage = (MainWindow2)Application.Current.MainWindow;
        mainPage.ContentFrame.NavigationService.Navigate(eBookView);
    }

    public void NavigateToReader(valtara.Business.MyBook.Model.Book book)
    {
        // A pack size of 0 or less shows a message and stays on the page. The download handlers
        // stay subscribed in that case.
        if (book.PackSize <= 0)
        {
            MessageBox.Show(StringExtensions.Localize(StringTable.bti(-2033468626)));
            return;
        }

        downloadManager.UnsubscribeAll();

        // The reader gets a fresh BookReaderState for the book ID, not the Book object.
        var audioView = new ReaderPage(new BookReaderState(book.BookID, false), false);
        MainWindow2 mainPage = (MainWindow2)Application.Current.MainWindow;
        mainPage.ContentFrame.NavigationService.Navigate(audioView);
    }

    /// <summary>
    /// Reloads the books after the book store changed.
    /// </summary>
    private async void ReloadBooks()
    {
        // Runs as the book store's callback. It is async void, so callers do not wait for the
        // reload.
        downloadManager.ResumeAll();
        // The selection is cleared before reloading so that no IDs from the old list are carried
        // over.
        viewModel.bookSelection.Clear();
        // Awaited so that LoadBooks reads the store after Add has finished.
        await bookStore.Add(0);
        viewModel.LoadBooks();
        viewModel.ShowSeriesFromSelection();
        // A filter is applied again only when one is set and it is not the All key. ApplyFilter
        // receives null rather than a key.
        if (!string.IsNullOrEmpty(viewModel.filterKey) && viewModel.filterKey != FilterKeys.All)
        {
            GetViewModel().ApplyFilter(null!);
        }
    }

    /// <summary>
    /// Shows the detail page of the book.
    /// </summary>
    /// <param name="book">The book.</param>
    /// <param name="fileType">Type of the file.</param>
    private void ShowBookDetail(valtara.Business.MyBook.Model.Book book, string fileType)
    {
        // As with the other navigations, the download handlers are dropped before leaving.
        downloadManager.UnsubscribeAll();

        // The detail page is created with false and then given the book and the chosen format.
        BookDetailPage overviewView = new BookDetailPage(false);
        overviewView.ShowBook(book, fileType);
        MainWindow2 mainPage = (MainWindow2)Application.Current.MainWindow;
        mainPage.ContentFrame.NavigationService.Navigate(overviewView);

    }

    /// <summary>
    /// Books the context menu.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="dataContext">The item the menu is shown for.</param>
    private void ShowBookContextMenu(object sender, object dataContext)
    {
        // The data context must be a ShelfItemViewModel with at least one book. Every label below
        // reads its first book.
        ShelfItemViewModel model = dataContext as ShelfItemViewModel;
        // Looks the style up through ThemeHelper, while the other menus use FindResource with the
        // same key.
        System.Windows.Style theme = ThemeHelper.FindStyle((object)StringTable.bti(-2033460636));

        contextMenu!.Style = theme;
        contextMenu.Items.Clear();
        // The title entry shows the book name, has no handler and is built with false as the last
        // argument, where all other items pass true.
        System.Windows.Controls.MenuItem defaultMI = MenuItemFactory.CreateMenuItem(System.Linq.Enumerable.FirstOrDefault<valtara.Business.MyBook.Model.Book>(model!.Books!)!.BookName, null, null, null, false);

        System.Windows.Controls.Separator sepLine = new System.Windows.Controls.Separator();

        // The label joins two localized parts with a separator from the string table.
        string str = StringExtensions.Localize(StringTable.bti(-2033470616)) + StringTable.bti(-2033477744) + StringExtensions.Localize(StringTable.bti(-2033470529));
        System.Windows.RoutedEventHandler fd = new System.Windows.RoutedEventHandler(OnRemoveBooksMenuClick);
        // OnRemoveBooksMenuClick reads a list, so the single item is wrapped in one. The same
        // applies to object13 and object14.
        object? object1 = new System.Collections.Generic.List<ShelfItemViewModel>() { model };
        System.Windows.Controls.MenuItem readMI = MenuItemFactory.CreateMenuItem(str, fd, object1, null, true);

        // Label for opening the series link. string3 below uses the same prefix with SubsName.
        string string2 = StringExtensions.Localize(StringTable.bti(-2033470600)) + StringTable.bti(-2033477744) + System.Linq.Enumerable.FirstOrDefault<valtara.Business.MyBook.Model.Book>(model.Books!)!.SeriesName;
        System.Windows.RoutedEventHandler fd2 = new System.Windows.RoutedEventHandler(OnOpenSeriesFolderMenuClick);
        object? object2 = model;
        System.Windows.Controls.MenuItem enterSeriesMI = MenuItemFactory.CreateMenuItem(string2, fd2, object2, null, true);

        string string3 = StringExtensions.Localize(StringTable.bti(-2033470600)) + StringTable.bti(-2033477744) + System.Linq.Enumerable.FirstOrDefault<valtara.Business.MyBook.Model.Book>(model.Books!)!.SubsName;
        System.Windows.RoutedEventHandler fd3 = new System.Windows.RoutedEventHandler(OnOpenSubsFolderMenuClick);
        object? object3 = model;
        System.Windows.Controls.MenuItem enterSubMI = MenuItemFactory.CreateMenuItem(string3, fd3, object3, null, true);

        // What each item does depends on its handler, not its variable name: mobeToMI opens the
        // book link, deleteMI downloads and reads, and readOnlineMI saves the item for download.
        string string4 = StringExtensions.Localize(StringTable.bti(-2033469860));
        System.Windows.RoutedEventHandler fd4 = new System.Windows.RoutedEventHandler(OnOpenBookFolderMenuClick);
        object? object4 = model;
        System.Windows.Controls.MenuItem mobeToMI = MenuItemFactory.CreateMenuItem(string4, fd4, object4, null, true);

        string string5 = StringExtensions.Localize(StringTable.bti(-2033472170));
        System.Windows.RoutedEventHandler fd5 = new System.Windows.RoutedEventHandler(OnOpenBookMenuClick);
        object? object5 = model;
        System.Windows.Controls.MenuItem propertyMI = MenuItemFactory.CreateMenuItem(string5, fd5, object5, null, true);

        string string6 = StringExtensions.Localize(StringTable.bti(-2033473560));
        System.Windows.RoutedEventHandler fd6 = new System.Windows.RoutedEventHandler(OnDownloadAndReadMenuClick);
        object? object6 = model;
        System.Windows.Controls.MenuItem deleteMI = MenuItemFactory.CreateMenuItem(string6, fd6, object6, null, true);

        string string7 = StringExtensions.Localize(StringTable.bti(-2033471621));
        System.Windows.RoutedEventHandler fd7 = new System.Windows.RoutedEventHandler(OnDownloadPrimaryFormatMenuClick);
        object? object7 = model;
        System.Windows.Controls.MenuItem openUseADEMI = MenuItemFactory.CreateMenuItem(string7, fd7, object7, null, true);

        string string8 = StringExtensions.Localize(StringTable.bti(-2033471727));
        System.Windows.RoutedEventHandler fd8 = new System.Windows.RoutedEventHandler(OnDownloadAlternateFormatMenuClick);
        object? object8 = model;
        System.Windows.Controls.MenuItem openUsePDFMI = MenuItemFactory.CreateMenuItem(string8, fd8, object8, null, true);

        string string9 = StringExtensions.Localize(StringTable.bti(-2033473279));
        System.Windows.RoutedEventHandler fd9 = new System.Windows.RoutedEventHandler(OnShowBookWebPageMenuClick);
        object? object9 = model;
        System.Windows.Controls.MenuItem chooseFormatMI = MenuItemFactory.CreateMenuItem(string9, fd9, object9, null, true);

        string string10 = StringExtensions.Localize(StringTable.bti(-2033468970));
        System.Windows.RoutedEventHandler fd10 = new System.Windows.RoutedEventHandler(OnShowBookInfoMenuClick);
        object? object10 = model;
        System.Windows.Controls.MenuItem copyBookPathMI = MenuItemFactory.CreateMenuItem(string10, fd10, object10, null, true);

        string string11 = string.Concat(StringExtensions.Localize(StringTable.bti(-2033470600)), StringTable.bti(-2033477744), System.Linq.Enumerable.FirstOrDefault<valtara.Business.MyBook.Model.Book>(model.Books!)!.BookAuthor);
        System.Windows.RoutedEventHandler fd11 = new System.Windows.RoutedEventHandler(OnOpenAuthorFolderMenuClick);
        object? object11 = model;
        System.Windows.Controls.MenuItem updateMI = MenuItemFactory.CreateMenuItem(string11, fd11, object11, null, true);

        string string12 = StringExtensions.Localize(StringTable.bti(-2033468683));
        System.Windows.RoutedEventHandler fd12 = new System.Windows.RoutedEventHandler(OnOpenBookFolderMenuClick);
        object? object12 = model;
        // A second item with a different label but the same handler as mobeToMI. It is never added
        // to the menu below.
        System.Windows.Controls.MenuItem findBooksMI = MenuItemFactory.CreateMenuItem(string12, fd12, object12, null, true);

        string string13 = StringExtensions.Localize(StringTable.bti(-2033470009));
        System.Windows.RoutedEventHandler fd13 = new System.Windows.RoutedEventHandler(OnRemoveBooksMenuClick);
        object? object13 = new System.Collections.Generic.List<ShelfItemViewModel>() { model };
        System.Windows.Controls.MenuItem readOfflineMI = MenuItemFactory.CreateMenuItem(string13, fd13, object13, null, true);

        string string14 = StringExtensions.Localize(StringTable.bti(-2033469903));
        System.Windows.RoutedEventHandler fd14 = new System.Windows.RoutedEventHandler(OnDownloadBooksMenuClick);
        object? object14 = new System.Collections.Generic.List<ShelfItemViewModel>() { model };
        System.Windows.Controls.MenuItem readOnlineMI = MenuItemFactory.CreateMenuItem(string14, fd14, object14, null, true);

        // The title and separator come first in every variant of the menu.
        contextMenu!.Items.Add(defaultMI);
        contextMenu.Items.Add(sepLine);

        // A series gets only the remove item and the web-page item.
        if (model.IsSeries)
        {
            contextMenu.Items.Add(readMI);
            contextMenu.Items.Add(chooseFormatMI);
        }
        else
        {
            // A single book gets open and remove. The download item is added only if the book is
            // already on the device.
            contextMenu.Items.Add(propertyMI);
            contextMenu.Items.Add(readMI);

            if (BookProgressHelper.IsBookDownloaded(System.Linq.Enumerable.FirstOrDefault<valtara.Business.MyBook.Model.Book>(model.Books!)!))
            {
                contextMenu.Items.Add(readOnlineMI);
            }
            // When both formats exist, two format-specific download items replace the single
            // download-and-read item.
            if (System.Linq.Enumerable.FirstOrDefault<valtara.Business.MyBook.Model.Book>(model.Books!)!.AlterIsAvailable)
            {
                contextMenu.Items.Add(openUseADEMI);
                contextMenu.Items.Add(openUsePDFMI);
            }
            else
            {
                contextMenu.Items.Add(deleteMI);
            }
            contextMenu.Items.Add(chooseFormatMI);

            //如果书是租赁或试阅，则不显示部分右键菜单
            if (string.IsNullOrEmpty(System.Linq.Enumerable.FirstOrDefault<valtara.Business.MyBook.Model.Book>(model.Books!)!.ValidThroughDate))
            {
                // A book with no ValidThroughDate that is a sample gets a rebuilt, shorter menu.
                // Clearing first lets the same MenuItem instances be added again, since a WPF
                // element can have only one parent.
                if (System.Linq.Enumerable.FirstOrDefault<valtara.Business.MyBook.Model.Book>(model.Books!)!.IsSample)
                {
                    contextMenu.Items.Clear();
                    contextMenu.Items.Add(defaultMI);
                    contextMenu.Items.Add(sepLine);
                    contextMenu.Items.Add(propertyMI);
                    contextMenu.Items.Add(readOfflineMI);

                    if (BookProgressHelper.IsBookDownloaded(System.Linq.Enumerable.FirstOrDefault<valtara.Business.MyBook.Model.Book>(model.Books!)!))
                    {
                        contextMenu.Items.Add(readOnlineMI);
                    }
                    if (System.Linq.Enumerable.FirstOrDefault<valtara.Business.MyBook.Model.Book>(model.Books!)!.AlterIsAvailable)
                    {
                        contextMenu.Items.Add(openUseADEMI);
                        contextMenu.Items.Add(openUsePDFMI);
                    }
                    else
                    {
                        contextMenu.Items.Add(deleteMI);
                    }
                }
            }
            else
            {
                // A book with a ValidThroughDate that the store reports as expired keeps only the
                // title, separator and remove items.
                if (bookStore.IsExpired(System.Linq.Enumerable.FirstOrDefault<valtara.Business.MyBook.Model.Book>(model.Books!)!))
                {
                    contextMenu.Items.Clear();
                    contextMenu.Items.Add(defaultMI);
                    contextMenu.Items.Add(sepLine);
                    contextMenu.Items.Add(readOfflineMI);
                }
            }
        }

        // "as Button" gives null when the sender is the StackPanel of a right click.
        contextMenu.PlacementTarget = sender as System.Windows.Controls.Button;
        contextMenu.IsOpen = true;
    }

    /// <summary>
    /// Removes the books of the menu item after confirmation.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
    private async void OnRemoveBooksMenuClick(object sender, System.Windows.RoutedEventArgs e)
    {
        bool result = false;
        // The menu item's DataContext is expected to be a List of items, as built in
        // ShowBookContextMenu and OnCollectionButtonClick.
        List<ShelfItemViewModel>? model = (sender as System.Windows.Controls.MenuItem)!.DataContext as List<ShelfItemViewModel>;
        // Removal needs a network connection. Without one, only a 280-wide message dialog is
        // shown.
        if (NetworkStatus.IsInternetConnected())
        {
            // The view model asks for confirmation. Only a true result reloads the collection by
            // rebuilding the view model.
            result = await viewModel!.ConfirmRemoveAsync(model!);
            if (result)
            {
                InitializeViewModel(GetViewModel().CurrentCollectionID);
            }
        }
        else
        {
            MessageDialog customMsg = new MessageDialog(StringTable.bti(-2033457974), StringTable.bti(-2033457880));
            customMsg!.SetWidth(280);
            customMsg.Owner = System.Windows.Window.GetWindow(this);
            customMsg.ShowDialog();
        }
    }

    /// <summary>
    /// Downloads the book of the menu item in its own format for reading.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
    private async void OnDownloadAndReadMenuClick(object sender, System.Windows.RoutedEventArgs e)
    {
        ShelfItemViewModel? model = (sender as System.Windows.Controls.MenuItem)!.DataContext as ShelfItemViewModel;
        valtara.Business.MyBook.Model.Book book = System.Linq.Enumerable.FirstOrDefault<valtara.Business.MyBook.Model.Book>(model!.Books!)!;

        // The selection is saved and awaited before the download starts.
        await viewModel!.SaveSelectionAsync(new List<ShelfItemViewModel> { model! });
        // Uses the book's own FileType, with isRead true passed on to the download manager.
        StartDownload(book, book.FileType, true);
    }

    /// <summary>
    /// Downloads the book of the menu item in the primary format.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
    private async void OnDownloadPrimaryFormatMenuClick(object sender, System.Windows.RoutedEventArgs e)
    {
        ShelfItemViewModel? model = (sender as System.Windows.Controls.MenuItem)!.DataContext as ShelfItemViewModel;
        valtara.Business.MyBook.Model.Book book = System.Linq.Enumerable.FirstOrDefault<valtara.Business.MyBook.Model.Book>(model!.Books!)!;

        await viewModel!.SaveSelectionAsync(new List<ShelfItemViewModel> { model! });
        // Primary-format key, so StartDownload uses BookPageLoader.
        StartDownload(book, StringTable.bti(-2033475344), false);
    }

    /// <summary>
    /// Downloads the book of the menu item in the alternate format.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
    private async void OnDownloadAlternateFormatMenuClick(object sender, System.Windows.RoutedEventArgs e)
    {
        ShelfItemViewModel? model = (sender as System.Windows.Controls.MenuItem)!.DataContext as ShelfItemViewModel;
        valtara.Business.MyBook.Model.Book book = System.Linq.Enumerable.FirstOrDefault<valtara.Business.MyBook.Model.Book>(model!.Books!)!;

        await viewModel!.SaveSelectionAsync(new List<ShelfItemViewModel> { model! });
        // Alternate-format key, so StartDownload uses BookFileLoader.
        StartDownload(book, StringTable.bti(-2033455287), false);
    }

    /// <summary>
    /// Opens the web page of the book of the menu item.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
    private void OnShowBookWebPageMenuClick(object sender, System.Windows.RoutedEventArgs e)
    {
        // The direct cast throws if the sender is not a MenuItem. Only the first book's ID is
        // used.
        string bookId = System.Linq.Enumerable.FirstOrDefault<valtara.Business.MyBook.Model.Book>((((System.Windows.Controls.MenuItem)sender).DataContext as ShelfItemViewModel)!.Books!)!.BookID;
        var updateWindow = new WebViewWindow2(string.Empty);
        // The address is built from a base part and the book ID followed by a suffix. The window
        // opens without an owner and is not modal.
        updateWindow!.NavigateCombined(StringTable.bti(-2033457270), bookId + StringTable.bti(-2033459146));
        updateWindow.Show();
    }

    /// <summary>
    /// Shows the information dialog of the book of the menu item.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
    private void OnShowBookInfoMenuClick(object sender, System.Windows.RoutedEventArgs e)
    {
        System.Windows.Controls.MenuItem menuitem = (System.Windows.Controls.MenuItem)sender;
        ShelfItemViewModel model = menuitem.DataContext as ShelfItemViewModel;
        System.Windows.Window mainWindow = System.Windows.Application.Current.MainWindow;
        // Modal window owned by the main window, opened for the first book's ID.
        ReviewHost copyWindow = new ReviewHost(System.Linq.Enumerable.FirstOrDefault<valtara.Business.MyBook.Model.Book>(model!.Books!)!.BookID)!;
        copyWindow.Owner = mainWindow;
        copyWindow.ShowDialog();
    }

    /// <summary>
    /// Saves the books of the menu item as selection for download.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
    private async void OnDownloadBooksMenuClick(object sender, System.Windows.RoutedEventArgs e)
    {
        List<ShelfItemViewModel>? model = ((System.Windows.Controls.MenuItem)sender).DataContext as List<ShelfItemViewModel>;

        // The task is discarded, so this handler returns at once and does not see any exception
        // from saving.
        _ = viewModel!.SaveSelectionAsync(model!);
    }

    /// <summary>
    /// Opens the folder of the book.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
    private async void OnOpenBookFolderMenuClick(object sender, System.Windows.RoutedEventArgs e)
    {
        ShelfItemViewModel model = (sender as System.Windows.Controls.MenuItem)!.DataContext as ShelfItemViewModel;
        // The web token is appended after the book ID. Because UseShellExecute is true, the shell
        // opens the combined string with its default handler.
        string path = await userProfileService!.GetWebTokenAsync()!;

        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(StringTable.bti(-2033457906) + System.Linq.Enumerable.FirstOrDefault<valtara.Business.MyBook.Model.Book>(model.Books!)!.BookID + StringTable.bti(-2033457735) + path) { UseShellExecute = true });
    }

    /// <summary>
    /// Opens the folder of the series.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
    private async void OnOpenSeriesFolderMenuClick(object sender, System.Windows.RoutedEventArgs e)
    {
        ShelfItemViewModel model = (sender as System.Windows.Controls.MenuItem)!.DataContext as ShelfItemViewModel;
        string path = await userProfileService!.GetWebTokenAsync()!;

        // The series and subs handlers share the same prefix and differ only in the name they
        // append.
        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(StringTable.bti(-2033457714) + System.Linq.Enumerable.FirstOrDefault<valtara.Business.MyBook.Model.Book>(model.Books!)!.SeriesName + StringTable.bti(-2033457735) + path) { UseShellExecute = true });
    }

    /// <summary>
    /// Opens the folder of the part.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
    private async void OnOpenSubsFolderMenuClick(object sender, System.Windows.RoutedEventArgs e)
    {
        ShelfItemViewModel model = (sender as System.Windows.Controls.MenuItem)!.DataContext as ShelfItemViewModel;
        string path = await userProfileService!.GetWebTokenAsync()!;

        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(StringTable.bti(-2033457714) + System.Linq.Enumerable.FirstOrDefault<valtara.Business.MyBook.Model.Book>(model.Books!)!.SubsName + StringTable.bti(-2033457735) + path) { UseShellExecute = true });
    }

    /// <summary>
    /// Opens the folder of the author.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
    private async void OnOpenAuthorFolderMenuClick(object sender, System.Windows.RoutedEventArgs e)
    {
        ShelfItemViewModel model = (sender as System.Windows.Controls.MenuItem)!.DataContext as ShelfItemViewModel;
        string path = await userProfileService!.GetWebTokenAsync()!;

        // Same pattern, with the author name between the prefix and the token.
        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(StringTable.bti(-2033457745) + System.Linq.Enumerable.FirstOrDefault<valtara.Business.MyBook.Model.Book>(model.Books!)!.BookAuthor + StringTable.bti(-2033457735) + path) { UseShellExecute = true });
    }

    /// <summary>
    /// Occurs when [scroll content mouse wheel].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The e.</param>
    private void OnScrollPreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
    {
        // Custom scroll speed: one standard wheel notch has a Delta of 120 and moves 72 units. A
        // positive Delta (wheel up) lowers the offset.
        double num = e.Delta;
        System.Windows.Controls.ScrollViewer scroll = (System.Windows.Controls.ScrollViewer)sender;
        double num3 = scroll.VerticalOffset - num * 0.6;
        scroll.ScrollToVerticalOffset(num3);
        // Marking the event handled stops the ScrollViewer from also applying its default scroll.
        e.Handled = true;
    }

    /// <summary>
    /// Occurs when the search text changes.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.Windows.Input.KeyEventArgs"/> instance containing the event data.</param>
    private void OnSearchBoxKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
    {
        // Runs on every key release, including keys that do not change the text.
        viewModel.SearchText = SearchBox.Text;
    }

    /// <summary>
    /// Shows the filter menu.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
    private void OnFilterButtonClick(object sender, System.Windows.RoutedEventArgs e)
    {
        // FindResource throws if the style key is missing.
        System.Windows.Style theme = (System.Windows.Style)System.Windows.Application.Current.FindResource(StringTable.bti(-2033460636));
        contextMenu!.Style = theme;
        contextMenu.Items.Clear();

        // Every filter item gets the same current filterDisplay value passed to SetMenuIcon.
        System.Windows.Controls.MenuItem binggoMI = MenuItemFactory.CreateMenuItem(StringExtensions.Localize(FilterKeys.All), new System.Windows.RoutedEventHandler(OnFilterMenuItemClick), null, null, true);
        AppHelpers.SetMenuIcon(binggoMI, GetViewModel().filterDisplay);
        System.Windows.Controls.MenuItem baiduMI = MenuItemFactory.CreateMenuItem(StringExtensions.Localize(FilterKeys.Expired), new System.Windows.RoutedEventHandler(OnFilterMenuItemClick), null, null, true);
        AppHelpers.SetMenuIcon(baiduMI, GetViewModel().filterDisplay);
        System.Windows.Controls.MenuItem zhihuMI = MenuItemFactory.CreateMenuItem(StringExtensions.Localize(FilterKeys.NotExpired), new System.Windows.RoutedEventHandler(OnFilterMenuItemClick), null, null, true);
        AppHelpers.SetMenuIcon(zhihuMI, GetViewModel().filterDisplay);
        System.Windows.Controls.MenuItem zhitieMI = MenuItemFactory.CreateMenuItem(StringExtensions.Localize(FilterKeys.Active), new System.Windows.RoutedEventHandler(OnFilterMenuItemClick), null, null, true);
        AppHelpers.SetMenuIcon(zhitieMI, GetViewModel().filterDisplay);
        System.Windows.Controls.MenuItem shuyiMI = MenuItemFactory.CreateMenuItem(StringExtensions.Localize(FilterKeys.Inactive), new System.Windows.RoutedEventHandler(OnFilterMenuItemClick), null, null, true);
        AppHelpers.SetMenuIcon(shuyiMI, GetViewModel().filterDisplay);
        System.Windows.Controls.MenuItem directMI = MenuItemFactory.CreateMenuItem(StringExtensions.Localize(FilterKeys.Favorite), new System.Windows.RoutedEventHandler(OnFilterMenuItemClick), null, null, true);
        AppHelpers.SetMenuIcon(directMI, GetViewModel().filterDisplay);
        System.Windows.Controls.MenuItem yidianMI = MenuItemFactory.CreateMenuItem(StringExtensions.Localize(FilterKeys.NeedUpdate), new System.Windows.RoutedEventHandler(OnFilterMenuItemClick), null, null, true);
        AppHelpers.SetMenuIcon(yidianMI, GetViewModel().filterDisplay);
        System.Windows.Controls.MenuItem jresuitsMI = MenuItemFactory.CreateMenuItem(StringExtensions.Localize(FilterKeys.Available), new System.Windows.RoutedEventHandler(OnFilterMenuItemClick), null, null, true);
        AppHelpers.SetMenuIcon(jresuitsMI, GetViewModel().filterDisplay);
        System.Windows.Controls.MenuItem baiduwikiMI = MenuItemFactory.CreateMenuItem(StringExtensions.Localize(FilterKeys.Downloaded), new System.Windows.RoutedEventHandler(OnFilterMenuItemClick), null, null, true);
        AppHelpers.SetMenuIcon(baiduwikiMI, GetViewModel().filterDisplay);
        System.Windows.Controls.MenuItem googleMI = MenuItemFactory.CreateMenuItem(StringExtensions.Localize(FilterKeys.NotDownloaded), new System.Windows.RoutedEventHandler(OnFilterMenuItemClick), null, null, true);
        AppHelpers.SetMenuIcon(googleMI, GetViewModel().filterDisplay);

        contextMenu.Items.Add(binggoMI);
        contextMenu.Items.Add(baiduMI);
        contextMenu.Items.Add(zhihuMI);
        contextMenu.Items.Add(zhitieMI);
        contextMenu.Items.Add(shuyiMI);
        contextMenu.Items.Add(directMI);
        contextMenu.Items.Add(yidianMI);
        contextMenu.Items.Add(jresuitsMI);
        contextMenu.Items.Add(baiduwikiMI);
        contextMenu.Items.Add(googleMI);

        contextMenu.PlacementTarget = sender as System.Windows.Controls.Button;
        contextMenu.IsOpen = true;
    }

    /// <summary>
    /// Applies the filter of the clicked menu item.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
    private void OnFilterMenuItemClick(object sender, System.Windows.RoutedEventArgs e)
    {
        // The header is read back and turned into a key with LocalizeAlternate. The header must
        // therefore stay exactly the localized text that was set in OnFilterButtonClick.
        string searchString = ((System.Windows.Controls.MenuItem)sender).Header as string;
        GetViewModel().ApplyFilter(StringExtensions.LocalizeAlternate(searchString));
        // Also leaves manage mode and series mode.
        RefreshButtonLabels();
    }

    /// <summary>
    /// Shows the sort menu.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
    private void OnSortButtonClick(object sender, System.Windows.RoutedEventArgs e)
    {
        System.Windows.Style theme = (System.Windows.Style)System.Windows.Application.Current.FindResource(StringTable.bti(-2033460636));
        contextMenu!.Style = theme;
        contextMenu.Items.Clear();

        // Every sort item gets the current SortBookByTitle value passed to SetMenuIcon.
        System.Windows.Controls.MenuItem titleMI = MenuItemFactory.CreateMenuItem(StringExtensions.Localize(StringConstants.Setting1), new System.Windows.RoutedEventHandler(OnSortMenuItemClick), null, null, true);
        AppHelpers.SetMenuIcon(titleMI, GetViewModel().SortBookByTitle);
        System.Windows.Controls.MenuItem authorMI = MenuItemFactory.CreateMenuItem(StringExtensions.Localize(StringConstants.Setting2), new System.Windows.RoutedEventHandler(OnSortMenuItemClick), null, null, true);
        AppHelpers.SetMenuIcon(authorMI, GetViewModel().SortBookByTitle);
        System.Windows.Controls.MenuItem publisherMI = MenuItemFactory.CreateMenuItem(StringExtensions.Localize(StringConstants.Setting3), new System.Windows.RoutedEventHandler(OnSortMenuItemClick), null, null, true);
        AppHelpers.SetMenuIcon(publisherMI, GetViewModel().SortBookByTitle);
        System.Windows.Controls.MenuItem lastReadTimeMI = MenuItemFactory.CreateMenuItem(StringExtensions.Localize(StringConstants.Setting4), new System.Windows.RoutedEventHandler(OnSortMenuItemClick), null, null, true);
        AppHelpers.SetMenuIcon(lastReadTimeMI, GetViewModel().SortBookByTitle);
        System.Windows.Controls.MenuItem recentlyMI = MenuItemFactory.CreateMenuItem(StringExtensions.Localize(StringConstants.Setting5), new System.Windows.RoutedEventHandler(OnSortMenuItemClick), null, null, true);
        AppHelpers.SetMenuIcon(recentlyMI, GetViewModel().SortBookByTitle);
        System.Windows.Controls.MenuItem downloadTimeMI = MenuItemFactory.CreateMenuItem(StringExtensions.Localize(StringConstants.Setting6), new System.Windows.RoutedEventHandler(OnSortMenuItemClick), null, null, true);
        AppHelpers.SetMenuIcon(downloadTimeMI, GetViewModel().SortBookByTitle);

        contextMenu.Items.Add(titleMI);
        contextMenu.Items.Add(authorMI);
        contextMenu.Items.Add(publisherMI);
        contextMenu.Items.Add(lastReadTimeMI);
        contextMenu.Items.Add(recentlyMI);
        contextMenu.Items.Add(downloadTimeMI);

        contextMenu.PlacementTarget = sender as System.Windows.Controls.Button;
        contextMenu.IsOpen = true;
    }

    /// <summary>
    /// Occurs when [menu item sort by click].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
    private void OnSortMenuItemClick(object sender, System.Windows.RoutedEventArgs e)
    {
        // The header is mapped back to a key in the same way as in the filter handler.
        // LoadCollectionAsync is not awaited, so the labels refresh before loading ends.
        GetViewModel().LoadCollectionAsync(StringExtensions.LocalizeAlternate(((System.Windows.Controls.MenuItem)sender).Header as string));
        RefreshButtonLabels();
    }

    /// <summary>
    /// Occurs when [shelf mode titile click].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
    private void OnShelfButtonClick(object sender, System.Windows.RoutedEventArgs e)
    {
        System.Windows.Style theme = (System.Windows.Style)System.Windows.Application.Current.FindResource(StringTable.bti(-2033460636));

        contextMenu!.Style = theme;
        contextMenu.Items.Clear();

        // Only the third mode item gets SetMenuIcon with the current ShelfModeTitle.
        System.Windows.Controls.MenuItem cardMI = MenuItemFactory.CreateMenuItem(StringExtensions.Localize(ConfigValues.FirstValue), new System.Windows.RoutedEventHandler(OnShelfModeMenuItemClick), null, null, true);
        System.Windows.Controls.MenuItem listMI = MenuItemFactory.CreateMenuItem(StringExtensions.Localize(ConfigValues.SecondValue), new System.Windows.RoutedEventHandler(OnShelfModeMenuItemClick), null, null, true);
        System.Windows.Controls.MenuItem treeMI = MenuItemFactory.CreateMenuItem(StringExtensions.Localize(ConfigValues.ThirdValue), new System.Windows.RoutedEventHandler(OnShelfModeMenuItemClick), null, null, true);
        AppHelpers.SetMenuIcon(treeMI, GetViewModel().ShelfModeTitle);

        contextMenu.Items.Add(cardMI);
        contextMenu.Items.Add(listMI);
        contextMenu.Items.Add(treeMI);

        contextMenu.PlacementTarget = sender as System.Windows.Controls.Button;
        contextMenu.IsOpen = true;
    }

    /// <summary>
    /// Changes the shelf mode to the clicked menu item.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
    private void OnShelfModeMenuItemClick(object sender, System.Windows.RoutedEventArgs e)
    {
        GetViewModel().ChangeShelfMode(StringExtensions.LocalizeAlternate(((System.Windows.Controls.MenuItem)sender).Header as string));
        // After the mode change, the search is cleared, the series items are emptied and the item
        // count is reset.
        OnClearSearchButtonClick(null!, null!);
    }

    /// <summary>
    /// Occurs when [menu series click].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
    private void OnShowSeriesButtonClick(object sender, System.Windows.RoutedEventArgs e)
    {
        // This button turns manage mode on; ExitSeries turns it off.
        GetViewModel().SetManageMode(true);
    }

    /// <summary>
    /// Occurs when [button more click].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
    private void OnCollectionButtonClick(object sender, System.Windows.RoutedEventArgs e)
    {
        // The same list instance becomes the data of every item in this menu.
        System.Collections.Generic.List<ShelfItemViewModel> selectedBooks = GetViewModel().GetSelectedItems();

        System.Windows.Controls.MenuItem readMI = MenuItemFactory.CreateMenuItem(StringExtensions.Localize(StringTable.bti(-2033470616)) + StringTable.bti(-2033477744) + StringExtensions.Localize(StringTable.bti(-2033470529)), new System.Windows.RoutedEventHandler(OnRemoveBooksMenuClick), selectedBooks, null, true);
        System.Windows.Controls.MenuItem readOfflineMI = MenuItemFactory.CreateMenuItem(StringExtensions.Localize(StringTable.bti(-2033469903)), new System.Windows.RoutedEventHandler(OnDownloadBooksMenuClick), selectedBooks, null, true);
        System.Windows.Controls.MenuItem exportMI = MenuItemFactory.CreateMenuItem(StringExtensions.Localize(StringTable.bti(-2033471510)), new System.Windows.RoutedEventHandler(viewModel!.OnMoveBooksClick), selectedBooks, null, true);
        System.Windows.Controls.MenuItem moveToCollectionMI = MenuItemFactory.CreateMenuItem(StringExtensions.Localize(StringTable.bti(-2033471547)), new System.Windows.RoutedEventHandler(viewModel!.OnDeleteBooksClick), selectedBooks, null, true);
        // Both submenus have no handler of their own; their children, one per collection, carry
        // the view model handlers.
        System.Windows.Controls.MenuItem subMI_1 = MenuItemFactory.CreateMenuItem(StringExtensions.Localize(StringTable.bti(-2033470626)), null, selectedBooks, null, true);
        System.Windows.Controls.MenuItem subMI_2 = MenuItemFactory.CreateMenuItem(StringExtensions.Localize(StringTable.bti(-2033470218)), null, selectedBooks, null, true);

        collectionStore!.GetCollections();
        foreach (valtara.DataAccess.Database.CollectionDB.CollectionDBTable oneRecord in collectionStore.GetCollections())
        {
            // The entry for the current collection is built with false as the last argument, and
            // all other entries with true.
            bool flag = GetViewModel().CurrentCollectionID != oneRecord.collection_id;
            // The collection ID becomes the item's data for OnRemoveFromCollectionClick; subMI_2
            // does the same for OnAddToCollectionClick.
            subMI_1.Items.Add(MenuItemFactory.CreateMenuItem(oneRecord.collection_name, new System.Windows.RoutedEventHandler(viewModel!.OnRemoveFromCollectionClick), oneRecord.collection_id, null, flag));
            subMI_2.Items.Add(MenuItemFactory.CreateMenuItem(oneRecord.collection_name, new System.Windows.RoutedEventHandler(viewModel!.OnAddToCollectionClick), oneRecord.collection_id, null, flag));
        }

        // Items are cleared only here. Style is not set in this method, so the menu keeps the
        // style of the last menu shown.
        contextMenu.Items.Clear();
        bool flag2 = false;
        contextMenu.Items.Add(readMI);

        // The download item is added once if any book of any selected item is downloaded. For
        // example, with item A not downloaded and item B holding one downloaded book, it is added
        // when B is reached, and flag2 ends both loops.
        foreach (ShelfItemViewModel selectedBook in selectedBooks)
        {
            foreach (valtara.Business.MyBook.Model.Book oneBook in selectedBook.Books!)
            {
                if (BookProgressHelper.IsBookDownloaded(oneBook))
                {
                    contextMenu.Items.Add(readOfflineMI);
                    flag2 = true;
                    break;
                }
            }
            if (flag2)
            {
                break;
            }
        }

        // For the default collection ID, the same one the parameterless constructor uses, only the
        // first submenu is offered. Other collections add the move, delete and both submenus.
        if (viewModel.CurrentCollectionID == StringTable.bti(-2033478618))
        {
            contextMenu.Items.Add(subMI_1);
        }
        else
        {
            contextMenu.Items.Add(exportMI);
            contextMenu.Items.Add(moveToCollectionMI);
            contextMenu.Items.Add(subMI_1);
            contextMenu.Items.Add(subMI_2);
        }

        contextMenu.PlacementTarget = sender as System.Windows.Controls.Button;
        contextMenu.IsOpen = true;
    }

    /// <summary>
    /// Occurs when [button sel click].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
    private void OnManageButtonClick(object sender, System.Windows.RoutedEventArgs e)
    {
        // Selects or clears all items through the view model.
        GetViewModel().ToggleSelectAll();
    }

    /// <summary>
    /// Occurs when [button series click].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
    public void ExitSeries(object sender, System.Windows.RoutedEventArgs e)
    {
        // Public and called with null arguments from RefreshButtonLabels; neither argument is
        // used.
        GetViewModel().SetManageMode(false);
    }

    /// <summary>
    /// Clears the search and resets the shown items.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
    private void OnClearSearchButtonClick(object sender, System.Windows.RoutedEventArgs e)
    {
        // The view model's search is cleared only when the box has text, but the label and series
        // resets below always run.
        if (!string.IsNullOrEmpty(SearchBox.Text))
        {
            SearchBox.Text = string.Empty;
            GetViewModel().ClearSearch();
        }
        RefreshButtonLabels();

        // Series items are emptied so that the grid does not keep showing the last series.
        if (viewModel.SeriesItems is not null)
        {
            //when search, reset SeriesItems, clear the grid view
            GetViewModel().SeriesItems.Clear();
        }

        // The item count goes back to the full book list. For example, 40 books give 40 even if a
        // search showed 3.
        viewModel.itemCount = viewModel.BookList.Count;
        GetViewModel().UpdateTitleHeader(null!);
    }

    /// <summary>
    /// Starts downloading the book in the given format.
    /// </summary>
    /// <param name="book">The book.</param>
    /// <param name="fileType">Type of the file.</param>
    /// <param name="isRead">Whether the book is opened after the download.</param>
    private void StartDownload(valtara.Business.MyBook.Model.Book book, string fileType, bool isRead)
    {
        // Without a network connection, a 280-wide message dialog is shown. No loader is created
        // and the book's state stays as it was.
        if (!NetworkStatus.IsInternetConnected())
        {
            MessageDialog customMsg = new MessageDialog(StringTable.bti(-2033459154), StringTable.bti(-2033457880));
            customMsg.SetWidth(280);
            customMsg.Owner = System.Windows.Window.GetWindow(this);
            customMsg.ShowDialog();
            return;
        }

        // The folder is the data folder, a separator, the user name and the separator again.
        string userFolder = string.Concat(AppPaths.GetDataFolder(), StringTable.bti(-2033479443), userProfileService!.GetCurrentUser().UserName, StringTable.bti(-2033479443));
        IEventSubscriber loader;
        // Only the alternate-format key selects BookFileLoader. Any other value goes to
        // BookPageLoader, including null, because Equals is called on the constant.
        if (StringTable.bti(-2033455287).Equals(fileType))
        {
            loader = new BookFileLoader(book.BookID, bookStore, userFolder);
        }
        else
        {
            loader = new BookPageLoader(book.BookID, bookStore, userFolder);
        }

        // The ID is removed from the selection. OnDownloadCompleted marks a book in the selection
        // only when its ID is still there at completion.
        if (GetViewModel().bookSelection.ContainsKey(book.BookID))
        {
            GetViewModel().bookSelection.Remove(book.BookID);
        }

        // Set before Enqueue so that the item shows the starting state at once.
        book.DownloadState = DownloadState.STARTING;
        downloadManager.Enqueue(loader, isRead);
    }

    /// <summary>
    /// Updates the progress of the downloading book.
    /// </summary>
    private void OnDownloadProgress(DownloadManager manager, IEventSubscriber subscriber)
    {
        // The book ID is compared below and the progress scaled into a percentage.
        System.Console.WriteLine(StringTable.bti(-2033459191), subscriber.GetId(), subscriber.GetProgress());
        // Items are matched only by the ID of their first book, and the first match ends the loop.
        // A progress of 0.25 is stored as 25.
        foreach (ShelfItemViewModel item in viewModel.GetActiveItems())
        {
            if (System.Linq.Enumerable.FirstOrDefault<valtara.Business.MyBook.Model.Book>(item.Books)!.BookID == subscriber.GetId())
            {
                System.Linq.Enumerable.FirstOrDefault<valtara.Business.MyBook.Model.Book>(item.Books)!.DownloadPercent = subscriber.GetProgress() * 100f;
                System.Linq.Enumerable.FirstOrDefault<valtara.Business.MyBook.Model.Book>(item.Books)!.DownloadState = DownloadState.RUNNING;
                return;
            }
        }
    }

    /// <summary>
    /// Marks the downloaded book as completed.
    /// </summary>
    private void OnDownloadCompleted(DownloadManager manager, IEventSubscriber subscriber)
    {
        // Handles the manager's removed event. The match sets the book to completed and flags the
        // item as finished.
        foreach (ShelfItemViewModel item in viewModel.GetActiveItems())
        {
            if (System.Linq.Enumerable.FirstOrDefault<valtara.Business.MyBook.Model.Book>(item.Books)!.BookID == subscriber.GetId())
            {
                System.Linq.Enumerable.FirstOrDefault<valtara.Business.MyBook.Model.Book>(item.Books)!.DownloadState = DownloadState.COMPLETED;
                item.IsBookDownloadFinish = true;
                // Break and return both end the loop. The selection is set to true only when the
                // ID is still in it.
                if (!GetViewModel().bookSelection.ContainsKey(System.Linq.Enumerable.FirstOrDefault<valtara.Business.MyBook.Model.Book>(item.Books)!.BookID))
                {
                    break;
                }
                GetViewModel().bookSelection[System.Linq.Enumerable.FirstOrDefault<valtara.Business.MyBook.Model.Book>(item.Books)!.BookID] = true;
                return;
            }
        }
    }

    /// <summary>
    /// Resets the progress of the canceled book.
    /// </summary>
    private void OnDownloadCanceled(DownloadManager manager, IEventSubscriber subscriber)
    {
        // Handles the manager's failed event: progress goes back to 0 and the state becomes
        // canceled.
        foreach (ShelfItemViewModel item in viewModel.GetActiveItems())
        {
            if (System.Linq.Enumerable.FirstOrDefault<valtara.Business.MyBook.Model.Book>(item.Books)!.BookID == subscriber.GetId())
            {
                System.Linq.Enumerable.FirstOrDefault<valtara.Business.MyBook.Model.Book>(item.Books)!.DownloadPercent = 0d;
                System.Linq.Enumerable.FirstOrDefault<valtara.Business.MyBook.Model.Book>(item.Books)!.DownloadState = DownloadState.CANCELED;
                return;
            }
        }
    }

    /// <summary>
    /// Reloads the shown collection.
    /// </summary>
    public void RefreshCollection()
    {
        // The search is cleared first. The items control is then detached before the cache is
        // released, so its bindings do not read the released cache, and bound again before
        // LoadShelf.
        OnClearSearchButtonClick(null!, null!);
        BookItemsControl.DataContext = null;
        viewModel.ReleaseBookCache();
        BookItemsControl.DataContext = GetViewModel();
        viewModel.LoadShelf();
    }

    /// <summary>
    /// Downloads and reads the book of the item.
    /// </summary>
    private void OnReadItemButtonClick(object sender, System.Windows.RoutedEventArgs e)
    {
        // The read button passes isRead true, so a book that is not downloaded is downloaded
        // instead of showing its detail page.
        ShelfItemViewModel? model = ((System.Windows.Controls.Button)sender).DataContext as ShelfItemViewModel;
        if (model is not null)
        {
            OpenBook(System.Linq.Enumerable.FirstOrDefault<valtara.Business.MyBook.Model.Book>(model.Books)!, true);
        }
    }

    /// <summary>
    /// Cancels the download of the book of the item.
    /// </summary>
    private void OnCancelDownloadButtonClick(object sender, System.Windows.RoutedEventArgs e)
    {
        ShelfItemViewModel? model = ((System.Windows.Controls.Button)sender).DataContext as ShelfItemViewModel;
        // Removes the first book's download by ID. The model must not be null.
        downloadManager.Remove(System.Linq.Enumerable.FirstOrDefault<valtara.Business.MyBook.Model.Book>(model!.Books)!.BookID);
    }

    /// <summary>
    /// Occurs when [textbox mouse down].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
    private void OnSearchBoxPreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {

        // The placeholder is hidden on every press in the box; OnPageMouseDown shows it again when
        // the box is empty.
        SearchPlaceholder!.Visibility = System.Windows.Visibility.Hidden;
    }

    /// <summary>
    /// Shows the context menu of the item.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
    private void OnItemMoreButtonClick(object sender, System.Windows.RoutedEventArgs e)
    {
        // No item menu is shown in manage mode, the same as for a right click.
        if (!GetViewModel().IsManageBook)
        {
            object dataContext = ((System.Windows.Controls.Button)sender).DataContext;
            ShowBookContextMenu(sender, dataContext);
        }
    }

    /// <summary>
    /// Passes the mouse down of the header to the main window.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
    private void OnHeaderGridMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        // Hands the mouse-down on the header to the main window; the cast throws if the window is
        // not a MainWindow2.
        MainWindow2 mainWindow = (MainWindow2)Application.Current.MainWindow;
        mainWindow.OnGridMouseDown(sender, e);
    }

    /// <summary>
    /// Downloads the selected books.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
    private void OnDownloadButtonClick(object sender, System.Windows.RoutedEventArgs e)
    {
        // The selection is read before manage mode is left.
        System.Collections.Generic.List<ShelfItemViewModel> selectedBooks = GetViewModel().GetSelectedItems();

        GetViewModel().SetManageMode(false);

        // Remembers the answer to the format question for the rest of this batch, so the user is
        // asked at most once while an answer has been given.
        string fileFormat = null!;

        foreach (ShelfItemViewModel oneb in selectedBooks)
        {
            foreach (valtara.Business.MyBook.Model.Book newBook in oneb.Books!)
            {
                // Books with both formats and no fixed choice follow the saved preference: 1 gives
                // the primary key and 2 the alternate key.
                if (newBook.isUseAlter == -1 && newBook.AlterIsAvailable)
                {
                    if (userProfileService.GetCurrentUser()!.PreferredReadingFormat == 1)
                    {
                        StartDownload(newBook, StringTable.bti(-2033475344), false);
                        continue;
                    }
                    if (userProfileService.GetCurrentUser()!.PreferredReadingFormat == 2)
                    {
                        StartDownload(newBook, StringTable.bti(-2033455287), false);
                        continue;
                    }

                    if (fileFormat is null)
                    {
                        // Yes selects the alternate key and No the primary key. Any other result
                        // skips this book and leaves fileFormat null, so the next book with both
                        // formats asks again.
                        switch (WPFCustomMessageBox.CustomMessageBox.ShowYesNo(StringTable.bti(-2033459096), string.Empty, StringTable.bti(-2033457263), StringTable.bti(-2033457249)))
                        {
                            case MessageBoxResult.Yes:
                                fileFormat = StringTable.bti(-2033455287);
                                StartDownload(newBook, fileFormat, false);
                                break;
                            case MessageBoxResult.No:
                                fileFormat = StringTable.bti(-2033475344);
                                StartDownload(newBook, fileFormat, false);
                                break;
                            default:
                                break;
                        }
                        continue;
                    }
                    // A later book with both formats reuses the first answer without asking.
                    StartDownload(newBook, fileFormat, false);
                    continue;
                }

                // With isUseAlter == 1 the format comes from AlterFileType, the same rule as in
                // OpenBook.
                if (newBook.isUseAlter == 1)
                {
                    if (newBook.AlterFileType.Equals(StringTable.bti(-2033455287)))
                    {
                        StartDownload(newBook, StringTable.bti(-2033455287), false);
                    }
                    else
                    {
                        StartDownload(newBook, StringTable.bti(-2033475344), false);
                    }
                    continue;
                }

                // Any other book downloads in its own FileType.
                StartDownload(newBook, newBook.FileType, false);
            }
        }
    }
}
