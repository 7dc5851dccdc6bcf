using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using valtara.Business.MyBook.Model;
using ExternalStrings = valtara.DataAccess.WPF.ExternalStrings;

namespace App.Ui
{
    /// <summary>
    /// A bookmark of an EPUB book: the chapter (pack) and the 0 to 10000 position inside it.
    /// </summary>
    internal sealed class EpubBookmark
    {
        public int Position { get; set; }
        public int PackIndex { get; set; }
    }

    /// <summary>
    /// The EPUB reader's view model behind ReaderPage2: which chapter (pack) of the spine is open,
    /// where in it the reader is (0 to 10000), the reading settings, and the bookmarks. The page
    /// shows the chapter in its browser and reports positions back.
    /// </summary>
    internal sealed class EpubReaderViewModel : ObservableObject, IPageNavigator
    {
        public static int ForwardStep = 1;
        public static int BackwardStep = -1;

        private IUserProfileService profileService = ServiceLocator2.GetLogger();
        private IBookStore bookStore = ServiceLocator2.GetDataService();

        private IReadingProgressView view;
        private BookInfo document;
        private int currentPage;
        private int totalPage;
        private int progress;
        private bool fullScreenMode;
        private bool hideChangeChapterButton = true;
        private ReadingTheme theme;
        private ScrollDirection readMode = ScrollDirection.Rows;

        public EpubReaderViewModel()
        {
            CurrentFont = string.Empty;
            FontSize = string.Empty;
            Bookmarks = new List<EpubBookmark>();
        }

        public Book CurrentBook { get; set; }
        public List<EpubBookmark> Bookmarks { get; set; }

        /// <summary>The chapter file on show and its text as read from disk.</summary>
        public string CurrentFilePath { get; set; }
        public string LoadedHtml { get; set; }
        public string PendingPath { get; set; }

        public string CurrentFont { get; set; }
        public string FontSize { get; set; }
        public int FontLevel { get; set; }

        /// <summary>The spine index of the open chapter.</summary>
        public int CurrentPackIndex { get; set; }

        /// <summary>
        /// Where the next loaded chapter is placed: at its end (PreviousChapterPage), at its start
        /// (ChapterStartPosition or PreviousChapterOffset), or at a 0 to 10000 position.
        /// </summary>
        public int LoadedPackIndex { get; set; }
        public int PreviousChapterPage => -1;
        public int ChapterStartPosition => -2;
        public int PreviousChapterOffset => -3;
        public int UnsetOffset => 0;

        /// <summary>Scrolled mode: the scroll offset, its start and its end.</summary>
        public int CurrentPackPage { get; set; }
        public double PackStartValue { get; set; }
        public double PackEndValue { get; set; }

        /// <summary>The gap between two columns (pages) of paged mode, in pixels.</summary>
        public double HorizontalPageCount => 20;

        public bool IsWindowsBelow8 => Environment.OSVersion.Version < new Version(6, 2);
        public bool IsReaderTransitionEnabled { get; set; }

        /// <summary>Paged mode: the page (column) on show, 0-based, and the chapter's page count.</summary>
        public int CurrentPage
        {
            get => currentPage;
            set { currentPage = value; RaisePropertyChanged(nameof(CurrentPage)); }
        }

        public int TotalPage
        {
            get => totalPage;
            set { totalPage = value; RaisePropertyChanged(nameof(TotalPage)); }
        }

        /// <summary>Scrolled mode: the position in the chapter, 0 to 10000.</summary>
        public int Progress
        {
            get => progress;
            set => progress = value;
        }

        public bool FullScreenMode
        {
            get => fullScreenMode;
            set
            {
                fullScreenMode = value;
                RaisePropertyChanged(nameof(FullScreenMode));
                profileService.SetFullScreenMode(value ? 1 : 0);
            }
        }

        public bool IsHideChangeChapterButton
        {
            get => hideChangeChapterButton;
            set { hideChangeChapterButton = value; RaisePropertyChanged(nameof(IsHideChangeChapterButton)); }
        }

        public ReadingTheme CurrentTheme
        {
            get => theme;
            set { theme = value; RaisePropertyChanged(nameof(CurrentTheme)); }
        }

        public ScrollDirection CurrentReadMode
        {
            get => readMode;
            set { readMode = value; RaisePropertyChanged(nameof(CurrentReadMode)); }
        }

