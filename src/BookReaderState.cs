/*
 * Holds the reader's view of one book, all of it computed once in the constructor. That covers the
 * book from the data service, its page count and pack size from the alternate or main data, the
 * starting page index and the pack it falls in, the book folder and cache paths, and display
 * settings from the current user profile. The other members are plain get/set method pairs and
 * properties over private fields. Later changes to the Book or the profile are not picked up
 * unless a caller sets them.
 */
using System;
using System.Linq;
using App.Ui;
using valtara.Business.MyBook.Model;

public sealed class BookReaderState
{
	/// <summary>
	/// text is the book ID passed to the data service. When flag is true the reader opens at the
	/// book's start, which is the first page or the last page in reverse direction, instead of the
	/// saved page.
	/// </summary>
	public BookReaderState(string text, bool flag = false)
	{
		var profileService = ServiceLocator2.GetLogger();
		var bookStore = ServiceLocator2.GetDataService();
		CurrentBook(bookStore.GetBook(text));
		// BookID must parse as an int or int.Parse throws. BookIDOffset is subtracted to get the
		// number used in the pack key.
		BookNumber(int.Parse(CurrentBook().BookID) - CurrentBook().BookIDOffset);

		string bookId = "";
		bookId = StringTable.bti(-2033475315) + BookNumber().ToString();

		// The key is the last 10 characters of the prefix plus the number. Substring throws if
		// that string is shorter than 10.
		string key = bookId.Substring(bookId.Length - 10, 10);
		var xmlDirectory = string.Concat(new string[]
		{
			AppPaths.GetDataFolder(),
			StringTable.bti(-2033479443),
			profileService.GetCurrentUser().UserName,
			StringTable.bti(-2033479443),
			CurrentBook().BookID
		});

		// The cache folder is a subfolder of the book folder, named after the key.
		var dir = xmlDirectory + StringTable.bti(-2033479443) + key;

		// Alternate page data is used only when an alternate exists and its file type equals this
		// constant. Otherwise the main counts and date apply.
		if (CurrentBook().AlterIsAvailable && CurrentBook().AlterFileType.Equals(StringTable.bti(-2033475344)))
		{
			TotalPages(CurrentBook().AlterPageCount);
			PagesPerPack(CurrentBook().AlterPackSize);
			ReadingModeName(CurrentBook().LastOpenDateAlter);
		}
		else
		{
			TotalPages(CurrentBook().PageCount);
			PagesPerPack(CurrentBook().PackSize);
			ReadingModeName(CurrentBook().LastOpenDate);
		}
		// A saved page outside 1..TotalPages falls back to 1, so page 0 or a page past the end
		// opens at the first page.
		if (CurrentBook().CurrentPage > TotalPages() || CurrentBook().CurrentPage < 1)
		{
			CurrentBook().CurrentPage = 1;
		}
		bool flag2 = ReadingModeName() == null || EnumerableEx.IsEmpty<char>(ReadingModeName()) || ReadingModeName().Equals(StringTable.bti(-2033478618));
		StartFromEnd(flag);
		if (StartFromEnd() || flag2)
		{
			// The book's start is the last index in reverse direction, so 120 pages give index
			// 119.
			CurrentPageIndex(CurrentBook().IsInvertReadDirection ? (TotalPages() - 1) : 0);
		}
		else
		{
			CurrentPageIndex(CurrentBook().CurrentPage - 1);
		}
		// Book.CurrentPage is 1-based and the index is 0-based. Writing the page back keeps the
		// two in step after the choice above.
		CurrentBook().CurrentPage = CurrentPageIndex() + 1;
		// The pack index is the page index divided by the pack size: index 25 with packs of 10 is
		// pack 2. A pack size of 0 throws DivideByZeroException.
		int num = CurrentPageIndex() / PagesPerPack();

		BookCachePath(dir);
		BookFolderPath(xmlDirectory);
		ResourceTag(ServiceLocator2.GetDataService().GetBookKey(CurrentBook()));
		PackPageIndex(num);
		PackKey(key);

		// Scrolling is mode 1 if the book reads vertically or the user chose vertical scrolling,
		// and 0 otherwise.
		CurrentReadMode = (ScrollDirection)((!CurrentBook().IsVerticalReadDirection && profileService.GetCurrentUser().IsVerticalScroll != 1) ? 0 : 1);
		// Double-page layout is never used for vertical books.
		IsDoublePage(!CurrentBook().IsVerticalReadDirection && profileService.GetCurrentUser().DoublePageMode == 1);

		fitMode = HeaderParser.ParseFitMode(profileService.GetCurrentUser().IsPdfFitWidthMode);
		IsFullScreen(profileService.GetCurrentUser().isFullScreenMode == 1);
		// This override must come after the profile value is parsed. Otherwise vertical books
		// would keep the user's fit mode.
		if (CurrentBook().IsVerticalReadDirection)
		{
			fitMode = FitMode.fit_width;
		}
		CurrentTheme = ThemeHelper.ParseThemeName(profileService.GetCurrentUser().ColorMode);

		IsTransitionEnabled(profileService.GetCurrentUser().EnableReaderTransition == 1);
		CurrentBook(CurrentBook());
	}

