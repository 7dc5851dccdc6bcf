/*
 * Prepares at most one download request for a book's archive and, separately, unpacks the file
 * found in the book folder, passes the unpacked folder through proxy and remote steps, and puts a
 * copy back under the archive's name. The request path reads the book from the store, fetches page
 * URLs and an encryption key, and reports Failed or Completed through OnStatusChanged when it
 * stops early. FileExistsAsync and DirectoryExistsAsync delete what they find, and the unpack path
 * relies on them for cleanup.
 */
using App.Ui;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

internal sealed class BookFileLoader : TransferQueue
{
    private string bookId;
    private IBookStore bookStore;
    /// <summary>
    /// Joined to bookId with no separator, so it must end with one: basePath C:\books\ and id 42
    /// give C:\books\42.
    /// </summary>
    private string basePath;
    public BookFileLoader(string bookId, IBookStore bookStore, string basePath)
        : base(bookId)
    {
        this.bookId = bookId;
        this.bookStore = bookStore;
        this.basePath = basePath;
    }

    protected override async Task<LinkedList<RequestInfo>> FetchItemsAsync(bool reload)
    {
        LinkedList<RequestInfo> requests = new LinkedList<RequestInfo>();
        valtara.Business.MyBook.Model.Book book = bookStore.GetBook(bookId);
        string urlPrefix = string.Empty;
        string urlSuffix = string.Empty;
        // Alternate page data and key are read whenever FileType differs from the table string.
        bool useAlternate = !book.FileType.Equals(StringTable.Get(-2033455287));
        string encryptionKey;
        if (useAlternate)
        {
            _ = book.AlterPageCount;
            _ = book.AlterPackSize;
            encryptionKey = book.AlterEncOptkey;
        }
        else
        {
            _ = book.PageCount;
            _ = book.PackSize;
            encryptionKey = book.EncOptkey;
        }
        int expectedCount = 1;
        string folderPath = basePath + bookId;
        int downloadedCount = 0;
        // The background task reassigns the same values, so folderPath and downloadedCount are
        // unchanged after the await.
        await Task.Run(() =>
        {
            folderPath = basePath + bookId;
            downloadedCount = 0;
        });
        // URLs are fetched when the key is missing or empty, fewer files than expected are
        // counted, or the book is new or has a new edition; with downloadedCount 0 and
        // expectedCount 1 the count test alone holds.
        if (encryptionKey == null || encryptionKey.Length == 0 || downloadedCount < expectedCount || book.HasNewEdition || book.IsNew)
        {
            FluentResults.Result<PageUrlPair> urlResult = await bookStore.GetPageUrlsAsync(bookId, useAlternate);
            if (urlResult.IsSuccess)
            {
                PageUrlPair urls = urlResult.Value;
                // The key is re-taken from a fresh GetBook result, so the key check below sees
                // what the store holds after the URL call.
                book = bookStore.GetBook(bookId);
                if (useAlternate)
                {
                    encryptionKey = book.AlterEncOptkey;
                }
                else
                {
                    encryptionKey = book.EncOptkey;
                }
                urlPrefix = urls.Prefix();
                urlSuffix = urls.Suffix();
            }
            else
            {
                // Only the first error is examined, and it must be a Failure or the cast throws.
                valtara.Business.Failure failure = (valtara.Business.Failure)urlResult.Errors[0];
                // These window calls are not awaited, so Failed is reported without waiting for
                // the update check, navigation or message.
                if (failure.Code == valtara.Business.Failure.ErrorCodes.Code888)
                {
                    ((MainWindow2)System.Windows.Application.Current.MainWindow).CheckForUpdatesAsync(true);
                }
                else if (failure.Code == valtara.Business.Failure.ErrorCodes.Code97 || failure.Code == valtara.Business.Failure.ErrorCodes.Code5)
                {
                    ((MainWindow2)System.Windows.Application.Current.MainWindow).NavigateWithDialogAsync();
                }
                else
                {
                    ((MainWindow2)System.Windows.Application.Current.MainWindow).ShowMessageAsync(failure.Message);
                }
                OnStatusChanged(LoadStatus.Failed);
                return requests;
            }
        }
        if (downloadedCount >= expectedCount)
        {
            OnStatusChanged(LoadStatus.Completed);
            return requests;
        }
        if (encryptionKey == null || encryptionKey.Length == 0)
        {
            OnStatusChanged(LoadStatus.Failed);
            return requests;
        }
        // The stem is bookId minus BookIDOffset, prefixed with the table string and cut to its
        // last ten characters, so id 12345 with offset 345 yields a stem ending in 12000; a
        // non-numeric bookId, or a combined string under ten characters, throws.
        string offsetId = (Convert.ToInt32(bookId) - book.BookIDOffset).ToString();
        string paddedId = string.Concat(StringTable.Get(-2033475315), offsetId);
        string fileName = paddedId.Substring(paddedId.Length - 10, 10) + StringTable.Get(-2033475204);
        // Nothing is queued when the file already exists; progress and throughput are still set
        // below.
        if (!File.Exists(folderPath + StringTable.Get(-2033479443) + fileName))
        {
            // A URL is its base plus the file name, or empty when the base is null or equals that
            // table string.
            string firstUrl = ((urlPrefix != null && !StringTable.Get(-2033455294).Equals(urlPrefix)) ? (urlPrefix + fileName) : string.Empty);
            string secondUrl = ((urlSuffix != null && !StringTable.Get(-2033455294).Equals(urlSuffix)) ? (urlSuffix + fileName) : string.Empty);
            // Fields in order: first URL, second URL, target folder, file name, book id; the
            // request starts disabled.
            RequestInfo request = new RequestInfo();
            request.SetFirstText(firstUrl);
            request.SetSecondText(secondUrl);
            request.SetThirdText(folderPath);
            request.SetFourthText(fileName);
            request.SetFifthText(bookId);
            request.SetIsEnabled(false);
            requests.AddLast(request);
        }
        UpdateProgress(0, expectedCount);
        // Alternate sizes apply only when an alternate exists with the matching file type; either
        // way IsSample picks the sample size over the full size.
        if (book.AlterIsAvailable && book.AlterFileType.Equals(StringTable.Get(-2033455287)))
        {
            SetThroughput(book.IsSample ? book.AlterSampleFileSize : book.AlterBookFileSize);
        }
        else
        {
            SetThroughput(book.IsSample ? book.SampleFileSize : book.BookFileSize);
        }
        SetDownloadedBytes(DownloadedBytes());
        return requests;
    }