        public BookInfo GetEpubDocument()
        {
            return document;
        }

        /// <summary>
        /// Opens a book for reading: the settings come from the user's profile, the bookmarks and
        /// the last place from the book, and the chapter at that place is shown.
        /// </summary>
        public void Load(BookInfo info, IReadingProgressView view)
        {
            this.view = view;
            document = info;
            CurrentBook = bookStore.GetBook(info.BookID);
            var settings = profileService.GetCurrentUser();
            readMode = settings.IsVerticalScroll == 1 ? ScrollDirection.Vertical : ScrollDirection.Rows;
            fullScreenMode = settings.isFullScreenMode == 1;
            theme = ThemeHelper.ParseThemeName(settings.ColorMode);
            IsReaderTransitionEnabled = settings.EnableReaderTransition == 1;
            CurrentFont = settings.FontFamily ?? string.Empty;
            FontLevel = settings.FontSize;
            Bookmarks = string.IsNullOrEmpty(CurrentBook.EpubBookmarks)
                ? new List<EpubBookmark>()
                : JsonConvert.DeserializeObject<List<EpubBookmark>>(CurrentBook.EpubBookmarks);
            ShowBookmarks();
            List<BookmarkMenuItem> chapters = new List<BookmarkMenuItem>();
            foreach (EpubContentFile file in info.efm())
                chapters.Add(new BookmarkMenuItem(file.bkf(), false, null, null));
            view.Unbind(chapters);
            GetBookBySeriesIssue(CurrentBook.CurrentChapter, CurrentBook.CurrentPage);
        }

        /// <summary>
        /// Opens the book with this id through the book store, as the reader page is built from.
        /// </summary>
        public BookInfo Load(string path, bool flag)
        {
            return bookStore.GetBookInfo(path, flag);
        }

        /// <summary>
        /// Shows chapter page of the spine at position (0 to 10000, or one of the placing marks),
        /// and keeps that as the book's reading place.
        /// </summary>
        public void GetBookBySeriesIssue(int page, int position)
        {
            if (document == null || page < 0 || page >= document.efm().Count)
                return;
            CurrentPackIndex = page;
            LoadedPackIndex = position;
            StorePlace(position < 0 ? 0 : position);
            string href = document.efm()[page].bkf();
            int fragment = href.IndexOf('#');
            if (fragment >= 0)
                href = href.Substring(0, fragment);
            CurrentFilePath = Path.GetFullPath(Path.Combine(document.ContentFolder, Uri.UnescapeDataString(href)));
            LoadedHtml = File.ReadAllText(CurrentFilePath);
            view.Unbind(new Uri(CurrentFilePath).AbsoluteUri);
        }

        /// <summary>
        /// Steps to the chapter step away: a step back opens it at its end, a step forward at its
        /// start. Past the last chapter the next issue of the series is offered.
        /// </summary>
        public void Load(int page, bool flag)
        {
            int target = CurrentPackIndex + page;
            if (target >= document.efm().Count)
            {
                Book next = bookStore.Add(CurrentBook.SeriesID, CurrentBook.SeriesIssueID + 1);
                if (next != null)
                    view.Bind(next);
                return;
            }
            if (target < 0)
                return;
            GetBookBySeriesIssue(target, flag ? PreviousChapterPage : ChapterStartPosition);
        }

        /// <summary>
        /// The position in the open chapter, 0 to 10000: the page in paged mode, the scroll offset
        /// in scrolled mode.
        /// </summary>
        public int GetPosition()
        {
            if (CurrentReadMode == ScrollDirection.Rows)
                return TotalPage > 0 ? CurrentPage * 10000 / TotalPage : 0;
            return Progress;
        }

        /// <summary>
        /// Takes the place from the page (the scroll end is asked anew in scrolled mode) and
        /// keeps it in the book; flag also sends it to the service.
        /// </summary>
        public async Task<object> Load(bool flag)
        {
            if (CurrentBook == null)
                return null;
            if (CurrentReadMode != ScrollDirection.Rows && view != null)
            {
                await view.GetProgress();
                if (PackEndValue > 0)
                    Progress = (int)Math.Min(10000, CurrentPackPage * 10000 / PackEndValue);
            }
            int position = GetPosition();
            StorePlace(position);
            if (flag)
                await bookStore.SaveItemReadingPlace(CurrentBook.BookID, position.ToString(), CurrentPackIndex.ToString(), string.Empty);
            return position;
        }

