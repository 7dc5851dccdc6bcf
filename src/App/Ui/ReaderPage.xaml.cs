using valtara.Business.MyBook.Model;
using Microsoft.Web.WebView2.Core;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using WPFCustomMessageBox;

namespace App.Ui
{
    public sealed partial class ReaderPage : Page, IBookListView, IMessageView, IComponentConnector, IStyleConnector
    {
        private IEpubPageView viewModel;

        private static WindowState previousWindowState;

        private static WindowStyle previousWindowStyle;

        private static ResizeMode previousResizeMode;

        private Window window;

        private bool isPageReady;

        private ContextMenu contextMenu = new ContextMenu();

        private string skipKey = "skip";

        private string backKey = "back";

        private BookReaderState readerState;

        private bool removeBackEntry;

        private BookGroup backGroup;

        private BookGroup skipGroup;

        private DispatcherTimer layoutTimer = new DispatcherTimer
        {
            Interval = new TimeSpan(0, 0, 0, 0, 1000),
            IsEnabled = false
        };

        private DispatcherTimer wheelTimer = new DispatcherTimer
        {
            Interval = new TimeSpan(0, 0, 0, 0, 300),
            IsEnabled = false
        };

        private DispatcherTimer pageRefreshTimer = new DispatcherTimer
        {
            Interval = new TimeSpan(0, 0, 0, 0, 500),
            IsEnabled = false
        };

        private DispatcherTimer pageSliderTimer = new DispatcherTimer
        {
            Interval = new TimeSpan(0, 0, 0, 0, 300),
            IsEnabled = false
        };

        private double contentWidth;

        private double contentHeight;

        private bool isMiddleScrolling;

        private Point middleScrollOrigin;

        private DispatcherTimer middleScrollTimer;

        private bool isMessageShowing;

        private double touchEndX;

        private double touchStartX;

        internal ReaderPage rootPage;

        internal Grid rootGrid;

        internal Grid readerGrid;

        internal Rectangle backgroundRectangle;

        internal TextBlock titleText;

        internal Grid contextMenuGrid;

        internal WPF.FlipView.FlipView flipView;

        internal Grid flipViewGrid;

        internal Button previousPageButton;

        internal Grid bottomBarGrid;

        internal Button nextPageButton;

        internal ListView thumbnailListView;

        internal Grid thumbnailGrid;

        internal Rectangle thumbnailRectangle;

        internal Grid chapterGrid;

        internal Rectangle chapterRectangle;

        internal Label chapterLabel;

        internal Grid zoomGrid;

        internal Rectangle zoomRectangle;

        internal Label zoomLabel;

        internal Grid themeGrid;

        internal Button themeButton;

        internal Rectangle themeRectangle;

        internal Label themeLabel;

        internal Grid infoGrid;

        internal Button infoButton;

        internal Rectangle infoRectangle;

        internal Label infoLabel;

        internal Grid menuGrid;

        internal Button menuButton;

        internal Rectangle menuRectangle;

        internal Label menuLabel;

        internal Grid fitGrid;

        internal Button fitButton;

        internal Rectangle fitRectangle;

        internal Label fitLabel;

        internal Grid modeGrid;

        internal Button modeButton;

        internal Rectangle modeRectangle;

        internal Label modeLabel;

        internal Grid fullScreenGrid;

        internal Button fullScreenButton;

        internal Rectangle fullScreenRectangle;

        internal Label fullScreenLabel;

        internal Grid bookmarkGrid;

        internal Button bookmarkButton;

        internal Rectangle bookmarkRectangle;

        internal Label bookmarkLabel;

        internal Button closeButton;

        internal Slider pageSlider;

        internal StackPanel webViewPanel;

        internal Grid webViewGrid;

        internal TextBlock webViewStatusText;

        internal Button webViewRetryButton;

        internal Microsoft.Web.WebView2.Wpf.WebView2 webView;

        internal Grid loadingGrid;

        internal Grid overlayGrid;

        internal Grid popupGrid;

        internal Button settingsButton;

        internal Rectangle settingsRectangle;

        internal Label settingsLabel;

        internal Popup themePopup;

        internal SelectionPopup themeObserverList;

        internal Popup fitPopup;

        internal SelectionPopup fitObserverList;

        internal Popup chapterPopup;

        internal Border chapterBorder;

        internal ListBox chapterListBox;

        private bool contentLoaded;

        public ReaderPage(BookReaderState state, bool reloadPage = false)
        {
            Console.WriteLine("Util:ReadPage:ComicReader_Page_2");
            InitializeComponent();
            readerState = state;
            base.Loaded += OnPageLoaded;
            removeBackEntry = reloadPage;
            Application.Current.Exit += OnApplicationExit;
            backGroup = new BookGroup(backKey);
            skipGroup = new BookGroup(skipKey);
            layoutTimer.Tick += OnLayoutTimerTick;
            pageRefreshTimer.Tick += OnPageRefreshTimerTick;
            wheelTimer.Tick += OnWheelTimerTick;
            pageSliderTimer.Tick += OnPageSliderTimerTick;
            ApplyMenuBackground();
            middleScrollTimer = new DispatcherTimer();
            middleScrollTimer.Interval = TimeSpan.FromMilliseconds(40.0);
            middleScrollTimer.Tick += OnMiddleScrollTick;
        }

        private void ApplyMenuBackground()
        {
            SolidColorBrush background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#C4B195"));
            contextMenu.Background = background;
        }

