/*
 * Wraps either a title list or a single book as a bindable shelf entry that raises PropertyChanged
 * on each change. Stored fields back the IDs, names, date and open flag. The label, author,
 * publisher and thumbnail properties are instead computed from the book array each time they are
 * read. As a result, an entry with several books shows its series or subscription name and up to
 * three thumbnails. Setters of the computed properties raise a notification only when the new
 * value differs from what the getter now returns, and some of them also write that value into the
 * first book.
 */
using System.ComponentModel;
using valtara.Business.MyBook.Model;
using valtara.Business.MyCloud.Model;

namespace App.Ui
{
    internal sealed class BookShelfItem : INotifyPropertyChanged
    {
        private int subsId;
        private string subsName;
        private int seriesId;
        private string seriesName;
        private string createDate;
        /// <summary>
        /// Stays null after the parameterless constructor and may be null from a title list; the
        /// computed getters treat null as nothing to show and return false or an empty string.
        /// </summary>
        private Book[] bookList;
        private bool isOpenSeries;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// IDs are copied only when the nullable value is set, so a missing subscription or series
        /// ID stays 0, which LabelName reads as no such grouping. Every assignment goes through a
        /// setter, but no handler can be attached yet during construction.
        /// </summary>
        public BookShelfItem(TitleList titleList)
        {
            if (titleList.SubsID.HasValue)
            {
                SubsID = titleList.SubsID.Value;
            }
            SubsName = titleList.SubsName;
            SeriesName = titleList.SeriesName;
            if (titleList.SeriesID.HasValue)
            {
                SeriesID = titleList.SeriesID.Value;
            }
            CreateDate = titleList.CreateDate;
            BookList = titleList.BookList;
        }

        /// <summary>
        /// A one-element array makes IsSeries false and LabelName return this book's name, while
        /// both IDs stay 0.
        /// </summary>
        public BookShelfItem(Book book)
        {
            BookList = new Book[1];
            BookList[0] = book;
        }

        /// <summary>
        /// Only SeriesName gets a value, from a StringTable entry; LabelName is still empty because
        /// BookList stays null.
        /// </summary>
        public BookShelfItem()
        {
            SeriesName = StringTable.bti(-2033474988);
        }

        public int SubsID
        {
            get { return subsId; }
            set
            {
                subsId = value;
                RaisePropertyChanged(StringTable.bti(-2033474998));
            }
        }

        public string SubsName
        {
            get { return subsName; }
            set
            {
                subsName = value;
                RaisePropertyChanged(StringTable.bti(-2033474887));
            }
        }

        public int SeriesID
        {
            get { return seriesId; }
            set
            {
                seriesId = value;
                RaisePropertyChanged(StringTable.bti(-2033474898));
            }
        }

        public string SeriesName
        {
            get { return seriesName; }
            set
            {
                seriesName = value;
                RaisePropertyChanged(StringTable.bti(-2033474913));
            }
        }

        public string CreateDate
        {
            get { return createDate; }
            set
            {
                createDate = value;
                RaisePropertyChanged(StringTable.bti(-2033474930));
            }
        }

        public Book[] BookList
        {
            get { return bookList; }
            set
            {
                bookList = value;
                RaisePropertyChanged(StringTable.bti(-2033474823));
            }
        }

        /// <summary>
        /// Public so any caller can push a notification for any property name; nothing happens when
        /// no handler is attached.
        /// </summary>
        public void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// True only for two or more books; null or a single book gives false. The setter stores
        /// nothing and only notifies when the given value differs from the computed one.
        /// </summary>
        public bool IsSeries
        {
            get
            {
                if (BookList == null)
                {
                    return false;
                }
                if (BookList.Length > 1)
                {
                    return true;
                }
                return false;
            }
            set
            {
                if (value != IsSeries)
                {
                    RaisePropertyChanged(StringTable.bti(-2033474834));
                }
            }
        }

