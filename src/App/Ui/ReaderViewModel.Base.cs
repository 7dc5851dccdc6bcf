/*
 * Holds one PageViewModel slot per displayed page, or per two-page spread in double-page mode, and
 * fills the slots with rendered bitmaps on background workers. Navigate(state, listView) copies
 * reading settings from a BookReaderState, builds the slots, then loads bookmarks, sizes every
 * slot and starts the table-of-contents and structure loads. Navigate(bool, int, bool) hands a
 * slot to mainWorker, and worker_DoWork opens documents through GetPageDocument, sizes them with
 * CalculatePageSize, renders, themes and stores a BitmapSource. When mainWorker completes, the
 * other two workers render the neighbouring slots. Open document handles are cached in
 * readerState's page-handle dictionary, which worker threads and the UI thread share under the
 * instance lock taken by the Synchronized methods.
 */
using FluentResults;
using valtara.Business.MyBook.Model;
using valtara.DataAccess.WebService.MyBookAPI.Response;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using WPF.FlipView;
using ExternalStrings = valtara.DataAccess.WPF.ExternalStrings;
namespace App.Ui
{
    internal sealed partial class ReaderViewModel : ObservableObject, IEpubPageView, FlipviewPageChangeCallback
    {
        /// <summary>
        /// The slot list the view binds to; worker_DoWork fills each slot's Bitmap, and
        /// ToggleOption and FreeNonVisiblePages drop them again.
        /// </summary>
        private ObservableCollection<PageViewModel> pages;
        /// <summary>
        /// currentPage and totalPages live in this object's pageWidth and endPage fields, and
        /// worker_DoWork records the last opened key in pageHeight.
        /// </summary>
        public ReaderState readerState;

        private IUserProfileService profileService = ServiceLocator2.GetLogger();
        private IBookStore bookStore = ServiceLocator2.GetDataService();

        /// <summary>
        /// Opens documents, reports page layouts, renders pages into pixel buffers and closes
        /// documents, all through nint handles.
        /// </summary>
        private HashFormatter renderer = new HashFormatter();
        private FitMode currentFitMode;
        private bool isDoublePage;
        private bool isInvertReadDirection;

        /// <summary>
        /// Window size in device-independent units; CalculatePageSize scales every page from these,
        /// and their setters also reset the current page size.
        /// </summary>
        double originalHeight = 200;
        double originalWidth = 200;
        double pageHeightValue = 200;
        double pageWidthValue = 200;

        private BookReaderState bookState;

        public IBookListView view;

        /// <summary>
        /// The three workers share worker_DoWork; only mainWorker's completion handler starts the
        /// other two on the slots beside it.
        /// </summary>
        private ReadingProgressWorker mainWorker = new ReadingProgressWorker();
        private ReadingProgressWorker nextWorker = new ReadingProgressWorker();
        private ReadingProgressWorker previousWorker = new ReadingProgressWorker();

        /// <summary>
        /// Slot requested while the workers were busy, or -1 when nothing waits; on_timer schedules
        /// a retry only while it is above 0.
        /// </summary>
        private int pendingPage = -1;

        /// <summary>
        /// Parsed struc.json content; load_list reads its entries and ToggleOption(int) reads its
        /// Version.
        /// </summary>
        private ConflictDataParser structureData;

        /// <summary>
        /// Chapter headings and their media items, flattened and sorted by page; ToggleOption(int)
        /// picks from it by the index of the chosen list line.
        /// </summary>
        private List<ErrorInfo> structureItems = new List<ErrorInfo>();

        private int rotation;
        private bool isRotated;

        private bool hasToc;

        private bool hasStruct;

        private int sliderLabel;

        private bool loading = true;

        private bool fullScreenMode;

        private bool transitionEnabled = true;

        private bool showMenuBar = true;

        private ReadingTheme theme;

        private string bookName;

        private ScrollDirection readMode = ScrollDirection.Vertical;