    protected override async Task FetchItemsAsync()
    {
        string targetPath;
        string folderPath = basePath + bookId;
        // Directory.GetFiles throws if the folder is missing; that happens outside the try below
        // and reaches the caller, which reports Failed, as it does for any step that throws inside
        // the try.
        string[] files = Directory.GetFiles(folderPath);
        if (files.Length == 0)
        {
            return;
        }
        string archivePath = files.First();
        string archiveName = Path.GetFileName(archivePath);
        string archiveBaseName = Path.GetFileNameWithoutExtension(archiveName);
        string extractPath = basePath + bookId + StringTable.Get(-2033479443) + archiveBaseName;
        FileStore fileStore;
        try
        {
            fileStore = new FileStore(archivePath);
            if (await fileStore.ExtractArchiveAsync(archivePath, extractPath))
            {
                await ProxyInvoker.InvokeAsync(extractPath, bookId);
                await RemoteProxy.SendAsync(extractPath, bookId);
                await RemoteProxy.SubmitAsync(extractPath, bookId);
                // The archive is deleted before the copy, whose targetPath reuses its name in the
                // same folder, and the unpacked folder is removed only after the copy from it
                // completes.
                await FileExistsAsync(archivePath);
                targetPath = folderPath + StringTable.Get(-2033479443) + archiveName;
                await fileStore.CopyFileAsync(extractPath, targetPath);
                await DirectoryExistsAsync(extractPath);
            }
        }
        catch
        {
            // The exception is rethrown unchanged, so callers see the original failure.
            Console.WriteLine(string.Empty);
            throw;
        }
    }

    /// <summary>
    /// Deletes the file after turning / into \; returns true once deleted, and false with a console
    /// line when it is absent or deletion throws.
    /// </summary>
    public async Task<bool> FileExistsAsync(string path)
    {
        string normalizedPath;
        try
        {
            normalizedPath = path.Replace('/', '\\');
            if (System.IO.File.Exists(normalizedPath))
            {
                await global::System.Threading.Tasks.Task.Run(
            delegate
            {
                System.IO.File.Delete(normalizedPath);
            })
            ;
            }
            else
            {
                global::System.Console.WriteLine(StringTable.Get(-2033455236) + normalizedPath);
                return false;
            }
        }
        catch (global::System.Exception exception)
        {
            global::System.Console.WriteLine(StringTable.Get(-2033455259) + exception.Message);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Deletes the files, then each subdirectory recursively, then the folder itself; on false,
    /// whether from absence or a throwing delete, part of the content may already be gone.
    /// </summary>
    public async Task<bool> DirectoryExistsAsync(string path)
    {
        string normalizedPath;
        try
        {
            normalizedPath = path.Replace('/', '\\');
            if (global::System.IO.Directory.Exists(normalizedPath))
            {
                await global::System.Threading.Tasks.Task.Run(
            delegate
            {
                foreach (string file in global::System.IO.Directory.GetFiles(normalizedPath))
                {
                    global::System.IO.File.Delete(file);
                }
                foreach (string directory in global::System.IO.Directory.GetDirectories(normalizedPath))
                {
                    global::System.IO.Directory.Delete(directory, recursive: true);
                }
                global::System.IO.Directory.Delete(normalizedPath);
            })
            ;
            }
            else
            {
                global::System.Console.WriteLine(StringTable.Get(-2033455303) + normalizedPath);
                return false;
            }
        }
        catch (global::System.Exception exception)
        {
            global::System.Console.WriteLine(StringTable.Get(-2033455331) + exception.Message);
            return false;
        }
        return true;
    }
}
