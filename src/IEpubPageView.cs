/*
 * Contract for a page-based e-book view that also receives FlipView page-change callbacks. Reading
 * state is exposed as settable properties: theme, scroll direction, fit mode, double-page mode,
 * current and total page. Its methods cover navigation, layout, zoom, full screen, bookmarks and
 * the menu bar.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using App.Ui;
using WPF.FlipView;

internal interface IEpubPageView : FlipviewPageChangeCallback
{
    ReadingTheme CurrentTheme { get; set; }

    ScrollDirection CurrentReadMode { get; set; }

    bool isFitWidthMode { get; set; }

    FitMode fitMode { get; set; }

    /// <summary>
    /// Pages and VerticalPage are separate ObservableCollections, so controls bound to each see
    /// adds and removes independently.
    /// </summary>
    ObservableCollection<PageViewModel> Pages { get; set; }

    ObservableCollection<PageViewModel> VerticalPage { get; set; }

    bool IsDoublePageMode { get; set; }

    int currentPage { get; set; }

    int totalPages { get; set; }

    bool isEnableTransition { get; set; }

    bool IsHideChangeChapterButton { get; set; }

    void Navigate(BookReaderState state, IBookListView view);

    Task Navigate(BookReaderState state);

    void ApplyLayout();

    void DefaultChapter(int page);

    void RefreshPages();

    void Navigate(bool forward, int step, bool animate);

    void RefreshPages(int page);

    void ApplyLayout(FitMode mode);

    void Navigate(double x, double y);

    void fullScreen(bool value);

    void DisplayZoom(int value);

    void ToggleOption(int value);

    bool Navigate(bool forward);

    void UpdateProgress(int page);

    void ResetLayout();

    void ToggleOption(bool value);

    bool isFull();

    int GetCurrentIndex();

    void ZoomInPage();

    bool isWebtoon();

    bool isZoom();

    bool IsShowMenuBar();

    void AddBookmark();

    void ToggleMenuBar();

    void ToggleDoublePage();

    void ResetPagesAll();
}
