/*
 * Shows a book inside a WebView2 control and keeps its reading position in step with the view
 * model, the slider, the popups and the window. The constructor builds the view model and then
 * sets up WebView2 asynchronously; the book is loaded only once the web view core exists. Each
 * finished navigation injects the content and settings by script, counts pages and restores the
 * position. Position moves on a 0–10000 scale: Rows mode turns it into a page index times the page
 * width read from the page, and Vertical mode into a share of the scroll extent returned by
 * GetProgress. Static fields keep the window state from before full screen across page instances,
 * and the web view is released on unload or application exit.
 */
using valtara.Business.MyBook.Model;
using valtara.UI.Epub;
using Microsoft.Web.WebView2.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using WPFCustomMessageBox;
using Page = System.Windows.Controls.Page;

namespace App.Ui
{
    public sealed partial class ReaderPage2 : Page, IReadingProgressView, IMessageView
    {
        /// <summary>
        /// Saved window state, style and resize mode from before full screen. They are static so a
        /// new ReaderPage2 opened through OpenBook while borderless can still restore them on exit.
        /// </summary>
        private static WindowState fullBeforeWindowState;
        private static WindowStyle fullBeforeWindowStyle;
        private static ResizeMode fullBeforeResizeMode;
        /// <summary>
        /// Host window, set in Page_Loaded; its handlers are removed in Page_Unloaded and it is
        /// unprotected in ReleaseHostAsync.
        /// </summary>
        private Window window;
        /// <summary>
        /// Set in InitializeControls, which runs only after WebView2 is ready.
        /// </summary>
        internal static BookInfo CurrentBook;
        internal EpubReaderViewModel ViewModel;
        public BookGroup PageList;
        public BookGroup ChapterList;
        public string DisplayText;
        public int PendingCount = 0;
        /// <summary>
        /// True when the page was built with isBack; Page_Loaded then removes one back entry and
        /// clears the flag so this happens only once.
        /// </summary>
        private bool _isDisplayedOnceFlag;
        /// <summary>
        /// False while NavigationCompleted injects content and restores position; Page_KeyDown
        /// ignores all keys until it is set true again, whether navigation succeeded or failed.
        /// </summary>
        private bool _focusFlag;

        /// <summary>
        /// A single menu is rebuilt for fonts, sizes, themes and memos, so each builder clears it
        /// first; its background follows the theme through SetContextMenuBackgroundColor.
        /// </summary>
        private ContextMenu _contextMenu = new ContextMenu();
        /// <summary>
        /// These names tell which list control raised ShowMessage or ShowError, by comparing the
        /// passed name with them.
        /// </summary>
        private string _pageListName = StringTable.bti(-2033510998);
        private string _chapterListName = StringTable.bti(-2033467481);
        private string _contentsListPopupName2 = string.Empty;

        /// <summary>
        /// One-shot debounce timer for the slider. It starts disabled, timer_Start restarts it, and
        /// its Tick handler disables it again before jumping.
        /// </summary>
        private DispatcherTimer _timer = new DispatcherTimer { Interval = new TimeSpan(0, 0, 0, 0, 300), IsEnabled = false };
        /// <summary>
        /// Whether the main window was wider than tall at the last layout check; settings are
        /// pushed again only when this flips.
        /// </summary>
        private bool _isGrid = true;

        /// <summary>
        /// Order matters: InitializeViewModel must run before InitializeWebView2 and
        /// SetContextMenuBackgroundColor because both use ViewModel. InitializeWebView2 is async
        /// void, so the constructor returns before the book is loaded.
        /// </summary>
        internal ReaderPage2(BookInfo book, bool isBack = false)
        {
            InitializeComponent();
            InitializeViewModel();
            InitializeWebView2(book);
            SetContextMenuBackgroundColor();
            _timer.Tick += new EventHandler(_timer_Tick);
            _isDisplayedOnceFlag = isBack;
            // Releases the web view if the application exits while this page is shown;
            // Page_Unloaded removes the subscription.
            Application.Current.Exit += SetContextMenuBackgroundColor;
        }

        /// <summary>
        /// Converts the theme's colour string from the view model into a brush for the shared
        /// context menu.
        /// </summary>
        private void SetContextMenuBackgroundColor()
        {
            var background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(ViewModel.GetThemeBackgroundColor()));
            _contextMenu.Background = background;
        }

        /// <summary>
        /// Exit handler overload; it only releases the host.
        /// </summary>
        private void SetContextMenuBackgroundColor(object sender, ExitEventArgs e)
        {
            ReleaseHostAsync();
        }

        /// <summary>
        /// Called only from InitializeWebView2 after the core exists, so ViewModel.Load can drive
        /// navigation. The page passes itself as the view the model reports back to.
        /// </summary>
        private void InitializeControls(BookInfo book)
        {
            CurrentBook = book;
            TitleText.Text = CurrentBook.fwg;
            ViewModel.Load(CurrentBook, this);
        }

        private void InitializeViewModel()
        {
            ViewModel = new EpubReaderViewModel();
            ChapterList = new BookGroup(_chapterListName);
            PageList = new BookGroup(_pageListName);
            this.DataContext = ViewModel;
        }

        /// <summary>
        /// Wires window-level events, applies the theme, hands both list controls this page as
        /// handler and their groups, and protects the window. Handlers hooked here are removed in
        /// Page_Unloaded or ReleaseHostAsync.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            if (_isDisplayedOnceFlag)
            {
                // Drops the reader page this one replaced, so going back skips it.
                NavigationService.RemoveBackEntry();
                _isDisplayedOnceFlag = false;
            }