        /// <summary>
        /// Keeps the current place in the book and sends it to the service.
        /// </summary>
        public void RefreshProgress()
        {
            if (CurrentBook == null)
                return;
            int position = GetPosition();
            StorePlace(position);
            _ = bookStore.SaveItemReadingPlace(CurrentBook.BookID, position.ToString(), CurrentPackIndex.ToString(), string.Empty);
        }

        private void StorePlace(int position)
        {
            CurrentBook.CurrentChapter = CurrentPackIndex;
            CurrentBook.CurrentPage = position;
            CurrentBook.LastOpenDate = AppHelpers.FormatDate(DateTime.Now, ExternalStrings.lps.strdfLYydMdTHHmmssSZ);
            bookStore.Update(CurrentBook);
        }

        /// <summary>
        /// Scrolled mode reports its scroll offset, the view's height and the content's height.
        /// </summary>
        public void UpdatePackProgress(int offset, double clientHeight, double totalHeight)
        {
            CurrentPackPage = offset;
            PackEndValue = totalHeight - clientHeight;
            Progress = PackEndValue > 0 ? (int)Math.Min(10000, offset * 10000 / PackEndValue) : 0;
            RaisePropertyChanged(nameof(Progress));
        }

        /// <summary>
        /// Adds a bookmark at the current place, unless one is there already.
        /// </summary>
        public void Reset()
        {
            int position = GetPosition();
            if (Bookmarks.Exists(b => b.PackIndex == CurrentPackIndex && b.Position == position))
                return;
            Bookmarks.Add(new EpubBookmark { PackIndex = CurrentPackIndex, Position = position });
            SaveBookmarks();
        }

        private string BookmarkTitle(EpubBookmark bookmark)
        {
            return string.Format("{0}{1}-{2}", ExternalStrings.lps.Page, bookmark.PackIndex + 1, bookmark.Position / 100);
        }

        private bool DeleteBookmark(string title)
        {
            EpubBookmark bookmark = Bookmarks.Find(b => BookmarkTitle(b) == title);
            if (bookmark == null)
                return false;
            Bookmarks.Remove(bookmark);
            SaveBookmarks();
            return true;
        }

        private void SaveBookmarks()
        {
            CurrentBook.EpubBookmarks = JsonConvert.SerializeObject(Bookmarks);
            bookStore.Update(CurrentBook);
            ShowBookmarks();
        }

        private void ShowBookmarks()
        {
            view.Bind(Bookmarks.ConvertAll(b => new BookmarkMenuItem(BookmarkTitle(b), false, DeleteBookmark, null)));
        }

        /// <summary>The font the text is set in (a name from the font menu).</summary>
        public void Load(string font)
        {
            CurrentFont = font;
            profileService.GetCurrentUser().FontFamily = font;
        }

        /// <summary>The font size level (1 to 9 of the size menu).</summary>
        public void SetTotalPages(int totalPages)
        {
            FontLevel = totalPages;
            profileService.GetCurrentUser().FontSize = totalPages;
        }

        public void SaveTheme(string name)
        {
            profileService.SetColorMode(name);
        }

        public void SaveReadMode(int mode)
        {
            profileService.SetScrollMode(mode);
        }

        public string GetThemeBackgroundColor()
        {
            switch (CurrentTheme)
            {
                case ReadingTheme.sepia: return "#F4ECD8";
                case ReadingTheme.night: return "#000000";
                case ReadingTheme.dark: return "#333333";
                default: return "#FFFFFF";
            }
        }

        private string GetThemeTextColor()
        {
            return CurrentTheme == ReadingTheme.night || CurrentTheme == ReadingTheme.dark ? "#E0E0E0" : "#000000";
        }

        /// <summary>
        /// The style the page applies to the chapter: font, size, colours, and columns of the
        /// view's width in paged mode.
        /// </summary>
        public string BuildHtmlDocument()
        {
            string style = string.Format("body{{font-family:'{0}';font-size:{1}%;background-color:{2};color:{3};}}",
                CurrentFont, 60 + 10 * FontLevel, GetThemeBackgroundColor(), GetThemeTextColor());
            if (CurrentReadMode == ScrollDirection.Rows)
                style += string.Format("html{{height:100vh;column-width:100vw;column-gap:{0}px;}}", HorizontalPageCount);
            return style;
        }
    }
}
