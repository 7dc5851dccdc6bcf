/*
 * Holds one page's bitmap, loading flag and size for binding, and raises a change notification
 * each time one of these properties is set.
 */
using Newtonsoft.Json;
using System.Windows.Media.Imaging;


internal sealed class PageViewModel : ObservableObject
{
    private BitmapSource _bitmap = null;
    /// <summary>
    /// Starts true, so a page with no bitmap yet reads as loading.
    /// </summary>
    private bool _isLoading = true;
    private double _pageWidth = 300f;
    private double _pageHeight = 450f;

    public bool IsLoading
    {
        get => _isLoading;
        set
        {
            _isLoading = value;
            RaisePropertyChanged(nameof(IsLoading));
        }
    }

    public BitmapSource Bitmap
    {
        get => _bitmap;
        set
        {
            if (_bitmap != value)
            {
                _bitmap = value;
                // Setting a new bitmap clears the loading flag, and setting null raises it again;
                // assigning the same bitmap changes neither.
                IsLoading = _bitmap == null;
                RaisePropertyChanged(nameof(Bitmap));
            }
        }
    }

    public double PageWidth
    {
        get => _pageWidth;
        set
        {
            _pageWidth = value;
            RaisePropertyChanged(nameof(PageWidth));
        }
    }
    public double PageHeight
    {
        get => _pageHeight;
        set
        {
            _pageHeight = value;
            RaisePropertyChanged(nameof(PageHeight));
        }
    }
}