        /// <summary>
        /// zoomStep is a percentage added to 100 in CalculatePageSize, so 150 renders at 250% and
        /// -60 at 40% of the fitted size.
        /// </summary>
        private readonly int maxZoomStep = 150;
        private readonly int minZoomStep = -60;
        private int zoomStep;
        private int displayScale;
        private bool hideChangeChapterButton = true;
        private bool fitWidth;
        private bool isClearing;
        /// <summary>
        /// All three workers can be cancelled, and only mainWorker gets a completion handler, so
        /// prefetching starts from main renders only.
        /// </summary>
        public ReaderViewModel()
        {
            readerState = new ReaderState();
            Pages = new ObservableCollection<PageViewModel>();
            readerState.SetPageHandles(new Dictionary<int, ReaderState.PageHandle>());
            mainWorker.WorkerSupportsCancellation = true;
            mainWorker.DoWork += worker_DoWork;
            mainWorker.RunWorkerCompleted += worker_RunWorkerCompleted;
            nextWorker.WorkerSupportsCancellation = true;
            nextWorker.DoWork += worker_DoWork;
            previousWorker.WorkerSupportsCancellation = true;
            previousWorker.DoWork += worker_DoWork;
        }

        public ObservableCollection<PageViewModel> Pages
        {
            get => pages;
            set => pages = value;
        }

        /// <summary>
        /// In vertical mode with an inverted read direction each get builds a new reversed copy, so
        /// changes to Pages reach it only through a fresh read; assignments are ignored.
        /// </summary>
        public ObservableCollection<PageViewModel> VerticalPage
        {
            get
            {
                if (CurrentReadMode == ScrollDirection.Vertical && isInvertReadDirection)
                    return new ObservableCollection<PageViewModel>(Pages.Reverse());
                return Pages;
            }
            set { }
        }

        /// <summary>
        /// Double-page mode reports rotation 0 and not-rotated, while the stored rotation is kept
        /// for when single-page mode returns.
        /// </summary>
        int GetRotation()
        {
            if (IsDoublePageMode)
                return 0;
            return rotation;
        }
        void SetRotation(int value)
        {
            rotation = value;
        }
        bool IsRotated()
        {
            if (IsDoublePageMode)
                return false;
            return isRotated;
        }
        void SetRotated(bool value)
        {
            isRotated = value;
        }

        public string ReviewText =>
            StringExtensions.Localize(ExternalStrings.lps.ReviewText);

        public string BookmarkText =>
            StringExtensions.Localize(ExternalStrings.lps.BookMark);

        public string ShareText =>
            StringExtensions.Localize(ExternalStrings.lps.Share);

        public string TOCDisplay =>
            StringExtensions.Localize(ExternalStrings.lps.TOC);

        public bool HasToc
        {
            get { return hasToc; }
            set
            {
                hasToc = value;
                RaisePropertyChanged(nameof(HasToc));
            }
        }

        /// <summary>
        /// False while no book is loaded, as well as for books whose read direction is vertical.
        /// </summary>
        public bool isNotWebtoon
        {
            get
            {
                return bookState != null && !bookState.CurrentBook().IsVerticalReadDirection;
            }
        }

        public bool HasStruct
        {
            get { return hasStruct; }
            set
            {
                hasStruct = value;
                RaisePropertyChanged(nameof(HasStruct));
            }
        }

        public string FullScreenDisplay
        {
            get
            {
                if (isFullScreen)
                    return StringExtensions.Localize(ExternalStrings.lps.ExitFullScreen);
                return StringExtensions.Localize(ExternalStrings.lps.FullScreen);
            }
        }

        public string MediaDisplay =>
            StringExtensions.Localize(ExternalStrings.lps.Media);

        /// <summary>
        /// Zero-based slot index; setting it also moves the slider label to the one-based value and
        /// refreshes currentPagesLabel.
        /// </summary>
        public int currentPage
        {
            get => readerState.pageWidth;
            set
            {
                readerState.pageWidth = value;
                currentPageSliderLabel = value + 1;
                RaisePropertyChanged(nameof(currentPage));
                RaisePropertyChanged(nameof(currentPagesLabel));
            }
        }

        /// <summary>
        /// Count of slots, which Navigate(state, listView) recomputes for spreads in double-page
        /// mode.
        /// </summary>
        public int totalPages
        {
            get => readerState.endPage;
            set
            {
                readerState.endPage = value;
                RaisePropertyChanged(nameof(currentPage));
                RaisePropertyChanged(nameof(totalPages));
            }
        }
        public int currentPageSliderLabel
        {
            get => sliderLabel;
            set
            {
                sliderLabel = value;
            }
        }

