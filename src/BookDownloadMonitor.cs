/*
 * Walks the shelf items on a background worker and sets each item's download-finished flag. It
 * caches each book's result in the shelf view model's bookSelection dictionary, so a book is
 * checked through BookProgressHelper only the first time it is seen. StopDownload uses the worker
 * that StartDownload creates, so a start must come first. A new start cancels any earlier run
 * before creating its own worker.
 */
using App.Ui;
using valtara.Business.MyBook.Model;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;

internal sealed class BookDownloadMonitor
{
    private BackgroundWorker _worker;
    private ObservableCollection<ShelfItemViewModel> _items;
    private ShelfViewModel _shelfViewModel;

    public BookDownloadMonitor(ObservableCollection<ShelfItemViewModel> items, ShelfViewModel shelfViewModel)
    {
        _items = items;
        _shelfViewModel = shelfViewModel;
    }

    public void StartDownload()
    {
        // A second start cancels the running worker before replacing it, so only the newest worker
        // is kept in _worker.
        if (_worker != null)
            StopDownload();

        _worker = new BackgroundWorker();
        _worker.DoWork += Worker_DoWork;
        _worker.ProgressChanged += Worker_ProgressChanged;
        // Cancellation support must be on before CancelAsync is called, because
        // BackgroundWorker.CancelAsync throws when WorkerSupportsCancellation is false.
        _worker.WorkerReportsProgress = true;
        _worker.WorkerSupportsCancellation = true;
        _worker.RunWorkerAsync();
    }

    public void StopDownload()
    {
        _worker.CancelAsync();
        _worker.Dispose();
    }

    private void Worker_DoWork(object sender, DoWorkEventArgs e)
    {
        var worker = sender as BackgroundWorker;

        foreach (ShelfItemViewModel item in _items)
        {
            // Cancellation is checked once per item, so a stop takes effect before the next item,
            // not partway through one.
            if (worker.CancellationPending)
            {
                e.Cancel = true;
                return;
            }

            // Series items are marked finished without any lookup. Other items are judged only by
            // their first book.
            if (item.IsSeries)
            {
                item.IsBookDownloadFinish = true;
            }
            else
            {
                Book firstBook = item.Books.FirstOrDefault();

                // Example: the first time book 7 is seen, the helper is called and its answer is
                // stored under ID 7. Later items and later runs reuse that stored value without
                // calling the helper again.
                if (_shelfViewModel.bookSelection.TryGetValue(firstBook.BookID, out bool isFinished))
                {
                    item.IsBookDownloadFinish = isFinished;
                }
                else
                {
                    item.IsBookDownloadFinish = BookProgressHelper.IsBookDownloaded(firstBook);
                    _shelfViewModel.bookSelection.Add(firstBook.BookID, item.IsBookDownloadFinish);
                }
            }

            Thread.Sleep(2);
        }
    }

    private void Worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
    {
    }
}