	public ScrollDirection CurrentReadMode
	{
		get
		{
			return this._scrollDirection;
		}
		set
		{
			this._scrollDirection = value;
		}
	}

	public bool IsDoublePage()
	{
		return this._isDoublePage;
	}

	public void IsDoublePage(bool flag)
	{
		this._isDoublePage = flag;
	}

	public FitMode fitMode
	{
		get
		{
			return this._fitMode;
		}
		set
		{
			this._fitMode = value;
		}
	}

	public ReadingTheme CurrentTheme
	{
		get
		{
			return this._theme;
		}
		set
		{
			this._theme = value;
		}
	}

	public bool IsFullScreen()
	{
		return this._isFullScreen;
	}

	public void IsFullScreen(bool flag)
	{
		this._isFullScreen = flag;
	}

	public bool IsTransitionEnabled()
	{
		return this._isTransitionEnabled;
	}

	public void IsTransitionEnabled(bool flag)
	{
		this._isTransitionEnabled = flag;
	}

	public string BookFolderPath()
	{
		return this._bookFolderPath;
	}

	public void BookFolderPath(string value)
	{
		this._bookFolderPath = value;
	}

	public string BookCachePath()
	{
		return this._bookCachePath;
	}

	public void BookCachePath(string value)
	{
		this._bookCachePath = value;
	}

	public string PackKey()
	{
		return this._packKey;
	}

	public void PackKey(string value)
	{
		this._packKey = value;
	}

	/// <summary>
	/// The constructor never sets this value, so it stays 0 until a caller sets it.
	/// </summary>
	public int FirstPageIndex()
	{
		return this._firstPageIndex;
	}

	public void FirstPageIndex(int value)
	{
		this._firstPageIndex = value;
	}

	/// <summary>
	/// This index is zero-based, unlike Book.CurrentPage.
	/// </summary>
	public int CurrentPageIndex()
	{
		return this._currentPageIndex;
	}

	public void CurrentPageIndex(int value)
	{
		this._currentPageIndex = value;
	}

	public int PackPageIndex()
	{
		return this._packPageIndex;
	}

	public void PackPageIndex(int value)
	{
		this._packPageIndex = value;
	}

	public int TotalPages()
	{
		return this._totalPages;
	}

	public void TotalPages(int value)
	{
		this._totalPages = value;
	}

	public int PagesPerPack()
	{
		return this._pagesPerPack;
	}

	public void PagesPerPack(int value)
	{
		this._pagesPerPack = value;
	}

	public int BookNumber()
	{
		return this._bookNumber;
	}

	public void BookNumber(int value)
	{
		this._bookNumber = value;
	}

	public string ResourceTag()
	{
		return this._resourceTag;
	}

	public void ResourceTag(string value)
	{
		this._resourceTag = value;
	}

	public string ReadingModeName()
	{
		return this._readingModeName;
	}

	public void ReadingModeName(string value)
	{
		this._readingModeName = value;
	}

	public bool StartFromEnd()
	{
		return this._startFromEnd;
	}

	public void StartFromEnd(bool flag)
	{
		this._startFromEnd = flag;
	}

	/// <summary>
	/// RequestSigner computes this value on every call. It is separate from the ResourceTag that
	/// the constructor fetches from the data service.
	/// </summary>
	public string GetBookSummary()
	{
		return RequestSigner.ComputeBookKey(this.CurrentBook());
	}

	public Book CurrentBook()
	{
		return this._currentBook;
	}

	public void CurrentBook(Book value)
	{
		this._currentBook = value;
	}

	private ScrollDirection _scrollDirection;

	private bool _isDoublePage;

	private FitMode _fitMode;

	private ReadingTheme _theme;

	private bool _isFullScreen;

	private bool _isTransitionEnabled;

	private string _bookFolderPath;

	private string _bookCachePath;

	private string _packKey;

	private int _firstPageIndex;

	private int _currentPageIndex;

	private int _packPageIndex;

	private int _totalPages;

	private int _pagesPerPack;

	private int _bookNumber;

	private string _resourceTag;

	private string _readingModeName;

	private bool _startFromEnd;

	private Book _currentBook;
}
