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

    void JumpTo(int page);

    void RefreshPages();

    void Navigate(bool forward, int step, bool animate);

    void RefreshPages(int page);

    void ApplyLayout(FitMode mode);

    void Navigate(double x, double y);

    void Select(bool value);

    void Select(int value);

    void ToggleOption(int value);

    bool Navigate(bool forward);

    void UpdateProgress(int page);

    void ResetLayout();

    void ToggleOption(bool value);
}