        /// <summary>
        /// One-based page shown to the user, mirrored for inverted books: with 10 slots and
        /// currentPage 2, i is 3 and the inverted label is 10 - 3 + 1 = 8.
        /// </summary>
        public string currentPagesLabel
        {
            get
            {
                int i = currentPage + 1;
                if (isInvertReadDirection)
                {
                    return (totalPages - i + 1).ToString();
                }
                return i.ToString();
            }
            set { }
        }
        public string pageLabel
        {
            get => string.Format("{0}/{1}", currentPagesLabel, totalPages);
            set { }
        }

        /// <summary>
        /// Setting the window size also resets the working page size without a change notification;
        /// CalculatePageSize recomputes it from here.
        /// </summary>
        public double OriginalWindowHeight
        {
            get => originalHeight; set
            {
                originalHeight = value;
                pageHeightValue = value;
            }
        }
        public double OriginalWindowWidth
        {
            get => originalWidth; set
            {
                originalWidth = value;
                pageWidthValue = value;
            }
        }

        /// <summary>
        /// When rotated, the width reported is the page height, so a 90 or 270 degree page takes
        /// the other axis.
        /// </summary>
        public double PageWidth
        {
            get
            {
                if (IsRotated())
                    return pageHeightValue;
                return pageWidthValue;
            }
            set
            {
                pageWidthValue = value;
                RaisePropertyChanged(nameof(PageWidth));
            }
        }

        public double PageHeight { get => pageHeightValue; set { pageHeightValue = value; RaisePropertyChanged(nameof(PageHeight)); } }

        /// <summary>
        /// The choice is saved to the profile only for books that do not read vertically, while
        /// Navigate(state, listView) still applies it to vertical books.
        /// </summary>
        public bool IsDoublePageMode
        {
            get => isDoublePage;
            set
            {
                isDoublePage = value;
                RaisePropertyChanged(nameof(IsDoublePageMode));
                if (bookState != null && !bookState.CurrentBook().IsVerticalReadDirection)
                    profileService.SetDoublePageMode(isDoublePage);
            }
        }

        public bool isLoading { get => loading; set { loading = value; RaisePropertyChanged(nameof(isLoading)); } }

        /// <summary>
        /// auto chooses fit-width from the window's shape through CalAutoFit; any other mode turns
        /// fit-width on only for fit_width.
        /// </summary>
        public FitMode fitMode
        {
            get => currentFitMode;
            set
            {
                currentFitMode = value;
                if (value == FitMode.auto)
                    CalAutoFit();
                else isFitWidthMode = value == FitMode.fit_width;
                RaisePropertyChanged(nameof(fitMode));
                if (bookState != null && !bookState.CurrentBook().IsVerticalReadDirection)
                    profileService.SetFitMode(currentFitMode);
            }
        }

        /// <summary>
        /// Saved to the profile as 1 or 0, and the button label flips with it.
        /// </summary>
        public bool isFullScreen
        {
            get => fullScreenMode;
            set
            {
                fullScreenMode = value;
                RaisePropertyChanged(nameof(isFullScreen));
                RaisePropertyChanged(nameof(FullScreenDisplay));
                profileService.SetFullScreenMode(value ? 1 : 0);
            }
        }

        public bool isVisibleReview => true;

        public bool isEnableTransition { get => transitionEnabled; set => transitionEnabled = value; }
        public bool isShowMenuBar
        {
            get => showMenuBar;
            set
            {
                showMenuBar = value;
                RaisePropertyChanged(nameof(isShowMenuBar));
                RaisePropertyChanged(nameof(AlwaysShowNavigationButton));
            }
        }

        /// <summary>
        /// Always false in vertical scroll mode; the menu-bar and read-mode setters raise it
        /// because it depends on both.
        /// </summary>
        public bool AlwaysShowNavigationButton
        {
            get
            {
                return !isWebtoon() && isShowMenuBar;
            }
            set
            {

            }
        }

