/*
 * Drives the book-opening page: ShowBook either shows a retry state when offline or subscribes to
 * the shared DownloadManager, queues a file or page loader for the book and reports progress. When
 * the manager signals that the download was removed, the page navigates to the matching reader
 * page. Cancel, unload and completion each unsubscribe from the manager's events, and cancel also
 * drops the download and resumes the rest of the queue. CoverImageConverter maps a string to one
 * of three cover image URIs for bindings.
 */
#pragma warning disable
using valtara.Business.LocalizedString;
using valtara.Business.MyBook;
using valtara.Business.MyBook.Model;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace App.Ui
{
    public sealed partial class BookDetailPage : Page
    {
        /// <summary>
        /// isDirectOpen is stored before InitializeComponent so that Loaded and the reader pages
        /// later see the caller's choice.
        /// </summary>
        public BookDetailPage(bool isDirectOpen = false)
        {
            this.isDirectOpen = isDirectOpen;
            InitializeComponent();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            ((MainWindow2)Application.Current.MainWindow).SetTheme(ThemeColor.LINK);
            // On a direct open this page's back entry is removed, so Back from here skips the page
            // that navigated to it.
            if (isDirectOpen)
                NavigationService.RemoveBackEntry();
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Leaving the page drops both subscriptions so the shared manager stops calling into a
            // page that is no longer shown.
            UnsubscribeDownloadEvents();
        }

        public void ShowBook(Book book, string type)
        {
            // Offline, the book and type are stored for OnRetryClick and no download event is
            // subscribed.
            if (!NetworkStatus.IsInternetConnected())
            {
                // Internet unavailable — show retry state
                currentBook = book;
                currentType = type;
                readButton.Visibility = Visibility.Visible;
                loadProgress.Visibility = Visibility.Collapsed;
                statusText.Text = StringExtensions.Localize(StringTable.bti(-2033503689)) + StringTable.bti(-2033503618);
                return;
            }

            readButton.Visibility = Visibility.Collapsed;
            loadProgress.Visibility = Visibility.Visible;

            // Subscriptions are made before the new loader is activated so no progress or
            // completion notice is missed.
            downloadManager.SubscribeRemoved(OnDownloadCompleted);
            downloadManager.SubscribeProgress(OnDownloadProgress);

            // A download left from an earlier ShowBook call is removed before currentBook is
            // replaced.
            if (currentBook != null)
            {
                downloadManager.Remove(currentBook.BookID);
            }

            statusText.Text = StringExtensions.Localize(StringTable.bti(-2033471758)) + StringTable.bti(-2033503618);

            currentBook = book;
            currentType = type;
            bookNameText.Text = book.BookName;

            // The loader gets a folder path made of the data folder and the current user's name,
            // each part joined with the same separator string.
            var itemRequestPayload = AppPaths.GetDataFolder() + StringTable.bti(-2033479443) + userProfileService.GetCurrentUser().UserName + StringTable.bti(-2033479443);

            IEventSubscriber loader;
            // The type string picks the loader: the one matching value gets BookFileLoader, every
            // other value gets BookPageLoader.
            if (StringTable.bti(-2033455287).Equals(type))
            {
                loader = new BookFileLoader(book.BookID, bookStore, itemRequestPayload);
            }
            else
            {
                loader = new BookPageLoader(book.BookID, bookStore, itemRequestPayload);
            }
            downloadManager.Activate(loader, true);
        }

        // Progress update callback
        private void OnDownloadProgress(DownloadManager sender, IEventSubscriber arg)
        {
            // The argument is expected to be a TransferQueue; any other type leaves info null and
            // the next line throws.
            TransferQueue info = arg as TransferQueue;
            // Byte counts are turned into megabytes, so 5,242,880 bytes gives 5.0.
            double inProgressMB = (double)info.DownloadedBytes() / 1024.0 / 1024.0;
            double finishedMB = (double)info.Throughput() / 1024.0 / 1024.0;

            statusText.Text = StringExtensions.Localize(StringTable.bti(-2033469573))
                + StringTable.bti(-2033503632)
                + inProgressMB.ToString(StringTable.bti(-2033503643)) + StringTable.bti(-2033468243) + finishedMB.ToString(StringTable.bti(-2033503643)) + StringTable.bti(-2033503650);

            // Progress is scaled by 1000 and truncated, so 0.4237 becomes 423.
            loadProgress.Value = (int)(arg.GetProgress() * 1000f);
        }

        // Download finished callback
        private void OnDownloadCompleted(DownloadManager sender, IEventSubscriber arg)
        {
            // Unsubscribing first keeps later removals in the manager from running this navigation
            // again.
            UnsubscribeDownloadEvents();

            if (currentType.Equals(StringTable.bti(-2033455287)))
            {
                var epubPage = new ReaderPage2(bookStore.GetBookInfo(currentBook.BookID, isDirectOpen), true);
                ((MainWindow2)Application.Current.MainWindow).ContentFrame.NavigationService.Navigate(epubPage);
            }
            else
            {
                // A book that is not of the file type with a PackSize of zero or less shows a
                // message and goes back instead of opening a reader.
                if (currentBook.PackSize <= 0)
                {
                    MessageBox.Show(StringExtensions.Localize(StringTable.bti(-2033468626)));
                    NavigationService.GoBack();
                    return;
                }
                var mp3Page = new ReaderPage(new BookReaderState(currentBook.BookID, isDirectOpen), true);
                ((MainWindow2)Application.Current.MainWindow).ContentFrame.NavigationService.Navigate(mp3Page);
            }
        }

        // Cancel button
        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            // Handlers are dropped before Remove so a removal notice for this cancelled download
            // cannot reach OnDownloadCompleted and open a reader.
            UnsubscribeDownloadEvents();

            if (downloadManager != null)
            {
                downloadManager.Remove(currentBook.BookID);
                downloadManager.ResumeAll();
            }

            NavigationService.GoBack();
        }

        // Unsubscribe from download events
        private void UnsubscribeDownloadEvents()
        {
            downloadManager.UnsubscribeRemoved(OnDownloadCompleted);
            downloadManager.UnsubscribeProgress(OnDownloadProgress);
        }

        // Retry button
        private void OnRetryClick(object sender, RoutedEventArgs e)
        {
            // A retry re-runs ShowBook with the book and type stored by the offline branch.
            if (NetworkStatus.IsInternetConnected())
            {
                ShowBook(currentBook, currentType);
            }
            else
            {
                var retryMessage = new MessageDialog(
                    StringTable.bti(-2033459154),
                    StringTable.bti(-2033457880));
                // The dialog is 280 wide and owned by the page's window, so it stays on top of it
                // while modal.
                retryMessage.SetWidth(280);
                retryMessage.Owner = Window.GetWindow(this);
                retryMessage.ShowDialog();
            }
        }

        // === FIELDS ===
        private IUserProfileService userProfileService = ServiceLocator2.GetLogger();
        private IBookStore bookStore = ServiceLocator2.GetDataService();
        private DownloadManager downloadManager = DownloadManager.GetInstance();
        private Book currentBook;
        private string currentType;
        private bool isDirectOpen;
    }

    /// <summary>
    /// One-way converter: the bound value must be a string, and a null value throws at the first
    /// Equals.
    /// </summary>
    public sealed class CoverImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, 
            System.Globalization.CultureInfo culture)
        {
            string s = (string)value;
            string imageUri;

            // Values matching neither configured value fall through to the third image.
            if (s.Equals(ConfigValues.FirstValue))
            {
                imageUri = StringTable.bti(-2033458183);
            }
            else if (s.Equals(ConfigValues.SecondValue))
            {
                imageUri = StringTable.bti(-2033458233);
            }
            else
            {
                imageUri = StringTable.bti(-2033509368);
            }

            return new BitmapImage(new Uri(imageUri));
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
