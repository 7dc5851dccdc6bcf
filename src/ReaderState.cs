/*
 * Holds the state of a book open in the reader: paths, password, language, the book model, page
 * layout numbers and bookmarks. LoadFrom copies these from a BookReaderState and then loads the
 * book's saved bookmarks. Bookmarks are kept in a list alongside a parallel list of their page
 * numbers, which TryAddBookmark uses to refuse a second bookmark on the same page.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using valtara.Business.MyBook.Model;

internal sealed partial class ReaderState
{
    /// <summary>
    /// Wraps one search string and offers no accessor for it.
    /// </summary>
    public sealed class SearchTerm
    {
        private String term;

        public SearchTerm(String value)
        {
            term = value;
        }
    }

    public sealed class BookMetadata
    {
        private String value1;

        private String value2;

        private String value3;

        private String value4;

        private String value5;

        private String value6;

        private String value7;

        private String value8;

        public BookMetadata() { }
    }

    public sealed partial class PageHandle
    {
        private IntPtr handle;
        private int index;

        /// <summary>
        /// Stores the handle and the page index through the two bsd overloads, which are picked by
        /// argument type.
        /// </summary>
        public PageHandle(IntPtr pageHandle, int pageIndex)
        {
            bsd(pageHandle);
            bsd(pageIndex);
        }

        /// <summary>
        /// The renderer's document handle.
        /// </summary>
        public nint GetDocument()
        {
            return handle;
        }

        /// <summary>
        /// The MemoryStreamStore id of the page file the document was opened from.
        /// </summary>
        public int GetStreamId()
        {
            return index;
        }

        private void bsd(IntPtr value)
        {
            handle = value;
        }

        private void bsd(int value)
        {
            index = value;
        }
    }

    /// <summary>
    /// Title and page number are public read-write properties, so the JSON deserializer in
    /// LoadSavedBookmarks can fill them by name from the book's saved bookmark text.
    /// </summary>
    public sealed class Bookmark
    {
        private String titleValue;
        public String title 
        { 
            get { return titleValue; } 
            set { titleValue = value; }
        }

        private int pageNumberValue;

        public int pageNumber
        {
            get { return this.pageNumberValue; }
            set { this.pageNumberValue = value; }
        }

        public Bookmark() { }
    }

    /// <summary>
    /// Stays null until SetPageHandles is called, since nothing in this class creates the
    /// dictionary.
    /// </summary>
    private Dictionary<int, PageHandle> pageHandles;

    private String sourcePath;

    private String outputPath;

    private String password;

    private String language;

    private Book book;

    private bool invertReadDirection;
    
    public int offsetX;

    public int offsetY;

    public int pageWidth;

    public int pageHeight;

    public int startPage;

    public int endPage;

    public int pagesPerLine;
    
    public int zoomLevel;

    /// <summary>
    /// This list and bookmarkPages are kept in step: every bookmark added here also adds its page
    /// number there.
    /// </summary>
    private List<Bookmark> bookmarks = new List<ReaderState.Bookmark>();
    
    private List<int> bookmarkPages = new List<int>();

    public ReaderState() { }

    public Dictionary<int, PageHandle> GetPageHandles()
    {
        return pageHandles;
    }

    public void SetPageHandles(Dictionary<int, PageHandle> value)
    {
        pageHandles = value;
    }

    public String GetSourcePath()
    {
        return this.sourcePath;
    }

    public void SetSourcePath(String value)
    {
        sourcePath = value;
    }

    public String GetOutputPath()
    {
        return outputPath;
    }

    public void SetOutputPath(String value)
    {
        outputPath = value;
    }

    public String GetPassword()
    {
        return password;
    }

    public void SetPassword(String value)
    {
        password = value;
    }

    public String GetLanguage()
    {
        return language;
    }

    public void SetLanguage(String value)
    {
        language = value;
    }

    public Book GetBook()
    {
        return book;
    }

    public void SetBook(Book value)
    {
        book = value;
    }

    public bool GetInvertReadDirection()
    {
        return this.invertReadDirection;
    }

    public void SetInvertReadDirection(bool value)
    {
        this.invertReadDirection = value;
    }

    /// <summary>
    /// Gives the zero-based row of a page when pagesPerLine pages sit in each row; with 4 per row,
    /// page 9 is in row 2 and ColumnOf gives column 1. A pagesPerLine of zero throws
    /// DivideByZeroException in both methods.
    /// </summary>
    public int RowOf(int page)
    {
        return page / this.pagesPerLine;
    }

    public int ColumnOf(int page)
    {
        return page % pagesPerLine;
    }

    /// <summary>
    /// The bookmark lists are never cleared, so a second call appends the saved bookmarks again.
    /// startPage and endPage both receive TotalPages.
    /// </summary>
    public void LoadFrom(BookReaderState state)
    {
        SetSourcePath(state.BookCachePath());
        SetOutputPath(state.PackKey());
        SetPassword(state.ResourceTag());
        SetLanguage(state.GetBookSummary());
        this.pageWidth = state.CurrentPageIndex();
        this.pageHeight = state.PackPageIndex();
        this.startPage = state.TotalPages();
        this.endPage = state.TotalPages();
        // CurrentBook is read here for its direction flag, so a null book throws before any later
        // step runs.
        SetInvertReadDirection(state.CurrentBook().IsInvertReadDirection);
        // The book must be set before LoadSavedBookmarks runs, because that method reads the
        // book's PdfBookmarks.
        SetBook(state.CurrentBook());
        pagesPerLine = state.PagesPerPack();
        this.zoomLevel = state.BookNumber();
        bookmarks.AddRange(LoadSavedBookmarks());
        // Page numbers are copied one for one, so duplicate pages in the saved data appear in both
        // lists.
        foreach (ReaderState.Bookmark bookmark in bookmarks)
        {
            bookmarkPages.Add(bookmark.pageNumber);
        }

    }

    /// <summary>
    /// Returns false and leaves both lists unchanged if some bookmark already marks that page. The
    /// check is a linear scan of the page list.
    /// </summary>
    public bool TryAddBookmark(Bookmark bookmark)
    {
        if (!bookmarkPages.Contains(bookmark.pageNumber))
        {
            bookmarks.Add(bookmark);
            bookmarkPages.Add(bookmark.pageNumber);
            return true;
        }
        return false;
    }
    /// <summary>
    /// Returns the live list, so anything a caller adds to it does not reach the page-number list.
    /// </summary>
    public List<Bookmark> GetBookmarks()
    {
        return this.bookmarks;
    }

    /// <summary>
    /// A null PdfBookmarks gives an empty list. Otherwise the text is parsed as JSON, and malformed
    /// text throws from the deserializer.
    /// </summary>
    private List<Bookmark> LoadSavedBookmarks()
    {
        if (GetBook().PdfBookmarks != null)
        {
            return JsonConvert.DeserializeObject<List<Bookmark>>(GetBook().PdfBookmarks);
        }
        return new List<ReaderState.Bookmark>();
    }
}