        /// <summary>
        /// Also copies the theme into bookState, so it needs Navigate(state, listView) to have set
        /// bookState first.
        /// </summary>
        public ReadingTheme CurrentTheme
        {
            get => theme;
            set
            {
                theme = value;
                profileService.SetColorMode(theme.ToString());
                RaisePropertyChanged(nameof(CurrentTheme));
                bookState.CurrentTheme = theme;
            }
        }

        private string GetBookName()
        {
            return bookName;
        }
        private void SetBookName(string value)
        {
            bookName = value;
        }
        public string BookName
        {
            get => GetBookName();
            set
            {
                SetBookName(value);
                RaisePropertyChanged(nameof(BookName));
            }
        }

        /// <summary>
        /// Saved to the profile as its integer value, and the view is told to rebuild its layout
        /// for the new direction.
        /// </summary>
        public ScrollDirection CurrentReadMode
        {
            get => readMode;
            set
            {
                readMode = value;
                RaisePropertyChanged(nameof(CurrentReadMode));
                RaisePropertyChanged(nameof(AlwaysShowNavigationButton));
                profileService.SetScrollMode((int)readMode);
                if (view != null)
                    view.RefreshReadMode();
            }
        }

        /// <summary>
        /// Bounds of DisplayScale, kept by ZoomInPage and ApplyLayout; DisplayZoom assigns its step
        /// without checking them.
        /// </summary>
        public int MAXIMUM_DISPLAY_SCALE => 30;
        public int MINIMUM_DISPLAY_SCALE => -30;

        public int DisplayScale
        {
            get { return displayScale; }
            set
            {
                displayScale = value;
                RaisePropertyChanged(nameof(DisplayScale));
            }
        }

        public bool IsHideChangeChapterButton
        {
            get { return hideChangeChapterButton; }
            set
            {
                hideChangeChapterButton = value;
                RaisePropertyChanged(nameof(IsHideChangeChapterButton));
            }
        }

        /// <summary>
        /// Read by CalculatePageSize to choose between fitting height and fitting width; it raises
        /// no change notification.
        /// </summary>
        public bool isFitWidthMode
        {
            get => fitWidth;
            set
            {
                fitWidth = value;
            }
        }
        /// <summary>
        /// view and bookState are assigned first because the IsDoublePageMode and fitMode setters
        /// read bookState; readMode goes straight into its field, so no profile write or view
        /// refresh happens here.
        /// </summary>
        public void Navigate(BookReaderState state, IBookListView listView)
        {
            view = listView;
            bookState = state;
            BookName = state.CurrentBook().BookName;
            readerState.LoadFrom(state);
            isInvertReadDirection = state.CurrentBook().IsInvertReadDirection;
            readMode = state.CurrentReadMode;
            IsDoublePageMode = state.IsDoublePage();
            fitMode = state.fitMode;
            theme = state.CurrentTheme;
            currentPage = state.CurrentPageIndex();
            totalPages = state.TotalPages();
            isFullScreen = state.IsFullScreen();
            isEnableTransition = state.IsTransitionEnabled();
            // Spread count: 7 pages give 7 / 2 + 1 = 4, plus 1 for the odd page, so 5 slots. Page
            // index 3 maps to slot 3 / 2 = 1, plus 1 for the remainder, so slot 2.
            if (IsDoublePageMode)
            {
                totalPages = state.TotalPages() / 2 + 1;
                if (state.TotalPages() % 2 > 0)
                    totalPages++;
                if (currentPage == state.TotalPages())
                    currentPage = totalPages;
                else
                {
                    currentPage = state.CurrentPageIndex() / 2;
                    if (state.CurrentPageIndex() % 2 > 0)
                        currentPage++;
                }
            }
            // Slots are appended to whatever Pages already holds; ToggleDoublePage clears them
            // through ResetPagesAll before calling back here.
            for (int pageIndex = 0; pageIndex < totalPages; pageIndex++)
            {
                Pages.Add(new PageViewModel());
            }
            LoadBookmark();
            UpdateSizeAllPages();
            load_toc();
            load_struct();
        }