        private void OnWindowDeactivated(object sender, EventArgs e)
        {
            viewModel.Navigate(false);
        }

        private void OnApplicationExit(object sender, ExitEventArgs e)
        {
            ReleaseResources();
        }

        public void ReleaseResources()
        {
            viewModel.Navigate(true);
            viewModel.ResetPagesAll();
            webView.Dispose();
            AppHelpers.SetWindowProtected(false, window);
        }

        private async void OnPageLoaded(object sender, RoutedEventArgs e)
        {
            viewModel = new ReaderViewModel();
            await viewModel.Navigate(readerState);
            viewModel.Navigate(readerState, this);
            RefreshFlipViewSettings();
            viewModel.Navigate((int)this.flipView.ActualWidth, (int)this.flipView.ActualHeight);
            base.DataContext = viewModel;
            this.flipView.PreviewMouseWheel += OnPreviewMouseWheel;
            this.thumbnailListView.PreviewMouseWheel += OnPreviewMouseWheel;
            this.PreviewKeyDown += OnPreviewKeyDown;
            this.PreviewKeyUp += OnPreviewKeyUp;
            Focus();
            SetVerticalMode(readerState.CurrentReadMode == ScrollDirection.Vertical);
            UpdateChapterButtonVisibility();
            ScrollToPage(viewModel.GetCurrentIndex() + 1, true);
            if (viewModel.isFull())
            {
                ApplyFullScreen(true);
            }
            window.LocationChanged += OnWindowLocationChanged;
        }

