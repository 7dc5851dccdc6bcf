/*
 * Answers reading-state questions about a Book. GetReadProgress turns the stored page or chapter
 * position into a percentage. The other two methods check the book's folder on disk. Both build
 * the same path from the data folder, the current user's name and the book ID. IsBookDownloaded
 * also counts pack files against the number the page count requires.
 */
using System;
using System.IO;
using valtara.Business.MyBook.Model;

public static class BookProgressHelper
{
	/// <summary>
	/// The page count and the formula are chosen by isUseAlter and the file type. The result is -1
	/// when the chapter count is zero or the file type matches neither constant, and 0 when
	/// isUseAlter is neither 0 nor 1. Page results use integer division before conversion, so page
	/// 3 of 7 gives 42, not 42.857.
	/// </summary>
	public static double GetReadProgress(Book book)
	{
		double result = -1d;
		if (book.isUseAlter == 1)
		{
			if (book.FileType == StringTable.bti(-2033475344))
			{
				if (book.EpubChapterCount == 0)
				{
					return -1.0;
				}
				// CurrentPage acts here as a position within the chapter on a 0..10000 scale: 10
				// chapters, chapter 3 and page 5000 give 5 + 30 = 35.
				return (double)(book.CurrentPage * 100) / 10000.0 / (double)book.EpubChapterCount + (double)(book.CurrentChapter * 100) / (double)book.EpubChapterCount;
			}
			if (book.FileType == StringTable.bti(-2033455287))
			{
				// In reverse direction page 1 is the end and gives 100. Page 0 and the last page
				// give 0. Any other page gives (count - page + 1) * 100 / count, so page 3 of 10
				// gives 80.
				if (book.IsInvertReadDirection)
				{
					if (book.CurrentPage == 0)
					{
						return 0.0;
					}
					if (book.CurrentPage == book.AlterPageCount)
					{
						return 0.0;
					}
					if (book.CurrentPage == 1)
					{
						return 100.0;
					}
					if (book.AlterPageCount == 0)
					{
						return 0.0;
					}
					return (book.AlterPageCount - book.CurrentPage + 1) * 100 / book.AlterPageCount;
				}
				else
				{
					if (book.CurrentPage == 1)
					{
						return 0.0;
					}

					// zero divide error
					if (book.AlterPageCount == 0)
					{
						return 0.0;
					}

					return book.CurrentPage * 100 / book.AlterPageCount;
				}
			}
			return result;
		}
		else if (book.isUseAlter == 0)
		{
			// In this branch the first file-type constant takes the page formula and the second
			// takes the chapter formula, the reverse of the alternate branch above.
			if (book.FileType == StringTable.bti(-2033475344))
			{
				if (book.IsInvertReadDirection)
				{
					if (book.CurrentPage == 0)
					{
						return 0.0;
					}
					if (book.CurrentPage == book.PageCount)
					{
						return 0.0;
					}
					if (book.CurrentPage == 1)
					{
						return 100.0;
					}

					if (book.PageCount == 0)
					{
						return 0.0;
					}

					return (book.PageCount - book.CurrentPage + 1) * 100 / book.PageCount;
				}
				else
				{
					if (book.CurrentPage == 1)
					{
						return 0.0;
					}
					if (book.PageCount == 0)
					{
						return 0.0;
					}
					return book.CurrentPage * 100 / book.PageCount;
				}
			}
			else if (book.FileType == StringTable.bti(-2033455287))
			{
				if (book.EpubChapterCount == 0)
				{
					return -1.0;
				}
				return (double)(book.CurrentPage * 100) / 10000.0 / (double)book.EpubChapterCount + (double)(book.CurrentChapter * 100) / (double)book.EpubChapterCount;
			}
			return result;
		}
		return 0.0;
	}

	public static bool BookFolderExists(Book book)
	{
		var profileService = ServiceLocator2.GetLogger();
		return Directory.Exists(string.Concat(new string[]
		{
			AppPaths.GetDataFolder(),
			StringTable.bti(-2033479443),
			profileService.GetCurrentUser().UserName,
			StringTable.bti(-2033479443),
			book.BookID
		}));
	}

	public static bool IsBookDownloaded(Book book)
	{
		// One file type and one content type count as downloaded without any disk check.
		if (book.FileType == StringTable.bti(-2033457588) || book.ContentType == StringTable.bti(-2033475350))
		{
			return true;
		}
		var profileService = ServiceLocator2.GetLogger();
		string text = string.Concat(new string[]
		{
			AppPaths.GetDataFolder(),
			StringTable.bti(-2033479443),
			profileService.GetCurrentUser().UserName,
			StringTable.bti(-2033479443)
		});

		text += book.BookID;
		string text2 = book.FileType;

		// The alternate file type is used only when an alternate is available and isUseAlter is 1.
		if (book.AlterIsAvailable)
		{
			text2 = ((book.isUseAlter == 1) ? book.AlterFileType : book.FileType);
		}

		if (!Directory.Exists(text))
		{
			return false;
		}
		if (text2 == StringTable.bti(-2033455287))
		{
			try
			{
				// For this type one matching file is enough. A failed directory listing counts as
				// not downloaded.
				if (Directory.GetFiles(text, StringTable.bti(-2033478301)).Length < 1)
				{
					return false;
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine(string.Concat(StringTable.bti(-2033458418), ex.Message));
				return false;
			}
			return true;
		}
		int num = (book.isUseAlter == 1) ? book.AlterPageCount : book.PageCount;
		int num2 = (book.isUseAlter == 1) ? book.AlterPackSize : book.PackSize;
		int num3 = 0;

		try
		{
			// If the listing fails the count stays 0, so the check below reports not downloaded
			// whenever at least one pack is expected.
			num3 = Directory.GetFiles(text, StringTable.bti(-2033457042)).Length;
		}
		catch (Exception ex2)
		{
			Console.WriteLine(string.Concat(StringTable.bti(-2033458307), ex2.Message));
		}
		// The expected number of pack files is pages divided by pack size, rounded up, so 95 pages
		// in packs of 10 need 10 files.
		int num4 = (int)Math.Ceiling((double)num / (double)num2);
		if (num3 < num4)
		{
			return false;
		}

		return true;
	}
}