        /// <summary>
        /// Only sizes are recalculated here; bitmaps are not re-rendered. CalculatePageSize leaves
        /// its result in PageWidth/PageHeight, and each slot copies it. It holds the view model's
        /// lock, so no worker closes a document it reads.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void UpdateSizeAllPages()
        {
            for (int index = 0; index < totalPages && index < Pages.Count; index++)
            {
                // RowOf maps the slot to the document key opened by GetPageDocument, and ColumnOf
                // of that key gives the page passed to GetPageLayout.
                int key = readerState.RowOf(index);
                nint source = GetPageDocument(key, false);
                PageLayout s = renderer.GetPageLayout(source, readerState.ColumnOf(key));
                int dw = 0;
                int dh = 0;
                // The pixel sizes are discarded; only the PageWidth and PageHeight left behind are
                // copied, and only the current slot pushes its size to the view.
                CalculatePageSize(s, true, out dw, out dh, true, currentPage == index);
                Pages[index].PageWidth = PageWidth;
                Pages[index].PageHeight = PageHeight;
            }
        }

        /// <summary>
        /// Book mode resizes only the current slot. Other modes resize a window of slots within 2
        /// of the current one. Like UpdateSizeAllPages, it holds the view model's lock.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void RefreshPages()
        {
            int i;
            if (CurrentReadMode == ScrollDirection.Book)
            {
                int key1 = readerState.RowOf(currentPage);
                nint source1 = GetPageDocument(key1, false);
                PageLayout s1 = renderer.GetPageLayout(source1, readerState.ColumnOf(key1));
                int dw1 = 0;
                int dh1 = 0;
                CalculatePageSize(s1, true, out dw1, out dh1, true, true);
                Pages[currentPage].PageWidth = PageWidth;
                Pages[currentPage].PageHeight = PageHeight;
                return;
            }
            // Only slots within 2 of the current one are resized; with currentPage 5 that is slots
            // 3 to 7.
            for (i = 0; i < totalPages && i < Pages.Count; i++)
            {
                if (currentPage - i <= 2 && currentPage - i >= -2)
                {
                    int key = readerState.RowOf(i);
                    nint source = GetPageDocument(key, false);
                    PageLayout s = renderer.GetPageLayout(source, readerState.ColumnOf(key));
                    int dw = 0;
                    int dh = 0;
                    CalculatePageSize(s, true, out dw, out dh, true, currentPage == i);
                    Pages[i].PageWidth = PageWidth;
                    Pages[i].PageHeight = PageHeight;
                }
            }
        }

        /// <summary>
        /// After the main render, the slots on each side are queued unforced, so they render only
        /// if still empty; an index of -1 or past the end is dropped in worker_DoWork.
        /// </summary>
        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs ev)
        {
            if (sender == mainWorker)
            {
                int cc = ((ReadingProgressWorker)sender).pageIndex;
                if (!nextWorker.IsBusy)
                    nextWorker.StartWork(cc + 1, false);
                if (!previousWorker.IsBusy)
                    previousWorker.StartWork(cc - 1, false);
            }
        }