        private void OnPreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (fitPopup.IsOpen)
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
                if (viewModel.isWebtoon())
                {
                    (FindScrollViewer(thumbnailListView) as ScrollViewer).IsEnabled = true;
                }
            }
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (fitPopup.IsOpen)
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
                if (viewModel.isWebtoon())
                {
                    if (e.Key == Key.Up)
                    {
                        ScrollByPage(true);
                    }
                    else if (e.Key == Key.Down || e.Key == Key.Space)
                    {
                        ScrollByPage(false);
                    }
                }
                else if (contentWidth > flipView.ActualWidth)
                {
                    if (e.Key == Key.Right)
                    {
                        flipView.ScrollToHorizontal(isForwardly: true);
                    }
                    else if (e.Key == Key.Left)
                    {
                        flipView.ScrollToHorizontal(isForwardly: false);
                    }
                    if (e.Key == Key.Up)
                    {
                        flipView.ScrollToVertical(isForwardly: true);
                    }
                    else if (e.Key == Key.Down)
                    {
                        flipView.ScrollToVertical(isForwardly: false);
                    }
                    else if (e.Key == Key.Space)
                    {
                        if (viewModel.CurrentReadMode == ScrollDirection.Horizontal)
                        {
                            flipView.ScrollToHorizontal(isForwardly: true);
                        }
                        else
                        {
                            flipView.ScrollToVertical(isForwardly: false);
                        }
                    }
                }
                else
                {
                    if (e.Key == Key.Right || e.Key == Key.Space)
                    {
                        flipView.MoveNextPage();
                    }
                    else if (e.Key == Key.Left)
                    {
                        flipView.MovePreviousPage();
                    }
                    if (viewModel.isZoom())
                    {
                        if (e.Key == Key.Up)
                        {
                            flipView.ScrollToVertical(isForwardly: true);
                        }
                        else if (e.Key == Key.Down)
                        {
                            flipView.ScrollToVertical(isForwardly: false);
                        }
                    }
                }
                if (viewModel.isFull() && e.Key == Key.Escape)
                {
                    ToggleFullScreen();
                    ToggleMenu();
                }
                if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                {
                    if (e.Key == Key.OemMinus || e.Key == Key.Subtract)
                    {
                        ZoomOut();
                    }
                    else if (e.Key == Key.OemPlus || e.Key == Key.Add)
                    {
                        ZoomIn();
                    }
                    if (viewModel.isWebtoon())
                    {
                        (FindScrollViewer(thumbnailListView) as ScrollViewer).IsEnabled = false;
                    }
                }
            }
        }

        public void RefreshFlipViewSettings()
        {
            flipView.Callback = (WPF.FlipView.FlipviewPageChangeCallback)viewModel;
            flipView.SelectedIndex = viewModel.GetCurrentIndex();
            flipView.isEnableTransition = viewModel.isEnableTransition;
        }

        private void OnRootLoaded(object sender, RoutedEventArgs e)
        {
            if (removeBackEntry)
            {
                base.NavigationService.RemoveBackEntry();
                removeBackEntry = false;
            }
            window = Window.GetWindow(this);
            ((MainWindow2)Application.Current.MainWindow).SetTheme(ThemeColor.LINK);
            AppHelpers.SetWindowProtected(true, window);
            window.Deactivated += OnWindowDeactivated;
            isPageReady = true;
            themeObserverList.SetHandler(this);
            themeObserverList.SetItems(backGroup);
            fitObserverList.SetHandler(this);
            fitObserverList.SetItems(skipGroup);
            ShowDirectionHint();
        }

        private async void ShowDirectionHint()
        {
            if (readerState.CurrentBook().IsInvertReadDirection)
            {
                loadingGrid.Visibility = Visibility.Visible;
                await Task.Delay(1500);
                loadingGrid.Visibility = Visibility.Collapsed;
            }
        }

        private void OnRootUnloaded(object sender, RoutedEventArgs e)
        {
            window.Deactivated -= OnWindowDeactivated;
            window.LocationChanged -= OnWindowLocationChanged;
            Application.Current.Exit -= OnApplicationExit;
            ReleaseResources();
        }

        private void OnWheelTimerTick(object sender, EventArgs e)
        {
            wheelTimer.IsEnabled = false;
        }

        private void OnPageSliderTimerTick(object sender, EventArgs e)
        {
            pageSliderTimer.IsEnabled = false;
            ScrollToPage(viewModel.currentPage + 1, false);
        }

        private void OnLayoutTimerTick(object sender, EventArgs e)
        {
            layoutTimer.IsEnabled = false;
            RefreshIfLoaded();
        }

        private void OnPageRefreshTimerTick(object sender, EventArgs e)
        {
            pageRefreshTimer.IsEnabled = false;
            if (viewModel != null && isPageReady)
            {
                viewModel.Navigate(true, -1, true);
            }
        }

        private void OnWindowLocationChanged(object sender, EventArgs e)
        {
            if (viewModel != null)
            {
                UpdateChapterButtonVisibility();
            }
        }

        private void OnFlipViewSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (viewModel != null)
            {
                UpdateChapterButtonVisibility();
                using (System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
                {
                    viewModel.Navigate((int)flipView.ActualWidth, (int)flipView.ActualHeight);
                }
                RestartLayoutTimer();
            }
        }

        private void UpdateChapterButtonVisibility()
        {
            MainWindow2 mainWindow = (MainWindow2)Application.Current.MainWindow;
            if (viewModel.CurrentReadMode == ScrollDirection.Vertical)
            {
                viewModel.IsHideChangeChapterButton = true;
            }
            else
            {
                viewModel.IsHideChangeChapterButton = IsPortrait();
            }
        }

        private void RefreshIfLoaded()
        {
            if (viewModel != null && isPageReady)
            {
                RefreshLayout();
            }
        }

        private void OnZoomInClick(object sender, RoutedEventArgs e)
        {
            ZoomIn();
        }

        private void ZoomIn()
        {
            viewModel.ZoomInPage();
        }

        private void OnZoomOutClick(object sender, RoutedEventArgs e)
        {
            ZoomOut();
        }

        private void ZoomOut()
        {
            viewModel.ApplyLayout();
        }

        private void RefreshPagesDelayed()
        {
            viewModel.RefreshPages();
            RestartPageRefreshTimer();
        }

        private void OnFitButtonClick(object sender, RoutedEventArgs e)
        {
            FitModeMenuBuilder.ShowFitMenu(contextMenu, sender as Button, viewModel.fitMode, OnFitMenuItemClick);
        }

        private void OnFitMenuItemClick(object sender, RoutedEventArgs e)
        {
            viewModel.ApplyLayout(HeaderParser.ParseFitMode(((HeaderedItemsControl)sender).Header.ToString()));
            viewModel.ToggleOption(true);
            RestartLayoutTimer();
        }

        private void RestartLayoutTimer()
        {
            layoutTimer.IsEnabled = true;
            layoutTimer.Stop();
            layoutTimer.Start();
        }

        private void RestartPageRefreshTimer()
        {
            pageRefreshTimer.IsEnabled = true;
            pageRefreshTimer.Stop();
            pageRefreshTimer.Start();
        }

        private void RestartPageSliderTimer()
        {
            pageSliderTimer.IsEnabled = true;
            pageSliderTimer.Stop();
            pageSliderTimer.Start();
        }

        private void OnDoublePageClick(object sender, RoutedEventArgs e)
        {
            viewModel.ToggleDoublePage();
        }

        private void OnThemeButtonClick(object sender, RoutedEventArgs e)
        {
            ThemeMenuBuilder.ShowThemeMenu(contextMenu, sender as Button, viewModel.CurrentTheme, OnThemeMenuItemClick);
        }

        private void OnShowThemePopupClick(object sender, RoutedEventArgs e)
        {
            themePopup.IsOpen = true;
        }

        private void OnBackClick(object sender, RoutedEventArgs e)
        {
            NavigationService.GoBack();
            if (viewModel.isFull())
            {
                ApplyFullScreen(false);
            }
        }

        private void OnThemeMenuItemClick(object sender, RoutedEventArgs e)
        {
            ReadingTheme readingTheme = ThemeHelper.ParseTheme(((HeaderedItemsControl)sender).Header.ToString());
            viewModel.CurrentTheme = readingTheme;
            if (viewModel.CurrentReadMode == ScrollDirection.Horizontal)
            {
                viewModel.Navigate(true, -1, false);
            }
            else
            {
                UpdateVisiblePage(true, true);
            }
            ApplyMenuBackground();
        }

        private void OnInfoClick(object sender, RoutedEventArgs e)
        {
            new ReviewHost(readerState.CurrentBook().BookID)
            {
                Owner = window
            }.ShowDialog();
        }

        private void OnMenuButtonClick(object sender, RoutedEventArgs e)
        {
            ContextMenuBuilder.BuildMenu(contextMenu, sender as Button, OnMenuItemClick);
        }

        private void OnMenuItemClick(object sender, RoutedEventArgs e)
        {
            string text = ((HeaderedItemsControl)sender).Header.ToString();
            string bookID = readerState.CurrentBook().BookID;
            string bookName = readerState.CurrentBook().BookName;
            WebViewWindow2 webViewWindow = new WebViewWindow2(string.Empty);
            if (text == "フォルダを開く")
            {
                webViewWindow.NavigateCombined("◆フォルダを開く", bookID + "フォルダを開きますか？");
                webViewWindow.Show();
            }
            else if (text == StringTable.bti(-2033460547))
            {
                webViewWindow.NavigateCombined(StringTable.bti(-2033510612), bookID + StringTable.bti(-2033510560) + bookName + StringTable.bti(-2033510570));
                webViewWindow.Show();
            }
        }

        private void RefreshLayout()
        {
            viewModel.Navigate(true, -1, false);
        }

        public void SetContentSize(double width, double height)
        {
            PageSizeClosure closure = new PageSizeClosure();
            closure.Page = this;
            closure.Width = width;
            closure.Height = height;
            contentWidth = closure.Width;
            contentHeight = closure.Height;
            // A render worker calls this while it holds the view model's lock, so it must not
            // wait for the UI thread, which may itself be waiting for that lock.
            base.Dispatcher.BeginInvoke(new Action(closure.Apply));
        }

        private void OnPageSliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (viewModel != null)
            {
                double num = (double)((Slider)sender).Value - 1.0;
                if (viewModel.currentPage != (int)num)
                {
                    viewModel.currentPage = (int)num;
                    RestartPageSliderTimer();
                }
            }
        }

        public void JumpToPage(int index)
        {
            flipView.skipAnimation = true;
            flipView.SelectedIndex = index;
        }

        private void ToggleFullScreen()
        {
            if (!viewModel.isFull())
            {
                viewModel.fullScreen(true);
                ApplyFullScreen(true);
            }
            else
            {
                viewModel.fullScreen(false);
                ApplyFullScreen(false);
            }
            Task.Delay(700).ContinueWith(OnFullScreenDelayElapsed);
        }

        private void ApplyFullScreen(bool fullScreen)
        {
            if (fullScreen)
            {
                flipView.Margin = new Thickness(0.0, 0.0, 0.0, 0.0);
                MainWindow2 mainWindow = (MainWindow2)Application.Current.MainWindow;
                mainWindow.SidePanel.Visibility = Visibility.Hidden;
                mainWindow.SetOverlayVisible(true);
                double maxHeight = window.MaxHeight;
                window.MaxHeight = SystemParameters.VirtualScreenHeight;
                // A window that is already borderless is still in the full screen of the reader
                // page before this one, so the state saved then is kept.
                if (window.WindowStyle != WindowStyle.None)
                {
                    previousWindowState = window.WindowState;
                    previousWindowStyle = window.WindowStyle;
                    previousResizeMode = window.ResizeMode;
                }
                if (maxHeight != SystemParameters.VirtualScreenHeight)
                {
                    window.WindowState = WindowState.Normal;
                }
                window.WindowStyle = WindowStyle.None;
                window.ResizeMode = ResizeMode.NoResize;
                window.WindowState = WindowState.Maximized;
                mainWindow.ResetBorderMargin();
            }
            else
            {
                flipView.Margin = new Thickness(0.0, 10.0, 0.0, 10.0);
                MainWindow2 mainWindow2 = (MainWindow2)Application.Current.MainWindow;
                mainWindow2.SidePanel.Visibility = Visibility.Visible;
                mainWindow2.SetOverlayVisible(false);
                window.MaxHeight = double.PositiveInfinity;
                mainWindow2.ResizeMode = ResizeMode.CanResize;
                mainWindow2.ResetBorderMargin();
                window.WindowState = WindowState.Normal;
                window.WindowState = previousWindowState;
                window.WindowStyle = previousWindowStyle;
            }
        }

        private void OnFullScreenClick(object sender, RoutedEventArgs e)
        {
            ToggleFullScreen();
        }

        private void OnContentClick(object sender, RoutedEventArgs e)
        {
            ToggleMenu();
        }

        private void ToggleMenu()
        {
            themePopup.IsOpen = false;
            fitPopup.IsOpen = false;
            chapterPopup.IsOpen = false;
            viewModel.ToggleMenuBar();
            flipView.setShowNavigationButton(viewModel.IsShowMenuBar());
        }

        public void ShowCaptureModeMessage()
        {
            if (!isMessageShowing)
            {
                isMessageShowing = true;
                CustomMessageBox.ShowOK("撮影モードから復帰して下さい", string.Empty, "Info");
                isMessageShowing = false;
            }
        }

        public void ResetSelection()
        {
            if (!isMessageShowing)
            {
                isMessageShowing = true;
                CustomMessageBox.ShowOK("一時ファイル格納場所の設定をして下さい", string.Empty, "Info");
                isMessageShowing = false;
            }
        }

        public void ShowLoadError(Book book)
        {
            if (!isMessageShowing)
            {
                isMessageShowing = true;
                if (CustomMessageBox.ShowYesNo("読み込みエラー", "この本の読み込みに失敗しました", "サムネイルを再作成して本棚に戻りますか？", StringTable.bti(-2033459570)) == MessageBoxResult.Yes)
                {
                    OpenBookAsync(book);
                    isMessageShowing = false;
                }
                else
                {
                    isMessageShowing = false;
                }
            }
        }

        public async void OpenBookAsync(Book book)
        {
            ReleaseResources();
            MainWindow2 mainWindow = (MainWindow2)Application.Current.MainWindow;
            if (BookProgressHelper.IsBookDownloaded(book))
            {
                ReaderPage content = new ReaderPage(new BookReaderState(book.BookID, true), true);
                mainWindow.ContentFrame.NavigationService.Navigate(content);
                return;
            }
            BookDetailPage bookDetailPage = new BookDetailPage(true);
            bookDetailPage.ShowBook(book, StringTable.bti(-2033475344));
            mainWindow.ContentFrame.NavigationService.Navigate(bookDetailPage);
        }

        public void ScrollToPage(int page = 0, bool scrollOnly = false)
        {
            if (viewModel.CurrentReadMode == ScrollDirection.Vertical)
            {
                viewModel.GetCurrentIndex();
                int num = page;
                if (viewModel.CurrentReadMode == ScrollDirection.Vertical)
                {
                    num = ((!readerState.CurrentBook().IsInvertReadDirection) ? (page - 1) : (viewModel.totalPages - page));
                }
                if (num >= 0 && thumbnailListView.Items.Count > 0 && num < thumbnailListView.Items.Count)
                {
                    thumbnailListView.ScrollIntoView(thumbnailListView.Items[num]);
                }
            }
            else
            {
                flipView.SelectedIndex = page - 1;
                viewModel.RefreshPages(flipView.SelectedIndex);
                RestartLayoutTimer();
            }
        }

        public void RefreshReadMode()
        {
            bool isVertical = viewModel.CurrentReadMode == ScrollDirection.Vertical;
            SetVerticalMode(isVertical);
            int pageIndex = viewModel.GetCurrentIndex() + 1;
            UpdateChapterButtonVisibility();
            ScrollToPage(pageIndex, false);
            viewModel.Navigate(false);
        }

        private void SetVerticalMode(bool isVertical)
        {
            thumbnailListView.Visibility = (isVertical ? Visibility.Visible : Visibility.Hidden);
            flipView.Visibility = ((!isVertical) ? Visibility.Visible : Visibility.Hidden);
        }

        private void OnCleanUpVirtualizedItem(object sender, CleanUpVirtualizedItemEventArgs e)
        {
            PageViewModel page = (PageViewModel)e.Value;
            if (page.Bitmap != null)
            {
                page.Bitmap.Freeze();
            }
            page.Bitmap = null;
        }

        private void ScrollByPage(bool backward)
        {
            ScrollViewer scrollViewer = FindScrollViewer(thumbnailListView) as ScrollViewer;
            if (scrollViewer != null)
            {
                double offset = ActualHeight;
                offset = ((!backward) ? (scrollViewer.VerticalOffset + ActualHeight) : (scrollViewer.VerticalOffset - ActualHeight));
                scrollViewer.ScrollToVerticalOffset(offset);
            }
        }

        public DependencyObject FindScrollViewer(DependencyObject element)
        {
            if (element is ScrollViewer)
            {
                return element;
            }
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(element, i);
                DependencyObject dependencyObject = FindScrollViewer(child);
                if (dependencyObject != null)
                {
                    return dependencyObject;
                }
            }
            return null;
        }

        private void OnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            UpdateVisiblePage(e.VerticalChange < 0.0, false);
        }

        private void UpdateVisiblePage(bool scrollingUp, bool force)
        {
            if (viewModel != null && viewModel.CurrentReadMode != ScrollDirection.Horizontal)
            {
                UpdateVisiblePage(scrollingUp, thumbnailListView, thumbnailListView, force);
            }
        }

        private void UpdateVisiblePage(bool scrollingUp, ListBox listBox, FrameworkElement container, bool force)
        {
            List<int> list = new List<int>();
            for (int i = 0; i < viewModel.Pages.Count; i++)
            {
                if (IsElementVisible((FrameworkElement)listBox.ItemContainerGenerator.ContainerFromItem(viewModel.Pages[i]), container))
                {
                    list.Add(i);
                }
            }
            if (!list.IsEmpty())
            {
                int num = ((!readerState.CurrentBook().IsInvertReadDirection && scrollingUp) || (readerState.CurrentBook().IsInvertReadDirection && !scrollingUp)) ? list.First() : list.Last();
                viewModel.Navigate(force, num, false);
                Console.WriteLine($"ON_SCROLLED CHANGED: FORCE_INDEX:{num}");
            }
        }

        private static bool IsElementVisible(FrameworkElement element, FrameworkElement container)
        {
            if (element == null)
            {
                return false;
            }
            if (!element.IsVisible)
            {
                return false;
            }
            Rect rect = element.TransformToAncestor(container).TransformBounds(new Rect(0.0, 0.0, element.ActualWidth, element.ActualHeight));
            Rect rect2 = new Rect(0.0, 0.0, container.ActualWidth, container.ActualHeight);
            return rect2.Contains(rect.TopLeft) || rect2.Contains(rect.BottomRight);
        }

        private void OnReadModeClick(object sender, RoutedEventArgs e)
        {
            ScrollDirection currentReadMode = ((viewModel.CurrentReadMode == ScrollDirection.Vertical) ? ScrollDirection.Horizontal : ScrollDirection.Vertical);
            viewModel.CurrentReadMode = currentReadMode;
        }

        public void ShowMessage(string key)
        {
            if (key == backKey)
            {
                themePopup.IsOpen = false;
            }
            else if (key == skipKey)
            {
                fitPopup.IsOpen = false;
            }
        }

        public void ShowError(string key)
        {
            if (key == skipKey)
            {
                fitPopup.IsOpen = false;
                viewModel.AddBookmark();
            }
        }

        public void ShowMessage(ListBox listBox, string key)
        {
            int selectedIndex = listBox.SelectedIndex;
            if (key == backKey)
            {
                viewModel.DefaultChapter(selectedIndex);
                themePopup.IsOpen = false;
            }
            else if (key == skipKey)
            {
                viewModel.UpdateProgress(selectedIndex);
                fitPopup.IsOpen = false;
            }
        }

        public void SetChapterTitles(List<string> titles)
        {
            backGroup.Bookmarks = titles.ConvertAll(ConverterCache.CachedConverter ?? (ConverterCache.CachedConverter = new Converter<string, BookmarkMenuItem>(ConverterCache.Instance.ToMenuItem)));
            themeObserverList.SetItems(backGroup);
        }

        private void OnChapterSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox listBox = sender as ListBox;
            viewModel.ToggleOption(listBox.SelectedIndex);
        }

        private void OnSettingsClick(object sender, RoutedEventArgs e)
        {
            chapterListBox.UnselectAll();
            chapterPopup.IsOpen = !chapterPopup.IsOpen;
        }

        public void SetChapterList(List<string> chapters)
        {
            chapterListBox.ItemsSource = chapters;
        }

        public async void ShowWebContent(string content, string statusText)
        {
            webViewStatusText.Text = statusText;
            chapterPopup.IsOpen = false;
            webViewPanel.Visibility = Visibility.Visible;
            int sizeValue = 50;
            int offsetValue = 300;
            string html = StringTable.bti(-2033502817) + offsetValue + StringTable.bti(-2033502563) + sizeValue + StringTable.bti(-2033502578) + content + StringTable.bti(-2033502513);
            string userDataFolder = AppPaths.AppDataPath;
            CoreWebView2Environment environment = await CoreWebView2Environment.CreateAsync(null, userDataFolder);
            if (webView.CoreWebView2 == null)
            {
                await webView.EnsureCoreWebView2Async(environment);
            }
            webView.NavigateToString(html);
        }

        public void OpenWebWindow(string url, string title, bool useFirstWindow)
        {
            chapterPopup.IsOpen = false;
            if (useFirstWindow)
            {
                WebViewWindow2 webViewWindow = new WebViewWindow2(title)
                {
                    Owner = Window.GetWindow(this)
                };
                webViewWindow.Navigate(url);
                webViewWindow.Show();
            }
            else
            {
                WebViewWindow2 webViewWindow2 = new WebViewWindow2(title)
                {
                    Owner = Window.GetWindow(this)
                };
                webViewWindow2.Navigate(url);
                webViewWindow2.Show();
            }
        }

        private async void OnWebViewCloseClick(object sender, RoutedEventArgs e)
        {
            webView.NavigateToString(string.Empty);
            webViewPanel.Visibility = Visibility.Collapsed;
        }

        private void OnToggleFitPopupClick(object sender, RoutedEventArgs e)
        {
            fitPopup.IsOpen = !fitPopup.IsOpen;
        }

        private bool IsPortrait()
        {
            return ((MainWindow2)Application.Current.MainWindow).ActualWidth < ((MainWindow2)Application.Current.MainWindow).ActualHeight;
        }

        private void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                if (e.Delta > 0)
                {
                    ZoomIn();
                }
                else
                {
                    ZoomOut();
                }
            }
            else if (!viewModel.isWebtoon() && !viewModel.isZoom() && (!viewModel.isFitWidthMode || IsPortrait()))
            {
                if (!wheelTimer.IsEnabled)
                {
                    wheelTimer.IsEnabled = true;
                    wheelTimer.Stop();
                    wheelTimer.Start();
                    if (e.Delta > 0)
                    {
                        flipView.MovePreviousPage();
                    }
                    else
                    {
                        flipView.MoveNextPage();
                    }
                }
                Console.WriteLine($"ON_MOUSE_WHEEL_HANDLED:DELTA:{e.Delta}");
            }
        }

        public void SetBookmarks(List<BookmarkMenuItem> bookmarks)
        {
            skipGroup.Bookmarks = bookmarks;
            fitObserverList.RefreshItems();
        }

        private void OnMovePreviousClick(object sender, RoutedEventArgs e)
        {
            flipView.MovePreviousPage();
        }

        private void OnMoveNextClick(object sender, RoutedEventArgs e)
        {
            flipView.MoveNextPage();
        }

        private void OnContextMenuRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            Style menuStyle = ThemeHelper.FindStyle(StringTable.bti(-2033460636));
            contextMenu.Style = menuStyle;
            contextMenu.Items.Clear();
            MenuItem menuItem = MenuItemFactory.CreateMenuItem(StringExtensions.Localize(StringTable.bti(-2033473454)), OnResetLayoutClick, null, null, true);
            contextMenu.Items.Add(menuItem);
            contextMenu.PlacementTarget = (sender as Button);
            contextMenu.IsOpen = true;
        }

        private void OnResetLayoutClick(object sender, RoutedEventArgs e)
        {
            viewModel.ResetLayout();
        }

        private void OnScrollViewerPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            double delta = e.Delta;
            ScrollViewer scrollViewer = (ScrollViewer)sender;
            double verticalOffset = scrollViewer.VerticalOffset - delta * 0.6;
            scrollViewer.ScrollToVerticalOffset(verticalOffset);
            e.Handled = true;
        }

        private void OnScrollViewerMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.MiddleButton == MouseButtonState.Pressed)
            {
                ScrollViewer scrollViewer = (ScrollViewer)sender;
                isMiddleScrolling = true;
                middleScrollOrigin = e.GetPosition(this);
                scrollViewer.Cursor = Cursors.ScrollNS;
                middleScrollTimer.Start();
            }
        }

        private void OnScrollViewerMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.MiddleButton == MouseButtonState.Released)
            {
                ScrollViewer scrollViewer = (ScrollViewer)sender;
                isMiddleScrolling = false;
                scrollViewer.Cursor = Cursors.Arrow;
                middleScrollTimer.Stop();
            }
        }

        private void OnMiddleScrollTick(object sender, EventArgs e)
        {
            if (isMiddleScrolling)
            {
                ScrollViewer scrollViewer = FindScrollViewer(thumbnailListView) as ScrollViewer;
                Point position = Mouse.GetPosition(this);
                Vector vector = middleScrollOrigin - position;
                scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset + vector.Y * 0.08);
            }
        }

        private void OnFirstPageClick(object sender, RoutedEventArgs e)
        {
            viewModel.DisplayZoom(0);
        }

        private void OnZoomSliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Slider slider = sender as Slider;
            int step = 1;
            int value = (int)(Math.Round(slider.Value / (double)step) * (double)step);
            slider.Value = value;
            viewModel.DisplayZoom(value);
            RefreshPagesDelayed();
        }

        private void HandleSwipe()
        {
            if (viewModel.CurrentReadMode == ScrollDirection.Horizontal && !wheelTimer.IsEnabled)
            {
                wheelTimer.IsEnabled = true;
                wheelTimer.Stop();
                wheelTimer.Start();
                if (touchStartX + 100.0 < touchEndX)
                {
                    flipView.MovePreviousPage();
                }
                else if (touchStartX - 100.0 > touchEndX)
                {
                    flipView.MoveNextPage();
                }
                touchEndX = 0.0;
                touchStartX = 0.0;
            }
        }

        private void OnTouchEnter(object sender, TouchEventArgs e)
        {
            Point position = e.GetTouchPoint(sender as IInputElement).Position;
            touchStartX = position.X;
        }

        private void OnTouchLeave(object sender, TouchEventArgs e)
        {
            Point position = e.GetTouchPoint(sender as IInputElement).Position;
            touchEndX = position.X;
            HandleSwipe();
        }

        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (!contentLoaded)
            {
                contentLoaded = true;
                Uri resourceLocator = new Uri("/AlvaTix;component/App/Ui/ReaderPage.xaml", UriKind.Relative);

                Application.LoadComponent(this, resourceLocator);
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        internal Delegate CreateEventDelegate(Type delegateType, string handler)
        {
            return Delegate.CreateDelegate(delegateType, this, handler);
        }

        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    rootPage = (ReaderPage)target;
                    rootPage.Loaded += OnRootLoaded;
                    rootPage.Unloaded += OnRootUnloaded;
                    break;
                case 2:
                    rootGrid = (Grid)target;
                    break;
                case 3:
                    readerGrid = (Grid)target;
                    break;
                case 4:
                    ((Button)target).Click += OnBackClick;
                    break;
                case 5:
                    backgroundRectangle = (Rectangle)target;
                    break;
                case 6:
                    titleText = (TextBlock)target;
                    break;
                case 7:
                    contextMenuGrid = (Grid)target;
                    contextMenuGrid.MouseRightButtonDown += OnContextMenuRightButtonDown;
                    break;
                case 8:
                    flipView = (WPF.FlipView.FlipView)target;
                    flipView.SizeChanged += OnFlipViewSizeChanged;
                    flipView.TouchEnter += OnTouchEnter;
                    flipView.TouchLeave += OnTouchLeave;
                    break;
                case 11:
                    flipViewGrid = (Grid)target;
                    break;
                case 12:
                    previousPageButton = (Button)target;
                    previousPageButton.Click += OnMoveNextClick;
                    break;
                case 13:
                    bottomBarGrid = (Grid)target;
                    break;
                case 14:
                    nextPageButton = (Button)target;
                    nextPageButton.Click += OnMovePreviousClick;
                    break;
                case 15:
                    thumbnailListView = (ListView)target;
                    thumbnailListView.AddHandler(VirtualizingStackPanel.CleanUpVirtualizedItemEvent, new CleanUpVirtualizedItemEventHandler(OnCleanUpVirtualizedItem));
                    break;
                case 18:
                    thumbnailGrid = (Grid)target;
                    break;
                case 19:
                    ((Button)target).Click += OnBackClick;
                    break;
                case 20:
                    thumbnailRectangle = (Rectangle)target;
                    break;
                case 21:
                    chapterGrid = (Grid)target;
                    break;
                case 22:
                    ((Button)target).Click += OnShowThemePopupClick;
                    break;
                case 23:
                    chapterRectangle = (Rectangle)target;
                    break;
                case 24:
                    chapterLabel = (Label)target;
                    break;
                case 25:
                    zoomGrid = (Grid)target;
                    break;
                case 26:
                    ((Button)target).Click += OnDoublePageClick;
                    break;
                case 27:
                    zoomRectangle = (Rectangle)target;
                    break;
                case 28:
                    zoomLabel = (Label)target;
                    break;
                case 29:
                    themeGrid = (Grid)target;
                    break;
                case 30:
                    themeButton = (Button)target;
                    themeButton.Click += OnThemeButtonClick;
                    break;
                case 31:
                    themeRectangle = (Rectangle)target;
                    break;
                case 32:
                    themeLabel = (Label)target;
                    break;
                case 33:
                    infoGrid = (Grid)target;
                    break;
                case 34:
                    infoButton = (Button)target;
                    infoButton.Click += OnReadModeClick;
                    break;
                case 35:
                    infoRectangle = (Rectangle)target;
                    break;
                case 36:
                    infoLabel = (Label)target;
                    break;
                case 37:
                    menuGrid = (Grid)target;
                    break;
                case 38:
                    menuButton = (Button)target;
                    menuButton.Click += OnFitButtonClick;
                    break;
                case 39:
                    menuRectangle = (Rectangle)target;
                    break;
                case 40:
                    menuLabel = (Label)target;
                    break;
                case 41:
                    fitGrid = (Grid)target;
                    break;
                case 42:
                    fitButton = (Button)target;
                    fitButton.Click += OnFullScreenClick;
                    break;
                case 43:
                    fitRectangle = (Rectangle)target;
                    break;
                case 44:
                    fitLabel = (Label)target;
                    break;
                case 45:
                    modeGrid = (Grid)target;
                    break;
                case 46:
                    modeButton = (Button)target;
                    modeButton.Click += OnToggleFitPopupClick;
                    break;
                case 47:
                    modeRectangle = (Rectangle)target;
                    break;
                case 48:
                    modeLabel = (Label)target;
                    break;
                case 49:
                    fullScreenGrid = (Grid)target;
                    break;
                case 50:
                    fullScreenButton = (Button)target;
                    fullScreenButton.Click += OnInfoClick;
                    break;
                case 51:
                    fullScreenRectangle = (Rectangle)target;
                    break;
                case 52:
                    fullScreenLabel = (Label)target;
                    break;
                case 53:
                    bookmarkGrid = (Grid)target;
                    break;
                case 54:
                    bookmarkButton = (Button)target;
                    bookmarkButton.Click += OnMenuButtonClick;
                    break;
                case 55:
                    bookmarkRectangle = (Rectangle)target;
                    break;
                case 56:
                    bookmarkLabel = (Label)target;
                    break;
                case 57:
                    closeButton = (Button)target;
                    closeButton.Click += OnFirstPageClick;
                    break;
                case 58:
                    ((Button)target).Click += OnZoomOutClick;
                    break;
                case 59:
                    pageSlider = (Slider)target;
                    pageSlider.ValueChanged += OnZoomSliderValueChanged;
                    break;
                case 60:
                    ((Button)target).Click += OnZoomInClick;
                    break;
                case 61:
                    webViewPanel = (StackPanel)target;
                    break;
                case 62:
                    webViewGrid = (Grid)target;
                    break;
                case 63:
                    webViewStatusText = (TextBlock)target;
                    break;
                case 64:
                    webViewRetryButton = (Button)target;
                    webViewRetryButton.Click += OnWebViewCloseClick;
                    break;
                case 65:
                    webView = (Microsoft.Web.WebView2.Wpf.WebView2)target;
                    break;
                case 66:
                    loadingGrid = (Grid)target;
                    break;
                case 67:
                    overlayGrid = (Grid)target;
                    break;
                case 68:
                    popupGrid = (Grid)target;
                    break;
                case 69:
                    settingsButton = (Button)target;
                    settingsButton.Click += OnSettingsClick;
                    break;
                case 70:
                    settingsRectangle = (Rectangle)target;
                    break;
                case 71:
                    settingsLabel = (Label)target;
                    break;
                case 72:
                    ((Slider)target).ValueChanged += OnPageSliderValueChanged;
                    break;
                case 73:
                    themePopup = (Popup)target;
                    break;
                case 74:
                    themeObserverList = (SelectionPopup)target;
                    break;
                case 75:
                    fitPopup = (Popup)target;
                    break;
                case 76:
                    fitObserverList = (SelectionPopup)target;
                    break;
                case 77:
                    chapterPopup = (Popup)target;
                    break;
                case 78:
                    chapterBorder = (Border)target;
                    break;
                case 79:
                    chapterListBox = (ListBox)target;
                    chapterListBox.SelectionChanged += OnChapterSelectionChanged;
                    break;
                default:
                    contentLoaded = true;
                    break;
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        void IStyleConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 9:
                    ((ScrollViewer)target).PreviewMouseWheel += OnScrollViewerPreviewMouseWheel;
                    break;
                case 10:
                    ((Button)target).Click += OnContentClick;
                    break;
                case 16:
                    ((Button)target).Click += OnContentClick;
                    break;
                case 17:
                    ((ScrollViewer)target).ScrollChanged += OnScrollChanged;
                    ((ScrollViewer)target).PreviewMouseWheel += OnScrollViewerPreviewMouseWheel;
                    ((ScrollViewer)target).MouseDown += OnScrollViewerMouseDown;
                    ((ScrollViewer)target).MouseUp += OnScrollViewerMouseUp;
                    break;
            }
        }

        private void OnFullScreenDelayElapsed(Task task)
        {
            viewModel.Navigate(true, -1, false);
        }

        private sealed partial class PageSizeClosure
        {
            public ReaderPage Page;

            public double Width;

            public double Height;

            /// <summary>
            /// The page strip of scrolled (vertical) mode is as wide as a page.
            /// </summary>
            internal void Apply()
            {
                Page.thumbnailListView.Width = Width;
            }
        }

        [Serializable]
        private sealed partial class ConverterCache
        {
            public static Converter<string, BookmarkMenuItem> CachedConverter;

            public static readonly ConverterCache Instance = new ConverterCache();

            /// <summary>
            /// A table-of-contents title as a menu entry; it can be neither renamed nor deleted.
            /// </summary>
            internal BookmarkMenuItem ToMenuItem(string title)
            {
                return new BookmarkMenuItem(title, false, null, null);
            }
        }
    }
}
