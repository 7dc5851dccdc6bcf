/*
 * Backs one shelf tile in a bindable view model, either a series holding several books or a single
 * book. Only IsSelected, IsBookDownloadFinish and IsManageBook raise change notices when set; the
 * other stored properties change silently. The thumbnail, opacity and filter properties are
 * computed from the first up to three books, and their setters ignore the value and only raise a
 * notice, so assigning anything forces the view to re-read them.
 */
#pragma warning disable
using valtara.Business.MyBook.Model;
using System;
using System.Collections.ObjectModel;
using System.IO;

namespace App.Ui
{
    // Shelf item view model
    internal sealed class ShelfItemViewModel : ObservableObject
    {
        private ObservableCollection<Book> books;
        private string title;
        private string tag;
        private bool isSeries;
        private bool isShowIssueNumber;
        private bool isExpired;
        private string shelfMode;
        /// <summary>
        /// selectedState and manageState are public fields; writing them directly skips the change
        /// notices their properties raise.
        /// </summary>
        public bool selectedState;
        /// <summary>
        /// A tile counts as downloaded until told otherwise.
        /// </summary>
        private bool isBookDownloadFinish = true;
        public bool manageState;

        /// <summary>
        /// This constructor leaves books null; the thumbnail and filter getters read it, so Books
        /// must be set first.
        /// </summary>
        public ShelfItemViewModel() { }

        // Series shelf item constructor
        public ShelfItemViewModel(string shelfMode, string tag)
        {
            // A series tile starts empty and selected; books are added to the collection later.
            Books = new ObservableCollection<Book>();
            ShelfMode = shelfMode;
            Tag = tag;
            IsSelected = true;
        }

        // Book shelf item constructor
        public ShelfItemViewModel(Book book, string shelfMode, bool expired, bool selected, bool manage)
        {
            Books = new ObservableCollection<Book> { book };
            ShelfMode = shelfMode;
            IsExpired = expired;
            Title = string.Empty;
            IsSeries = false;
            IsShowIssueNumber = false;
            // A single-book tile is tagged with its book ID.
            Tag = book.BookID;
            IsSelected = selected;
            IsManageBook = manage;
        }

        public ObservableCollection<Book> Books
        {
            get => books;
            set => books = value;
        }

        public string Title
        {
            get => title;
            set => title = value;
        }

        public string Tag
        {
            get => tag;
            set => tag = value;
        }

        public bool IsSeries
        {
            get => isSeries;
            set => isSeries = value;
        }

        public bool IsShowIssueNumber
        {
            get => isShowIssueNumber;
            set => isShowIssueNumber = value;
        }

        public bool IsExpired
        {
            get => isExpired;
            set => isExpired = value;
        }

        public string ShelfMode
        {
            get => shelfMode;
            set => shelfMode = value;
        }

        // Also notifies IsOpacity
        public bool IsSelected
        {
            get => selectedState;
            set
            {
                selectedState = value;
                RaisePropertyChanged(StringTable.bti(-2033458091));
                RaisePropertyChanged(StringTable.bti(-2033458108));
            }
        }

        public bool IsBookDownloadFinish
        {
            get => isBookDownloadFinish;
            set
            {
                isBookDownloadFinish = value;
                RaisePropertyChanged(StringTable.bti(-2033457996));
            }
        }

        public string FirstThumbPath
        {
            get
            {
                // With no books there is no first thumbnail and the getter returns null.
                if (books.Count <= 0) return null;
                // The path joins the log folder with a file name formatted from the book ID and
                // its thumbnail edition.
                return Path.Combine(AppPaths.GetLogFolder(),
                    string.Format(StringTable.bti(-2033475518),
                        books[0].BookID,
                        books[0].ThumbnailEdition));
            }
            set => RaisePropertyChanged(StringTable.bti(-2033458023));
        }

        public string SecondThumbPath
        {
            get
            {
                // Needs at least two books, so a single-book tile has no second thumbnail.
                if (books.Count <= 1) return null;
                return Path.Combine(AppPaths.GetLogFolder(),
                    string.Format(StringTable.bti(-2033475518),
                        books[1].BookID,
                        books[1].ThumbnailEdition));
            }
            set => RaisePropertyChanged(StringTable.bti(-2033458044));
        }

        public string ThirdThumbPath
        {
            get
            {
                // Needs at least three books.
                if (books.Count <= 2) return null;
                return Path.Combine(AppPaths.GetLogFolder(),
                    string.Format(StringTable.bti(-2033475518),
                        books[2].BookID,
                        books[2].ThumbnailEdition));
            }
            set => RaisePropertyChanged(StringTable.bti(-2033457934));
        }

        // Computed
        public bool IsOpacity
        {
            // A tile is dimmed when its book is expired or the tile is not selected, so an expired
            // selected tile stays dimmed.
            get => IsExpired || !IsSelected;
            set => RaisePropertyChanged(StringTable.bti(-2033458108));
        }

        // The filters below read the first book, as the download filters do.
        public bool IsNeedUpdate
        {
            // An empty tile reports no update rather than throwing.
            get => books.Count > 0 && books[0].HasNewEdition;
        }

        public bool IsAvailable
        {
            get => books.Count > 0 && books[0].AlterIsAvailable;
        }

        /// <summary>
        /// Book carries no favourite mark, so nothing sets this yet.
        /// </summary>
        public bool IsFavorite { get; set; }

        public bool IsManageBook
        {
            get => manageState;
            set
            {
                manageState = value;
                RaisePropertyChanged(StringTable.bti(-2033457959));
            }
        }
    }
}