        /// <summary>
        /// Retries the pending slot once after two seconds; each call starts a new timer, and a
        /// retry that again finds the workers busy schedules another.
        /// </summary>
        void on_timer()
        {
            if (pendingPage > 0)
            {
                var timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(2) };
                timer.Start();
                timer.Tick += delegate
                {
                    timer.Stop();
                    Navigate(false, pendingPage, false);
                };
            }
        }

        /// <summary>
        /// Runs on the worker thread. An existing bitmap is reused unless the worker was started
        /// with force. One worker renders at a time, holding the view model's lock, so no other
        /// thread opens, closes or resets its documents meanwhile.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void worker_DoWork(object sender, DoWorkEventArgs ev)
        {
            // The argument is the slot index given to StartWork.
            int indexPage = (int)ev.Argument;
            if (indexPage < 0 || indexPage >= Pages.Count)
                return;
            // A filled slot is kept unless this worker was started with force.
            if (Pages[indexPage].Bitmap != null && !((ReadingProgressWorker)sender).isForced)
                return;
            isLoading = true;
            // In double-page mode slot n shows book indexes 2n - 1 and 2n, so slot 2 shows 3 and
            // 4.
            int indexBook = IsDoublePageMode ? 2 * indexPage - 1 : indexPage;
            int indexBook2 = indexBook + 1;
            int key = readerState.RowOf(indexBook);
            int key2 = readerState.RowOf(indexBook2);
            nint document = GetPageDocument(key, false);
            nint document2 = IntPtr.Zero;
            // Records the key of the opened document; GetPageDocument falls back to it for a
            // negative key, and ToggleDoublePage passes it to PackPageIndex.
            readerState.pageHeight = key;
            // A second document is opened only while indexBook2 is below startPage; otherwise
            // document2 stays zero.
            if (IsDoublePageMode && indexBook2 < readerState.startPage)
            {
                document2 = GetPageDocument(key2, true);
            }

            PageLayout s = renderer.GetPageLayout(document, readerState.ColumnOf(indexBook));
            int dw = 0;
            int dh = 0;
            CalculatePageSize(s, ((ReadingProgressWorker)sender).isForced, out dw, out dh, false, indexPage == currentPage);
            // Each half of a spread gets half of the pixel size CalculatePageSize returns.
            if (IsDoublePageMode)
            {
                dw /= 2;
                dh /= 2;
            }
            Bitmap bmp = new Bitmap(dw, dh, PixelFormat.Format24bppRgb);
            try
            {
                RenderPage(indexBook, bmp, document);
                BitmapSource bs = null;
                if (IsDoublePageMode && indexPage < readerState.endPage)
                {
                    PageLayout s2 = renderer.GetPageLayout(document2, readerState.ColumnOf(indexBook2));
                    int dw2 = 0;
                    int dh2 = 0;
                    CalculatePageSize(s2, ((ReadingProgressWorker)sender).isForced, out dw2, out dh2, false, indexPage == currentPage);
                    if (IsDoublePageMode)
                    {
                        dw2 /= 2;
                        dh2 /= 2;
                    }
                    Bitmap bmp2 = new Bitmap(dw2, dh2, PixelFormat.Format24bppRgb);
                    try
                    {
                        RenderPage(indexBook2, bmp2, document2);

                        int maxHeight = bmp.Height;
                        if (bmp.Height < bmp2.Height)
                            maxHeight = bmp2.Height;

                        // The spread is as wide as both halves together and as tall as the taller
                        // one; MergeBitmaps centres the shorter half vertically.
                        Bitmap merge = new Bitmap(bmp.Width + bmp2.Width, maxHeight);
                        try
                        {
                            // Without a second document only the first half is themed before
                            // merging; otherwise the theme covers the merged spread.
                            if (document2 == IntPtr.Zero)
                            {
                                renderer.ApplyTheme(bmp, CurrentTheme);
                                MergeBitmaps(bmp, bmp2, merge);
                            }
                            else
                            {
                                MergeBitmaps(bmp, bmp2, merge);
                                renderer.ApplyTheme(merge, CurrentTheme);
                            }
                            bs = BitmapConverter.ToBitmapSource(merge);
                            ReleaseBitmap(merge);
                        }
                        finally
                        {
                            ((IDisposable)merge).Dispose();
                        }
                        ReleaseBitmap(bmp2);
                    }
                    finally
                    {
                        ((IDisposable)bmp2).Dispose();
                    }
                }
                else
                {
                    // Single pages are themed and then rotated by GetRotation, which is 0 in
                    // double-page mode.
                    renderer.ApplyTheme(bmp, CurrentTheme);
                    if (GetRotation() > 0)
                        bs = BitmapConverter.ToBitmapSource(BitmapConverter.RotateBitmap(bmp, GetRotation()));
                    else
                        bs = BitmapConverter.ToBitmapSource(bmp);
                }
                // The slot is set from the worker thread and Pages is then raised so the view
                // rebinds; isLoading is cleared only when rendering gets this far.
                Pages[indexPage].Bitmap = bs;
                ReleaseBitmap(bmp);
                RaisePropertyChanged(nameof(Pages));
                isLoading = false;
            }
            finally
            {
                ((IDisposable)bmp).Dispose();
            }
        }

        /// <summary>
        /// GetHbitmap creates a GDI bitmap handle, which DeleteObject frees at once; the Bitmap is
        /// then disposed, and the caller's finally disposes it again.
        /// </summary>
        private void ReleaseBitmap(Bitmap mem)
        {
            if (mem == null)
                return;
            BitmapConverter.DeleteObject(mem.GetHbitmap());
            mem.Dispose();
        }

        /// <summary>
        /// The page comes from the server only when the user syncs reading places, the request
        /// succeeds and the local date parsed from ReadingModeName is earlier than the server date.
        /// The server page is one-based, so 12 becomes 11, and a null page becomes 0. Nothing is
        /// stored when the book starts from its end.
        /// </summary>
        public async Task Navigate(BookReaderState state)
        {
            int page = state.CurrentPageIndex();
            if (profileService.GetCurrentUser().IsSyncReadingPage == 1)
            {
                Result<UserOpenBookResponse> r = await bookStore.IsNeedSyncReadingPlace(state.CurrentBook().BookID);
                if (r.IsSuccess)
                {
                    int serverPage = r.Value.CurrentPagePDF == null ? 0 : (int)r.Value.CurrentPagePDF - 1;
                    DateTime serverDate = r.Value.ReadingPDFDate == null ? DateTime.MinValue : (DateTime)r.Value.ReadingPDFDate;
                    if (AppHelpers.CompareDates(AppHelpers.ParseDateExact(state.ReadingModeName(), ExternalStrings.lps.strdfLYydMdTHHmmssSZ), serverDate) < 0)
                    {
                        page = serverPage;
                    }
                }
            }

            if (!state.StartFromEnd())
                state.CurrentPageIndex(page);
        }

        public int GetCurrentIndex()
        {
            return currentPage;
        }

        public PageViewModel GetCurrentPageItem()
        {
            return Pages[currentPage];
        }

        public bool isZoom() => zoomStep != 0;

        public bool isWebtoon()
        {
            return CurrentReadMode == ScrollDirection.Vertical;
        }

        public Tuple<double, double> AlteringDisplay()
        {
            return Tuple.Create(PageHeight, PageWidth);
        }

        /// <summary>
        /// Locks the whole bitmap for writing and has the renderer fill it using the bitmap's own
        /// stride; any exception is swallowed, leaving the bitmap as it was, and the bits are
        /// unlocked in finally.
        /// </summary>
        public void CopyPixelsToBitmap(nint s, Bitmap t)
        {
            BitmapData bitmapdata = null;
            try
            {
                bitmapdata = t.LockBits(new Rectangle(0, 0, t.Width, t.Height), ImageLockMode.WriteOnly, t.PixelFormat);
                renderer.RenderToBuffer(bitmapdata.Scan0, s, t.Width, t.Height, 0, 0, t.Width, t.Height, bitmapdata.Stride, true);
            }
            catch
            {

            }
            finally { t.UnlockBits(bitmapdata); }
        }

        /// <summary>
        /// direction is passed as Navigate's slot argument: a negative value renders the
        /// incremented currentPage, while a value from 0 to totalPages replaces currentPage.
        /// </summary>
        public void onMoveNextPage(int direction)
        {
            isShowMenuBar = false;
            currentPage += 1;
            Navigate(false, direction, false);
        }

        /// <summary>
        /// Drops bitmaps so they can be rendered again: all of them when f is true, otherwise all
        /// but the current slot and its two neighbours. Vertical mode is left alone unless forced,
        /// and isClearing stops a nested call from starting another pass.
        /// </summary>
        public void ToggleOption(bool f = false)
        {
            if (CurrentReadMode == ScrollDirection.Vertical && !f)
                return;
            if (isClearing)
                return;
            isClearing = true;
            for (int i = 0; i < Pages.Count; i++)
            {
                // Each bitmap is frozen before its slot is emptied.
                if ((i != currentPage && i != currentPage + 1 && i != currentPage - 1) || f)
                {
                    if (Pages[i].Bitmap != null)
                        Pages[i].Bitmap.Freeze();
                    Pages[i].Bitmap = null;
                }
            }
            isClearing = false;
        }

        /// <summary>
        /// Keeps only the current slot's bitmap; Navigate calls it in book mode when asked to
        /// clear.
        /// </summary>
        public void FreeNonVisiblePages()
        {
            for (int i = 0; i < Pages.Count; i++)
            {
                if (i != currentPage)
                {
                    if (Pages[i].Bitmap != null)
                        Pages[i].Bitmap.Freeze();
                    Pages[i].Bitmap = null;
                }
            }
        }

        public void ToggleMenuBar()
        {
            isShowMenuBar = !isShowMenuBar;
        }

        public bool IsShowMenuBar()
        {
            return isShowMenuBar;
        }

        /// <summary>
        /// The two edge handlers mirror each other: in an inverted book the previous edge shows the
        /// message and the next edge moves on to the next issue, and the reverse otherwise.
        /// </summary>
        public void onClickPreviousFinalPage()
        {
            if (readerState.GetInvertReadDirection())
            {
                view.ShowCaptureModeMessage();
            }
            else
            {
                shift_next_book();
            }
        }

        public void onClickNextFirstPage()
        {
            if (readerState.GetInvertReadDirection())
            {
                shift_next_book();
            }
            else
            {
                view.ShowCaptureModeMessage();
            }
        }

        /// <summary>
        /// Looks up the series issue one after the current book through bookStore.Add; a null
        /// result resets the view's selection, and a book is handed to ShowLoadError.
        /// </summary>
        private void shift_next_book()
        {
            Book book = bookStore.GetBook(readerState.GetBook().BookID);
            Book book1 = bookStore.Add(book.SeriesID, book.SeriesIssueID + 1);
            if (book1 == null)
            {
                view.ResetSelection();
                return;
            }
            else
            {
                view.ShowLoadError(book1);
            }
        }

        public void onMovePreviousPage(int direction)
        {
            isShowMenuBar = false;
            currentPage -= 1;
            Navigate(false, direction, false);
        }

        /// <summary>
        /// Keeps open documents within a window around the index. The handles exactly 5 keys away
        /// on either side are closed and their streams released. The workers and the UI thread
        /// both call this, so it holds the view model's lock.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private nint GetPageDocument(int index, bool next)
        {
            // A negative key falls back to the key worker_DoWork opened last.
            if (index < 0)
                index = readerState.pageHeight;
            // Opening key 10, for example, closes keys 5 and 15 if they are cached.
            readerState.GetPageHandles().TryGetValue(index - 5, out var value);
            readerState.GetPageHandles().TryGetValue(index + 5, out var value2);
            if (value != null)
            {
                MemoryStreamStore.Release(value.GetStreamId());
                renderer.CloseDocument(value.GetDocument());
                readerState.GetPageHandles().Remove(index - 5);
            }
            if (value2 != null)
            {
                MemoryStreamStore.Release(value2.GetStreamId());
                renderer.CloseDocument(value2.GetDocument());
                readerState.GetPageHandles().Remove(index + 5);
            }
            if (readerState.GetPageHandles().ContainsKey(index))
            {
                readerState.GetPageHandles().TryGetValue(index, out var value3);
                return value3.GetDocument();
            }
            // The document is read from a file named by its key in the temp folder under the
            // source path, kept in MemoryStreamStore under a key computed from the book, and
            // opened through the stream id together with the stream's length.
            int streamId = MemoryStreamStore.Store(File.OpenRead(Path.Combine(readerState.GetSourcePath(), ".mebook_pdf_temp", index.ToString())),
                HashFormatter.ComputeKey(bookStore.GetBook(readerState.GetBook().BookID.ToString())));
            nint document = renderer.OpenDocument((IntPtr)streamId, readerState.zoomLevel.ToString(), index.ToString(), readerState.GetPassword(),
                readerState.GetLanguage(), MemoryStreamStore.Get(streamId).Length);
            // If the key is already cached, Add throws ArgumentException, which is caught, and the
            // new document is returned without being cached.
            try
            {
                readerState.GetPageHandles().Add(index, new ReaderState.PageHandle(document, streamId));
                return document;
            }
            catch (ArgumentException)
            { }
            return document;
        }

        /// <summary>
        /// Only moves currentPage; Navigate(bool, int, bool) calls it before rendering the given
        /// slot.
        /// </summary>
        public void RefreshPages(int page)
        {
            currentPage = page;
        }
    }
}