        /// <summary>
        /// With several books a positive series ID wins over a positive subscription ID: seriesId 5
        /// and subsId 3 gives SeriesName, seriesId 0 and subsId 3 gives SubsName, and both 0 gives
        /// empty. One book gives its name, and an empty array gives empty.
        /// </summary>
        public string LabelName
        {
            get
            {
                if (BookList == null)
                {
                    return string.Empty;
                }
                if (BookList.Length > 1)
                {
                    if (seriesId > 0)
                    {
                        return SeriesName;
                    }
                    if (subsId > 0)
                    {
                        return SubsName;
                    }
                }
                else if (BookList.Length == 1)
                {
                    return BookList[0].BookName;
                }
                return string.Empty;
            }
            set
            {
                // Compares against the computed label, then stores the value as the first book's
                // name.
                if (value != LabelName)
                {
                    BookList[0].BookName = value;
                    RaisePropertyChanged(StringTable.bti(-2033474849));
                }
            }
        }

        /// <summary>
        /// Read from the first book whatever the count, so a non-null BookList must hold at least
        /// one element.
        /// </summary>
        public string AuthorName
        {
            get
            {
                if (BookList == null)
                {
                    return string.Empty;
                }
                return BookList[0].BookAuthor;
            }
            set
            {
                if (value != AuthorName)
                {
                    BookList[0].BookAuthor = value;
                    RaisePropertyChanged(StringTable.bti(-2033474865));
                }
            }
        }

        public string PublisherName
        {
            get
            {
                if (BookList == null)
                {
                    return string.Empty;
                }
                return BookList[0].PublisherName;
            }
            set
            {
                if (value != PublisherName)
                {
                    BookList[0].PublisherName = value;
                    RaisePropertyChanged(StringTable.bti(-2033474754));
                }
            }
        }

        /// <summary>
        /// The setter only notifies; it changes no book.
        /// </summary>
        public string ThumbPath
        {
            get
            {
                if (BookList == null)
                {
                    return string.Empty;
                }
                return BookList[0].ThumbPath;
            }
            set
            {
                if (value != ThumbPath)
                {
                    RaisePropertyChanged(StringTable.bti(-2033475412));
                }
            }
        }

        /// <summary>
        /// Falls back to the first book when there is only one, so a single-book entry shows the
        /// same image in every thumbnail slot.
        /// </summary>
        public string ThumbPathTwo
        {
            get
            {
                if (BookList == null)
                {
                    return string.Empty;
                }
                if (BookList.Length > 1)
                {
                    return BookList[1].ThumbPath;
                }
                return BookList[0].ThumbPath;
            }
            set
            {
                if (value != ThumbPathTwo)
                {
                    RaisePropertyChanged(StringTable.bti(-2033474774));
                }
            }
        }

        /// <summary>
        /// Needs three books to differ from the first; with two books this returns the first book's
        /// path, not the second's.
        /// </summary>
        public string ThumbPathThree
        {
            get
            {
                if (BookList == null)
                {
                    return string.Empty;
                }
                if (BookList.Length > 2)
                {
                    return BookList[2].ThumbPath;
                }
                return BookList[0].ThumbPath;
            }
            set
            {
                if (value != ThumbPathThree)
                {
                    RaisePropertyChanged(StringTable.bti(-2033474793));
                }
            }
        }

        /// <summary>
        /// The one display flag kept in a field rather than computed from BookList.
        /// </summary>
        public bool IsOpenSeries
        {
            get { return isOpenSeries; }
            set
            {
                isOpenSeries = value;
                RaisePropertyChanged(StringTable.bti(-2033474814));
            }
        }

        /// <summary>
        /// Localized on every read; the setter ignores its value and only signals bindings to fetch
        /// the text again.
        /// </summary>
        public string RestoreLabel
        {
            get { return StringExtensions.Localize(StringTable.bti(-2033473409)); }
            set { RaisePropertyChanged(StringTable.bti(-2033474705)); }
        }

        public string DeleteLabel
        {
            get { return StringExtensions.Localize(StringTable.bti(-2033469974)); }
            set { RaisePropertyChanged(StringTable.bti(-2033474728)); }
        }
    }
}