            Application.Current.MainWindow.Deactivated += MainWindow_Deactivated;
            window = Window.GetWindow(this);
            window.LocationChanged += Win_LocationChanged;
            window.SizeChanged += Win_SizeChanged;
            var mainWin = (MainWindow2)Application.Current.MainWindow;
            mainWin.SetTheme(ThemeColor.LINK);
            AppHelpers.SetWindowProtected(true, window);
            ChapterListControl.SetHandler(this);
            ChapterListControl.SetItems(ChapterList);
            PageListControl.SetHandler(this);
            PageListControl.SetItems(PageList);
            window.KeyDown += Page_KeyDown;
            window.Focus();

            // Keeps full screen on when the view model still has it set, for example after
            // OpenBook swaps in a new reader page.
            if (ViewModel.FullScreenMode) SetWindowStateFull(true);
        }

        /// <summary>
        /// Closes popups when the window moves and rechecks layout, because popups stay where they
        /// were opened.
        /// </summary>
        private void Win_LocationChanged(object sender, EventArgs e)
        {
            CloseAllPopup();
            _timer_Tick();
        }

        private void Win_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            _timer_Tick();
        }

        /// <summary>
        /// Layout check, separate from the timer's Tick overload. Vertical mode always hides the
        /// chapter buttons. Rows mode shows them only on a landscape main window: 1200×800 shows
        /// them, 800×1200 hides them.
        /// </summary>
        private void _timer_Tick()
        {
            var mainWin = (MainWindow2)Application.Current.MainWindow;
            if (ViewModel.CurrentReadMode == ScrollDirection.Vertical)
            {
                ViewModel.IsHideChangeChapterButton = true;
            }
            else
            {
                if (mainWin.ActualWidth > mainWin.ActualHeight)
                {
                    ViewModel.IsHideChangeChapterButton = false;
                }
                else
                {
                    ViewModel.IsHideChangeChapterButton = true;
                }
            }

            // Re-sends settings only when the orientation flips. Resizing 1000×900 to 900×1000
            // pushes once; further portrait resizes push nothing.
            var is_grid = mainWin.ActualWidth > mainWin.ActualHeight;

            if (is_grid != _isGrid)
            {
                PushSettingsAsync();
            }
            _isGrid = is_grid;
        }

        /// <summary>
        /// Unhooks handlers added in the constructor and Page_Loaded; the Deactivated handler is
        /// removed inside ReleaseHostAsync.
        /// </summary>
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            Application.Current.Exit -= SetContextMenuBackgroundColor;
            window.LocationChanged -= Win_LocationChanged;
            window.SizeChanged -= Win_SizeChanged;
            window.KeyDown -= Page_KeyDown;
            ReleaseHostAsync();
        }

        // リソースを解放する
        public async void ReleaseHostAsync()
        {
            // Checked because there may be no main window left to unhook from at this point.
            if (Application.Current.MainWindow != null)
            {
                Application.Current.MainWindow.Deactivated -= MainWindow_Deactivated;
            }

            AppHelpers.SetWindowProtected(false, window);

            // Progress is refreshed before the web view is disposed.
            ViewModel.RefreshProgress();
            WebView.Dispose();
        }

        /// <summary>
        /// Losing focus closes every popup and reloads view model state with false.
        /// </summary>
        private void MainWindow_Deactivated(object sender, EventArgs e)
        {
            CloseAllPopup();
            ViewModel.Load(false);
        }

        private void CloseAllPopup()
        {
            ToolbarPopup.IsOpen = false;
            NavigationPopup.IsOpen = false;
            SettingsPopup.IsOpen = false;
            ChapterPopup.IsOpen = false;
            PagePopup.IsOpen = false;
            SharePopup.IsOpen = false;
        }

        /// <summary>
        /// Opens the navigation popup unless the share popup is open; the settings popup is closed
        /// either way.
        /// </summary>
        public void ShowPagePopup()
        {
            if (!SharePopup.IsOpen)
            {
                NavigationPopup.IsOpen = true;
            }
            SettingsPopup.IsOpen = false;
        }

        /// <summary>
        /// Swaps navigation for settings. The settings popup sits 85 down when the toolbar is open,
        /// otherwise 25.
        /// </summary>
        public void ShowNavigationPopup()
        {
            NavigationPopup.IsOpen = false;
            SettingsPopup.IsOpen = true;
            SettingsPopup.VerticalOffset = ToolbarPopup.IsOpen ? 85 : 25;
        }

        /// <summary>
        /// Creates the environment with its user data folder under AppPaths.AppDataPath and waits
        /// for the core before hooking events. It exposes a ScriptingObject so page scripts can
        /// call back into this page. The view stays hidden until the first navigation completes.
        /// InitializeControls comes last because it starts loading the book.
        /// </summary>
        private async void InitializeWebView2(BookInfo book)
        {
            var env = await CoreWebView2Environment.CreateAsync(null, AppPaths.AppDataPath, null);
            await WebView.EnsureCoreWebView2Async(env);
            WebView.NavigationCompleted += WebView2_NavigationCompleted;
            WebView.CoreWebView2.NavigationStarting += WebView2_NavigationStarting;
            WebView.CoreWebView2.AddHostObjectToScript(StringTable.bti(-2033511190), new ScriptingObject(this));
            WebView.Visibility = Visibility.Hidden;
            InitializeControls(book);
        }

        /// <summary>
        /// After each successful navigation, blocks keys, fixes the layout, rewrites the loaded
        /// HTML with the current page width and scroll start, and injects it with the settings
        /// document. It then sets TotalPage, places the view by which pack was loaded, shows it and
        /// re-enables keys.
        /// </summary>
        private async void WebView2_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            if (e.IsSuccess)
            {
                _focusFlag = false;
                _timer_Tick();
                // Page width and scroll start are read before the HTML is rewritten, because the
                // rewrite takes both.
                var ratio = await ReadPageRatioAsync();
                var position = await ReadScrollPositionAsync();
                ViewModel.LoadedHtml = ContentRewriter.RewriteXmlImageSources(ViewModel.LoadedHtml, ViewModel.CurrentFilePath, ratio, position);
                SettingsPopup.IsOpen = false;
                NavigationPopup.IsOpen = false;
                try
                {
                    // A script failure here only shows its message; the rest of the restore still
                    // runs.
                    await WebView.ExecuteScriptAsync(StringTable.bti(-2033511079), ViewModel.LoadedHtml, ViewModel.BuildHtmlDocument());
                    await WebView.ExecuteScriptAsync(StringTable.bti(-2033511104), ViewModel.IsReaderTransitionEnabled);
                    ViewModel.TotalPage = await ComputePageCountAsync();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }

                // Rows mode uses a zero interval, so a slider change jumps at the next dispatcher
                // pass. Vertical mode waits 300 ms after the last change.
                if (ViewModel.CurrentReadMode == ScrollDirection.Rows)
                {
                    _timer.Interval = new TimeSpan(0, 0, 0, 0, 0);
                }
                else
                {
                    _timer.Interval = new TimeSpan(0, 0, 0, 0, 300);
                }

                ViewModel.TotalPage = await ComputePageCountAsync();
                // Three cases. PreviousChapterPage scrolls to the full extent, which is the end.
                // ChapterStartPosition or PreviousChapterOffset starts at page 0. Any other value
                // is treated as a 0–10000 position.
                if (ViewModel.LoadedPackIndex == ViewModel.PreviousChapterPage)
                {
                    if (ViewModel.CurrentReadMode == ScrollDirection.Rows)
                    {
                        // GetPercent returns the same total that ComputePageCountAsync divides, so
                        // passing it as the offset places Rows mode at its end.
                        var percent = await GetPercent();
                        _ = WebView.ExecuteScriptAsync(StringTable.bti(-2033511402), percent);
                    }
                    else
                    {
                        // GetProgress returns the full scroll extent; used directly as the offset,
                        // it places Vertical mode at its end.
                        var progress = await GetProgress();
                        _ = WebView.ExecuteScriptAsync(StringTable.bti(-2033511142), progress);
                    }
                }
                else if (ViewModel.LoadedPackIndex == ViewModel.ChapterStartPosition ||
                    ViewModel.LoadedPackIndex == ViewModel.PreviousChapterOffset)
                {
                    // Starting at the beginning; GetProgress is awaited only to refresh
                    // PackEndValue.
                    ViewModel.CurrentPage = 0;
                    await GetProgress();
                    if (ViewModel.CurrentReadMode == ScrollDirection.Vertical)
                    {
                        WebView2_IncrementPosition(0);
                    }
                }
                else
                {
                    // LoadedPackIndex is used as a 0–10000 position here; for example, 5000 lands
                    // halfway through.
                    WebView2_IncrementPosition(ViewModel.LoadedPackIndex);
                }
                // Shown only after positioning, so the reader never sees the jump.
                WebView.Visibility = Visibility.Visible;

                // On older Windows versions, focus is moved into the web view after a 500 ms wait.
                if (ViewModel.IsWindowsBelow8)
                {
                    await Task.Delay(500);
                    WebView.Focus();
                }
                _focusFlag = true;
            }
            else
            {
                // A failed navigation still re-enables keys, so the reader is not left unable to
                // navigate.
                _focusFlag = true;
            }
        }

        /// <summary>
        /// Cancels navigation to any URI containing one of the listed fixed strings and opens it in
        /// an ImageViewerWindow. The path is built from the directory of CurrentFilePath and the
        /// URI with a fixed prefix removed, then one substring is replaced and forward slashes
        /// become backslashes.
        /// </summary>
        private void WebView2_NavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
        {
            if (e.Uri.Contains(StringTable.bti(-2033511013)) ||
                e.Uri.Contains(StringTable.bti(-2033511027)) ||
                e.Uri.Contains(StringTable.bti(-2033511034)) ||
                e.Uri.Contains(StringTable.bti(-2033510920)) ||
                e.Uri.Contains(StringTable.bti(-2033510931)) ||
                e.Uri.Contains(StringTable.bti(-2033510937)) ||
                e.Uri.Contains(StringTable.bti(-2033510951)) ||
                e.Uri.Contains(StringTable.bti(-2033510957)))
            {
                e.Cancel = true;
                CloseAllPopup();
                // Whichever of the two separator strings occurs later in CurrentFilePath marks
                // where the directory part ends.
                var data_path = ViewModel.CurrentFilePath.LastIndexOf(StringTable.bti(-2033468243));
                if (ViewModel.CurrentFilePath.LastIndexOf(StringTable.bti(-2033479443)) > data_path)
                {
                    data_path = ViewModel.CurrentFilePath.LastIndexOf(StringTable.bti(-2033479443));
                }
                var temp = new ImageViewerWindow(
                               string.Concat(ViewModel.CurrentFilePath.Substring(0, data_path) + StringTable.bti(-2033468243),
                                             e.Uri.ToString().Replace(StringTable.bti(-2033510971), string.Empty))
                                     .Replace(StringTable.bti(-2033477730), StringTable.bti(-2033477744))
                                     .Replace('/', '\\'));
                temp.Show();
                return;
            }

            // Other URIs are cancelled when they contain the first string but not the second;
            // everything else navigates normally.
            if (e.Uri.Contains(StringTable.bti(-2033510860)) && !e.Uri.Contains(StringTable.bti(-2033510872)))
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Right, Left and Space act only in Rows mode; Up and Down act only in Vertical mode and
        /// pass a direction argument to the same script. Escape only leaves full screen.
        /// </summary>
        private async void Page_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (_focusFlag)
            {
                if (e.Key == System.Windows.Input.Key.Escape)
                {
                    if (ViewModel.FullScreenMode)
                    {
                        FullScreenChange(null, new RoutedEventArgs());
                    }
                }
                else if (e.Key == System.Windows.Input.Key.Right)
                {
                    if (ViewModel.CurrentReadMode != ScrollDirection.Rows) return;
                    Next(null, null);
                }
                else if (e.Key == System.Windows.Input.Key.Left)
                {
                    if (ViewModel.CurrentReadMode != ScrollDirection.Rows) return;
                    Previous(null, null);
                }
                else if (e.Key == System.Windows.Input.Key.Down)
                {
                    if (ViewModel.CurrentReadMode != ScrollDirection.Vertical) return;
                    await WebView.ExecuteScriptAsync(StringTable.bti(-2033511281), StringTable.bti(-2033511170));
                }
                else if (e.Key == System.Windows.Input.Key.Up)
                {
                    if (ViewModel.CurrentReadMode != ScrollDirection.Vertical) return;
                    await WebView.ExecuteScriptAsync(StringTable.bti(-2033511281), StringTable.bti(-2033511181));
                }
                else if (e.Key == System.Windows.Input.Key.Space)
                {
                    if (ViewModel.CurrentReadMode != ScrollDirection.Rows) return;
                    Next(null, null);
                }
            }
        }

        /// <summary>
        /// Sends the settings document built by the view model to the page. The task is discarded,
        /// so the catch sees only exceptions thrown before it is returned, not script failures.
        /// </summary>
        public async void PushSettingsAsync()
        {
            try
            {
                _ = WebView.ExecuteScriptAsync(StringTable.bti(-2033511059), ViewModel.BuildHtmlDocument());
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void Page_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        private void Page_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        private void FocusInChild(object sender, System.Windows.DragEventArgs e)
        {
            Console.WriteLine(StringTable.bti(-2033512131));
        }

        /// <summary>
        /// Setting IsEnabled starts the timer, and Stop then Start restarts the countdown, so a
        /// burst of slider moves gives a single tick after the last one.
        /// </summary>
        private void timer_Start()
        {
            _timer.IsEnabled = true;
            _timer.Stop();
            _timer.Start();
        }

        /// <summary>
        /// Turns the position set by the slider into the 0–10000 scale. In Rows mode, page 3 of 12
        /// gives 2500. In Vertical mode, CurrentPackPage 4000 with PackEndValue 8000 gives 5000.
        /// </summary>
        private void _timer_Tick(object sender, EventArgs e)
        {
            _timer.IsEnabled = false;
            double val = 0;
            if (ViewModel.CurrentReadMode == ScrollDirection.Rows)
            {
                val = (double)ViewModel.CurrentPage / (double)ViewModel.TotalPage * 10000;
            }
            else
            {
                val = ViewModel.CurrentPackPage * 10000d / ViewModel.PackEndValue;
            }
            WebView2_IncrementPosition(val);
        }

        /// <summary>
        /// ViewModel is null while InitializeComponent runs in the constructor, so early
        /// ValueChanged events are ignored. In Rows mode the slider is 1-based: a value of 4 sets
        /// CurrentPage 3. In Vertical mode its value is taken as the scroll position directly.
        /// </summary>
        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (ViewModel != null)
            {
                if (ViewModel.CurrentReadMode == ScrollDirection.Rows)
                {
                    var val = (double)((Slider)sender).Value - 1;
                    if (ViewModel.CurrentPage != val)
                    {
                        ViewModel.CurrentPage = (int)val;
                        timer_Start();
                    }
                }
                else
                {
                    var val = (double)(((Slider)sender).Value);
                    if (ViewModel.CurrentPackPage != val)
                    {
                        ViewModel.CurrentPackPage = (int)val;
                        ViewModel.Progress = (int)val;
                        // Raises a change notification for a fixed property name so bindings on
                        // progress refresh.
                        ViewModel.RaisePropertyChanged(StringTable.bti(-2033512152));
                        timer_Start();
                    }
                }
            }
        }

        /// <summary>
        /// コンテンツの表示状況(0～10000)
        /// </summary>
        /// <param name="val"></param>
        private async void WebView2_IncrementPosition(double val)
        {
            // Rows mode rounds to a page, val×TotalPage/10000: 2500 with 12 pages gives page 3,
            // scrolled to 3 times the page width. Vertical mode scales the extent: 5000 with
            // extent 8000 scrolls to 4000. Rows mode also updates CurrentPage.
            if (ViewModel.CurrentReadMode == ScrollDirection.Rows)
            {
                var page = Math.Round(val * ViewModel.TotalPage / 10000.0);
                ViewModel.CurrentPage = (int)page;
                var sw = await ReadPageRatioAsync();
                await WebView.ExecuteScriptAsync(StringTable.bti(-2033511402), page * sw);
            }
            else
            {
                var sh = await GetProgress() * val / 10000.0;
                await WebView.ExecuteScriptAsync(StringTable.bti(-2033511142), sh);
            }
        }

        /// <summary>
        /// Page count is the total extent divided by page width plus HorizontalPageCount,
        /// truncated: total 6000, width 598 and HorizontalPageCount 2 give 10. Script results
        /// arrive as strings and are parsed as doubles.
        /// </summary>
        public async Task<int> ComputePageCountAsync()
        {
            var total = await WebView.CoreWebView2.ExecuteScriptAsync(StringTable.bti(-2033511300));
            var width = await WebView.CoreWebView2.ExecuteScriptAsync(StringTable.bti(-2033511318));
            return (int)(AppHelpers.ParseDouble(total) / (AppHelpers.ParseDouble(width) + ViewModel.HorizontalPageCount));
        }

        /// <summary>
        /// Reads the scroll position into CurrentPackPage and returns the stored value.
        /// </summary>
        public async Task<int> ReadCurrentPageAsync()
        {
            var res = await WebView.CoreWebView2.ExecuteScriptAsync(StringTable.bti(-2033511341));
            ViewModel.CurrentPackPage = AppHelpers.ParseIntOrZero(res);
            return ViewModel.CurrentPackPage;
        }

        /// <summary>
        /// Caches the result in PackStartValue; NavigationCompleted passes it to the HTML rewrite.
        /// </summary>
        public async Task<double> ReadScrollPositionAsync()
        {
            var res = await WebView.CoreWebView2.ExecuteScriptAsync(StringTable.bti(-2033511234));
            ViewModel.PackStartValue = AppHelpers.ParseDouble(res);
            return ViewModel.PackStartValue;
        }

        /// <summary>
        /// Uses the same script as the width in ComputePageCountAsync, so it returns the offset
        /// step between pages.
        /// </summary>
        public async Task<double> ReadPageRatioAsync()
        {
            var res = await WebView.CoreWebView2.ExecuteScriptAsync(StringTable.bti(-2033511318));
            return AppHelpers.ParseDouble(res);
        }

        /// <summary>
        /// Caches the full scroll extent in PackEndValue, the value that stands for 10000 on the
        /// position scale.
        /// </summary>
        public async Task<double> GetProgress()
        {
            var res = await WebView.CoreWebView2.ExecuteScriptAsync(StringTable.bti(-2033511258));
            ViewModel.PackEndValue = AppHelpers.ParseDouble(res);
            return ViewModel.PackEndValue;
        }

        /// <summary>
        /// Returns the raw total from the same script ComputePageCountAsync divides, not a
        /// fraction.
        /// </summary>
        public async Task<double> GetPercent()
        {
            var res = await WebView.CoreWebView2.ExecuteScriptAsync(StringTable.bti(-2033511300));
            return AppHelpers.ParseDouble(res);
        }

        /// <summary>
        /// Opens the review window as a modal dialog owned by the host window.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            ReviewHost contents = new ReviewHost(ViewModel.CurrentBook.BookID) { Owner = window };
            contents.ShowDialog();
        }

        /// <summary>
        /// Fills the shared menu with memo entries, each routed to OpenMemo.
        /// </summary>
        private void Button_SingleClick(object sender, RoutedEventArgs e)
        {
            ContextMenuBuilder.BuildMenu(_contextMenu, sender as Button, new RoutedEventHandler(OpenMemo));
        }

        /// <summary>
        /// Matches the clicked header against two fixed labels and opens a WebViewWindow2 on a
        /// combined address. The first is built from the book id, the second from the book id and
        /// name. Any other header creates the window but never shows it.
        /// </summary>
        private void OpenMemo(object sender, RoutedEventArgs e)
        {
            string selectStr = ((MenuItem)sender).Header.ToString();
            string bkguid = ViewModel.CurrentBook.BookID;
            string bookName = ViewModel.CurrentBook.BookName;

            WebViewWindow2 window = new WebViewWindow2(string.Empty);
            if (selectStr == StringTable.bti(-2033460660))
            {
                window.NavigateCombined(StringTable.bti(-2033457270), bkguid + StringTable.bti(-2033459146));
                window.Show();
                return;
            }

            if (selectStr == StringTable.bti(-2033460547))
            {
                window.NavigateCombined(StringTable.bti(-2033510612), bkguid
                        + StringTable.bti(-2033510560) + bookName + StringTable.bti(-2033510570));
                window.Show();
                return;
            }
        }

        /// <summary>
        /// 戻る
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // Leaves full screen after going back, so the next page gets the normal window.
            NavigationService.GoBack();
            if (ViewModel.FullScreenMode)
            {
                SetWindowStateFull(false);
            }
        }

        /// <summary>
        /// The toolbar is inset 35 outside full screen and flush inside it. The share popup follows
        /// the toolbar's new state, and every other popup is closed.
        /// </summary>
        public void ToggleToolbar()
        {
            var margin = ViewModel.FullScreenMode == false ? 35 : 0;
            ToolbarPopup.Margin = new Thickness(margin, 0, 0, 0);

            ToolbarPopup.IsOpen = !ToolbarPopup.IsOpen;
            SharePopup.IsOpen = ToolbarPopup.IsOpen;
            NavigationPopup.IsOpen = false;
            SettingsPopup.IsOpen = false;
            ChapterPopup.IsOpen = false;
            PagePopup.IsOpen = false;

            if (ViewModel.IsWindowsBelow8)
            {
                WebView.Focus();
            }
        }

        /// <summary>
        /// Acts only when navigatedPageName contains the fixed marker. The rest is used as an id in
        /// a script that returns the note text. A result equal to the fixed sentinel string is
        /// ignored. Otherwise the JSON escapes are undone, the text is HTML-decoded and one
        /// substring replaced, then it is shown in a non-modal dialog titled navMapName.
        /// </summary>
        public async void ShowFootnoteAsync(string navMapName, string navigatedPageName)
        {
            if (navigatedPageName != null)
            {
                if (navigatedPageName.Contains(StringTable.bti(-2033467615)))
                {
                    var targetId = navigatedPageName.Replace(StringTable.bti(-2033467615), string.Empty);

                    try
                    {
                        var js_path = string.Format(StringTable.bti(-2033511222), targetId);
                        var path = await WebView.CoreWebView2.ExecuteScriptAsync(js_path);
                        if (path != StringTable.bti(-2033455294))
                        {
                            var transform = Regex.Unescape(path);
                            CloseAllPopup();
                            if (string.IsNullOrEmpty(transform) == false)
                            {
                                var set_path = WebUtility.HtmlDecode(transform).Replace(StringTable.bti(-2033511125), StringTable.bti(-2033511134));
                                MessageDialog showMessage = new MessageDialog(navMapName, set_path);
                                showMessage.SetFontSize(15);
                                showMessage.Owner = Window.GetWindow(this);
                                showMessage.Show();
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        MessageBox.Show(e.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the relative position after a relayout in Rows mode. For 3 of 12 pages, cur_page
        /// is 2500; with 15 new pages, round(3.75) gives page 4, scrolled to 4 times the width.
        /// TotalPage 0 is skipped because the integer division would throw.
        /// </summary>
        public async void RecalculatePagesAsync()
        {
            if (ViewModel.CurrentReadMode == ScrollDirection.Rows && ViewModel.TotalPage != 0)
            {
                var cur_page = ViewModel.CurrentPage * 10000 / ViewModel.TotalPage;
                var page_count = await ComputePageCountAsync();
                var nav_page = Math.Round(cur_page * page_count / 10000d);
                var page_width = await ReadPageRatioAsync();
                var offset = nav_page * page_width;
                ViewModel.TotalPage = page_count;

                await WebView.ExecuteScriptAsync(StringTable.bti(-2033511402), offset);
            }
        }

        /// <summary>
        /// Inside the pack it steps forward by script; on the last page it asks the view model to
        /// load the next step, if the core exists. All exceptions are swallowed, so a failed step
        /// does nothing.
        /// </summary>
        private async void Next(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ViewModel.CurrentPage + 1 < ViewModel.TotalPage)
                {
                    await WebView.ExecuteScriptAsync(StringTable.bti(-2033511207), StringTable.bti(-2033511170), null);
                }
                else
                {
                    if (WebView.CoreWebView2 != null)
                    {
                        ViewModel.Load(EpubReaderViewModel.ForwardStep, false);
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Mirror of Next: it steps back while CurrentPage is above 0, otherwise it loads the
        /// previous step with isBackward true.
        /// </summary>
        private async void Previous(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ViewModel.CurrentPage > 0)
                {
                    await WebView.ExecuteScriptAsync(StringTable.bti(-2033511207), StringTable.bti(-2033511181), null);
                }
                else
                {
                    if (WebView.CoreWebView2 != null)
                    {
                        ViewModel.Load(EpubReaderViewModel.BackwardStep, true);
                    }
                }
            }
            catch
            {

            }
        }

        private void ChapterMenu_Click(object sender, RoutedEventArgs e)
        {
            ChapterPopup.IsOpen = !ChapterPopup.IsOpen;
        }

        /// <summary>
        /// Rebuilds the shared menu with a disabled header, a separator and seven fonts. Each item
        /// is drawn in its own font, looked up as a resource named by the header with a fixed
        /// prefix removed. A missing resource makes FindResource throw, and the item keeps the
        /// default font.
        /// </summary>
        private void FontFamilyButton_Click(object sender, RoutedEventArgs e)
        {
            _contextMenu.Style = (Style)Application.Current.FindResource(StringTable.bti(-2033460636));
            _contextMenu.Items.Clear();
            Style itemStyle = (Style)Application.Current.FindResource(StringTable.bti(-2033459789));

            var header = new MenuItem
            {
                Header = StringExtensions.Localize(StringTable.bti(-2033471408)),
                IsEnabled = false
            };
            _contextMenu.Items.Add(header);
            _contextMenu.Items.Add(new Separator());

            var fonts = new List<string>
            {
                StringTable.bti(-2033510895),
                StringTable.bti(-2033510792),
                StringTable.bti(-2033510831),
                StringTable.bti(-2033510732),
                StringTable.bti(-2033510761),
                StringTable.bti(-2033510666),
                StringTable.bti(-2033510705)
            };

            foreach (string font in fonts)
            {
                var item = new MenuItem { Header = font };
                item.Click += new RoutedEventHandler(FontClick);
                item.Style = itemStyle;
                item.FontSize = 16d;
                try
                {
                    var resourceKey = font.Replace(StringTable.bti(-2033511168), string.Empty);
                    item.FontFamily = Application.Current.FindResource(resourceKey) as System.Windows.Media.FontFamily;
                }
                catch
                {
                }
                // The current font is passed in the same prefixed form as the headers, so the item
                // icon reflects the active choice.
                AppHelpers.SetMenuIcon(item, StringTable.bti(-2033511168) + ViewModel.CurrentFont);
                _contextMenu.Items.Add(item);
            }

            _contextMenu.PlacementTarget = sender as Button;
            _contextMenu.IsOpen = true;
        }

        /// <summary>
        /// Same shape as the font menu, with nine sizes routed to FontSizeClick and the icon driven
        /// by the current FontSize.
        /// </summary>
        private void FontSizeButton_Click(object sender, RoutedEventArgs e)
        {
            _contextMenu.Style = (Style)Application.Current.FindResource(StringTable.bti(-2033460636));
            _contextMenu.Items.Clear();
            Style itemStyle = (Style)Application.Current.FindResource(StringTable.bti(-2033459789));

            var header = new MenuItem
            {
                Header = StringExtensions.Localize(StringTable.bti(-2033471419)),
                IsEnabled = false
            };
            _contextMenu.Items.Add(header);
            _contextMenu.Items.Add(new Separator());

            var sizes = new List<string>
            {
                StringTable.bti(-2033468363),
                StringTable.bti(-2033468374),
                StringTable.bti(-2033468392),
                StringTable.bti(-2033468404),
                StringTable.bti(-2033468413),
                StringTable.bti(-2033468297),
                StringTable.bti(-2033468315),
                StringTable.bti(-2033468326),
                StringTable.bti(-2033468341)
            };

            foreach (string size in sizes)
            {
                var item = new MenuItem { Header = size };
                item.Click += new RoutedEventHandler(FontSizeClick);
                item.Style = itemStyle;
                AppHelpers.SetMenuIcon(item, ViewModel.FontSize);
                _contextMenu.Items.Add(item);
            }

            _contextMenu.PlacementTarget = sender as Button;
            _contextMenu.IsOpen = true;
        }

        /// <summary>
        /// フォントサイズの選択
        /// </summary>
        private async void FontSizeClick(object sender, RoutedEventArgs e)
        {
            string a = ((MenuItem)sender).Header.ToString();
            ViewModel.FontSize = a;
            ViewModel.SetTotalPages(ContentRewriter.LabelToLevel(a));
            if (ViewModel.CurrentReadMode == ScrollDirection.Rows)
            {
                PushSettingsAsync();
                await Task.Delay(500);
                RecalculatePagesAsync();
            }
            else
            {
                var currentPage = ViewModel.CurrentPackPage;
                var endValue = ViewModel.PackEndValue;
                PushSettingsAsync();
                await Task.Delay(500);

                var val = await GetProgress();
                var res = (int)(currentPage * val / endValue);
                await WebView.ExecuteScriptAsync(StringTable.bti(-2033511142), res);
            }
        }

        /// <summary>
        /// フォントの選択
        /// </summary>
        private async void FontClick(object sender, RoutedEventArgs e)
        {
            string a = ((MenuItem)sender).Header.ToString().Replace(StringTable.bti(-2033511168), string.Empty);
            ViewModel.CurrentFont = a;
            ViewModel.Load(a);

            if (ViewModel.CurrentReadMode == ScrollDirection.Rows)
            {
                PushSettingsAsync();
                await Task.Delay(500);
                RecalculatePagesAsync();
            }
            else
            {
                var currentPage = ViewModel.CurrentPackPage;
                var endValue = ViewModel.PackEndValue;
                PushSettingsAsync();
                await Task.Delay(500);

                var val = await GetProgress();
                var res = (int)(currentPage * val / endValue);
                await WebView.ExecuteScriptAsync(StringTable.bti(-2033511142), res);
            }
        }

        private void Themeclick(object sender, RoutedEventArgs e)
        {
            RoutedEventHandler rei = new RoutedEventHandler(Themeshowmemu);
            ThemeMenuBuilder.ShowThemeMenu(_contextMenu, sender as Button, ViewModel.CurrentTheme, rei);
        }

        /// <summary>
        /// Parses the theme from the header, saves its alternate localized name, pushes settings
        /// and recolours the shared menu.
        /// </summary>
        private void Themeshowmemu(object sender, RoutedEventArgs e)
        {
            string a = ((MenuItem)sender).Header.ToString();

            ViewModel.CurrentTheme = ThemeHelper.ParseTheme(((MenuItem)sender).Header.ToString());
            ViewModel.SaveTheme(StringExtensions.LocalizeAlternate(a));

            PushSettingsAsync();
            SetContextMenuBackgroundColor();
        }

        /// <summary>
        /// Waits for the view model reload, flips between Vertical and Rows, saves the mode, then
        /// reloads the current pack at the book's saved page.
        /// </summary>
        private async void Change_ReadMode(object sender, RoutedEventArgs e)
        {
            await ViewModel.Load(false);
            ScrollDirection val = ViewModel.CurrentReadMode == ScrollDirection.Vertical ? ScrollDirection.Rows : ScrollDirection.Vertical;
            ViewModel.CurrentReadMode = val;
            ViewModel.SaveReadMode((int)val);
            SaveProgress(ViewModel.CurrentPackIndex, ViewModel.CurrentBook.CurrentPage);
        }

        /// <summary>
        /// Leaves full screen only when the window is maximized and the flag is set; any other
        /// state enters it.
        /// </summary>
        private void FullScreenChange(object sender, RoutedEventArgs e)
        {
            if (window.WindowState == WindowState.Maximized && ViewModel.FullScreenMode)
            {
                ViewModel.FullScreenMode = false;
                SetWindowStateFull(false);
            }
            else
            {
                ViewModel.FullScreenMode = true;
                SetWindowStateFull(true);
            }
        }

        /// <summary>
        /// Enter hides the side panel, shows the overlay, caps MaxHeight at the virtual screen
        /// height and goes borderless and maximized. Exit lifts the cap and restores the saved
        /// state, style and resize mode.
        /// </summary>
        private async void SetWindowStateFull(bool setWindowStateFull)
        {
            if (setWindowStateFull)
            {
                var mainWin = (MainWindow2)Application.Current.MainWindow;

                mainWin.SidePanel.Visibility = Visibility.Hidden;
                mainWin.SetOverlayVisible(true);

                // The old MaxHeight decides below whether the window has to pass through Normal
                // first.
                var maxHeight = window.MaxHeight;

                window.MaxHeight = SystemParameters.VirtualScreenHeight;

                // The window state, style and resize mode are saved before they are changed, and
                // restored in the same order on exit. A window that is already borderless is still
                // in the full screen of the reader page before this one, so the state saved then
                // is kept.
                if (window.WindowStyle != WindowStyle.None)
                {
                    fullBeforeWindowState = window.WindowState;
                    fullBeforeWindowStyle = window.WindowStyle;
                    fullBeforeResizeMode = window.ResizeMode;
                }

                // Dropping to Normal makes the Maximized set below a real state change, applied
                // with the new height cap and no border. It is skipped when the cap was already
                // the virtual screen height.
                if (maxHeight != SystemParameters.VirtualScreenHeight)
                {
                    window.WindowState = WindowState.Normal;
                }
                window.WindowStyle = WindowStyle.None;
                window.ResizeMode = ResizeMode.NoResize;
                window.WindowState = WindowState.Maximized;
                mainWin.ResetBorderMargin();
            }
            else
            {
                var mainWin = (MainWindow2)Application.Current.MainWindow;
                mainWin.SidePanel.Visibility = Visibility.Visible;
                mainWin.SetOverlayVisible(false);

                window.MaxHeight = double.PositiveInfinity;
                // Going through Normal first makes restoring a saved Maximized state a real change
                // after the cap is lifted.
                window.WindowState = WindowState.Normal;
                window.WindowState = fullBeforeWindowState;
                window.WindowStyle = fullBeforeWindowStyle;
                window.ResizeMode = fullBeforeResizeMode;
                // The main window's resize mode is set to CanResize regardless of the saved value.
                mainWin.ResizeMode = ResizeMode.CanResize;
                mainWin.ResetBorderMargin();
            }
        }

        private void SearchButton_Click(object sender, RoutedEventArgs e)
        {
            PagePopup.IsOpen = !PagePopup.IsOpen;
        }

        /// <summary>
        /// Passing ChapterStartPosition makes NavigationCompleted open the pack at page 0.
        /// </summary>
        public void GoToPage(int page)
        {
            SaveProgress(page, ViewModel.ChapterStartPosition);
        }

        public void SaveProgress(int page, int position)
        {
            ViewModel.GetBookBySeriesIssue(page, position);
        }

        /// <summary>
        /// Loads the given page through the view model; isBackward is passed through unchanged.
        /// </summary>
        public void ApplyPageChange(int page, bool isBackward)
        {
            ViewModel.Load(page, isBackward);
        }

        public void ShowFirstNotice()
        {
            CustomMessageBox.ShowOK(StringTable.bti(-2033510590), string.Empty, StringTable.bti(-2033510405));
        }

        public void ShowSecondNotice()
        {
            CustomMessageBox.ShowOK(StringTable.bti(-2033510424), string.Empty, StringTable.bti(-2033510405));
        }

        /// <summary>
        /// Asks a yes/no question and opens the book only on Yes.
        /// </summary>
        public void Bind(Book book)
        {
            if (CustomMessageBox.ShowYesNo(StringTable.bti(-2033512403), StringTable.bti(-2033512220), StringTable.bti(-2033512234), StringTable.bti(-2033459570)) == MessageBoxResult.Yes)
            {
                OpenBook(book);
            }
        }

        /// <summary>
        /// A downloaded book opens in a new reader page built with isBack true, so that page
        /// removes this one from the back stack when it loads. Otherwise the detail page is shown.
        /// </summary>
        public void OpenBook(Book book)
        {
            if (BookProgressHelper.IsBookDownloaded(book))
            {
                var readerPage = new ReaderPage2(ViewModel.Load(book.BookID, true), true);
                NavigationService.Navigate(readerPage);
                return;
            }

            var detailPage = new BookDetailPage(true);
            detailPage.ShowBook(book, StringTable.bti(-2033455287));
            NavigationService.Navigate(detailPage);
        }

        public void Bind(string message)
        {
            MessageBox.Show(message);
        }

        /// <summary>
        /// Hides the view until NavigationCompleted shows it again after the new content is placed;
        /// navigation errors are shown in a message box.
        /// </summary>
        public void Unbind(string url)
        {
            WebView.Visibility = Visibility.Hidden;
            try
            {
                WebView.CoreWebView2.Navigate(url);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Closes whichever popup belongs to the named list.
        /// </summary>
        public void ShowMessage(string name)
        {
            if (name == _pageListName)
            {
                PagePopup.IsOpen = false;
                return;
            }

            if (name == _chapterListName)
            {
                ChapterPopup.IsOpen = false;
            }
        }

        /// <summary>
        /// Only the page list is handled: its popup closes and the view model is reset.
        /// </summary>
        public void ShowError(string name)
        {
            if (name == _pageListName)
            {
                PagePopup.IsOpen = false;
                ViewModel.Reset();
            }
        }

        /// <summary>
        /// Negative indexes mean nothing is selected. In the page list, an index equal to
        /// Bookmarks.Count lies past the bookmarks and is ignored. A bookmark in the current pack
        /// jumps within it; otherwise that pack is loaded at the bookmark position.
        /// </summary>
        public void ShowMessage(ListBox listBox, string name)
        {
            int selectedIndex = listBox.SelectedIndex;
            if (selectedIndex < 0)
            {
                return;
            }

            if (name == _pageListName)
            {
                if (selectedIndex == ViewModel.Bookmarks.Count)
                {
                    return;
                }

                int position = ViewModel.Bookmarks[selectedIndex].Position;
                if (ViewModel.CurrentPackIndex == ViewModel.Bookmarks[selectedIndex].PackIndex)
                {
                    WebView2_IncrementPosition(position);
                }
                else
                {
                    SaveProgress(ViewModel.Bookmarks[selectedIndex].PackIndex, position);
                }
                PagePopup.IsOpen = false;
                return;
            }

            if (name == _chapterListName)
            {
                ChapterPopup.IsOpen = false;
                // With no pending path, the selected item's aty, cut before the fixed marker, is
                // searched for in each document entry's bkf(). With a pending path, the list index
                // is loaded directly with UnsetOffset.
                if (string.IsNullOrEmpty(ViewModel.PendingPath))
                {
                    var selectedItem = listBox.SelectedItem as BookmarkMenuItem;
                    int targetIndex = selectedIndex;
                    // The loop never breaks, so the last matching entry wins. If nothing matches,
                    // the list index is kept.
                    foreach (var (entry, entryIndex) in ViewModel.GetEpubDocument().efm().Select((page, index) => (page, index)))
                    {
                        string itemId = selectedItem.aty;
                        string key = itemId;
                        if (itemId.Contains(StringTable.bti(-2033467615)))
                        {
                            key = itemId.Substring(0, itemId.IndexOf(StringTable.bti(-2033467615)));
                        }
                        if (entry.bkf().Contains(key))
                        {
                            targetIndex = entryIndex;
                        }
                    }

                    // If the match is the pack already shown, nothing happens.
                    if (targetIndex != ViewModel.CurrentPackIndex)
                    {
                        GoToPage(targetIndex);
                        return;
                    }
                }
                else
                {
                    SaveProgress(selectedIndex, ViewModel.UnsetOffset);
                }
            }
        }

        /// <summary>
        /// Replaces the bookmark items of the page list and redraws its control.
        /// </summary>
        public void Bind(List<BookmarkMenuItem> items)
        {
            PageList.Bookmarks = items;
            PageListControl.RefreshItems();
        }

        /// <summary>
        /// Replaces the items of the chapter list and redraws its control.
        /// </summary>
        public void Unbind(List<BookmarkMenuItem> items)
        {
            ChapterList.Bookmarks = items;
            ChapterListControl.RefreshItems();
        }
    }
}
