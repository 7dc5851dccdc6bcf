/*
 * Builds the download queue for one book's page packs. It picks the main or alternate edition's
 * page count, pack size and key, and counts the files already on disk. It asks the book store for
 * fresh URL bases when the key is missing, packs are missing, or the book is new or has a new
 * edition. It then walks the packs from the one holding the current page, in reading direction
 * with wrap-around, queueing a RequestInfo for each absent pack file and summing the sizes of
 * present ones.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using App.Ui;
using FluentResults;
using valtara.Business;
using valtara.Business.MyBook.Model;

internal sealed partial class BookPageLoader : TransferQueue
{
	private string bookId;

	private IBookStore bookStore;

	private string basePath;

	public BookPageLoader(string bookId, IBookStore bookStore, string basePath)
		: base(bookId)
	{
		this.bookId = bookId;
		this.bookStore = bookStore;
		this.basePath = basePath;
	}

	/// <summary>
	/// Returns an empty list, after signalling Failed or Completed, whenever nothing should be
	/// fetched.
	/// </summary>
	protected override async Task<LinkedList<RequestInfo>> FetchItemsAsync(bool force)
	{
		LoadContext context = new LoadContext();
		LinkedList<RequestInfo> items = new LinkedList<RequestInfo>();
		Book book = bookStore.GetBook(bookId);
		string prefix = string.Empty;
		string suffix = string.Empty;
		// Any FileType other than this string-table value selects the alternate edition's fields.
		bool useAlternate = !book.FileType.Equals(StringTable.bti(-2033475344));
		int pageCount;
		int packSize;
		string encOptKey;
		if (useAlternate)
		{
			pageCount = book.AlterPageCount;
			packSize = book.AlterPackSize;
			encOptKey = book.AlterEncOptkey;
		}
		else
		{
			pageCount = book.PageCount;
			packSize = book.PackSize;
			encOptKey = book.EncOptkey;
		}
		// Example: 250 pages in packs of 20 gives Ceiling(12.5) = 13 packs.
		int packCount = (int)Math.Ceiling((double)pageCount / (double)packSize);
		context.folderPath = string.Concat(basePath, bookId);
		context.existingCount = 0;
		// The context carries the folder path in and the file count out of the thread-pool task.
		await Task.Run(new Action(context.CountExistingPages));
		if (string.IsNullOrEmpty(encOptKey) || context.existingCount < packCount || book.HasNewEdition || book.IsNew)
		{
			Result<PageUrlPair> result = await bookStore.GetPageUrlsAsync(bookId, useAlternate);
			if (result.IsSuccess)
			{
				PageUrlPair urls = result.Value;
				// The book is read again after the URL call so that the key stored with it is
				// picked up.
				book = bookStore.GetBook(bookId);
				if (useAlternate)
				{
					encOptKey = book.AlterEncOptkey;
				}
				else
				{
					encOptKey = book.EncOptkey;
				}
				prefix = urls.Prefix();
				suffix = urls.Suffix();
			}
			else
			{
				// Only the first error is inspected; its code chooses between an update check, a
				// navigation dialog or showing its message.
				Failure failure = (Failure)result.Errors[0];
				if (failure.Code == Failure.ErrorCodes.Code888)
				{
					((MainWindow2)Application.Current.MainWindow).CheckForUpdatesAsync(true);
				}
				else if (failure.Code == Failure.ErrorCodes.Code97 || failure.Code == Failure.ErrorCodes.Code5)
				{
					((MainWindow2)Application.Current.MainWindow).NavigateWithDialogAsync();
				}
				else
				{
					((MainWindow2)Application.Current.MainWindow).ShowMessageAsync(failure.Message);
				}
				OnStatusChanged(LoadStatus.Failed);
				return items;
			}
		}
		// Any file that does not end in .temp counts here, not only pack files.
		if (context.existingCount >= packCount)
		{
			OnStatusChanged(LoadStatus.Completed);
			return items;
		}
		if (string.IsNullOrEmpty(encOptKey))
		{
			OnStatusChanged(LoadStatus.Failed);
			return items;
		}
		// CurrentPagePdf is 1-based. Example: 100 pages read inverted with CurrentPagePdf 1 gives
		// startPage 0, which jumps to 99; that page also becomes the fallback when the start is
		// past the end.
		int startPage = book.CurrentPagePdf - 1;
		int fallbackPage = 0;
		if (book.IsInvertReadDirection && startPage == 0)
		{
			fallbackPage = pageCount - 1;
			startPage = pageCount - 1;
		}
		if (startPage >= pageCount)
		{
			startPage = fallbackPage;
		}
		if (startPage < 0)
		{
			startPage = 0;
		}
		int firstPack = startPage / packSize;
		int pack = firstPack;
		int visited = 0;
		double existingBytes = 0d;
		// The offset is subtracted from the numeric id, and the padded prefix is cut to its last
		// 10 characters.
		string fileId = (Convert.ToInt32(bookId) - book.BookIDOffset).ToString();
		string paddedId = string.Concat(StringTable.bti(-2033475315), fileId);
		paddedId = paddedId.Substring(paddedId.Length - 10, 10);
		// Visits each pack at most once, stopping on returning to firstPack. Example: with 5 packs
		// and firstPack 3, forward order visits 3, 4, 0, 1, 2 and inverted order visits 3, 2, 1,
		// 0, 4.
		do
		{
			string fileName = string.Concat(paddedId, StringTable.bti(-2033474585), pack.ToString(), StringTable.bti(-2033457054));
			string filePath = string.Concat(context.folderPath, StringTable.bti(-2033479443), fileName);
			if (!File.Exists(filePath))
			{
				RequestInfo request = new RequestInfo();
				// An empty URL base leaves the matching text empty instead of holding a bare file
				// name.
				request.SetFirstText(!string.IsNullOrEmpty(prefix) ? string.Concat(prefix, fileName) : string.Empty);
				request.SetSecondText(!string.IsNullOrEmpty(suffix) ? string.Concat(suffix, fileName) : string.Empty);
				request.SetThirdText(context.folderPath);
				request.SetFourthText(fileName);
				request.SetFifthText(bookId);
				request.SetIsEnabled(true);
				items.AddLast(request);
			}
			else
			{
				existingBytes += new FileInfo(filePath).Length;
			}
			if (book.IsInvertReadDirection)
			{
				pack--;
				if (pack < 0)
				{
					pack = packCount - 1;
				}
			}
			else
			{
				pack++;
				if (pack >= packCount)
				{
					pack = 0;
				}
			}
			visited++;
		}
		while (pack != firstPack && visited < packCount);
		// Packs that were not queued count as done; for example, 13 packs with 4 queued reports 9
		// of 13.
		UpdateProgress(packCount - items.Count, packCount);
		// Sizes come from the alternate edition only when it is available and its file type equals
		// the string-table value; IsSample picks the sample or full size.
		if (book.AlterIsAvailable && book.AlterFileType.Equals(StringTable.bti(-2033475344)))
		{
			SetThroughput((double)(book.IsSample ? book.AlterSampleFileSize : book.AlterBookFileSize));
		}
		else
		{
			SetThroughput((double)(book.IsSample ? book.SampleFileSize : book.BookFileSize));
		}
		SetDownloadedBytes(existingBytes);
		return items;
	}

	protected override async Task FetchItemsAsync()
	{
	}

	private sealed partial class LoadContext
	{
		public string folderPath;

		public int existingCount;

		/// <summary>
		/// Counts the finished files in the book's folder; a missing folder holds none, and the
		/// ".temp" files of unfinished transfers are not counted.
		/// </summary>
		public void CountExistingPages()
		{
			existingCount = Directory.Exists(folderPath) ? Directory.GetFiles(folderPath).Count(path => !path.EndsWith(".temp")) : 0;
		}
	}
}
