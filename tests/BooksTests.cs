/*
 * Tests the book side against the shared Data object: the cloud list, book-structure download, the
 * cover cache, and DownloadManager running transfer queues. The constructor sets Data.Files to the
 * temporary folder, and files written there by WriteFile are then fetched under
 * LocalService.Stub.Url. FileTransfer turns a list of file names into download requests, Outcome
 * runs one transfer alone and waits for its final status, and Download is a hand-driven
 * IEventSubscriber for testing the manager's queue logic. DownloadManager.GetInstance returns one
 * shared manager, so each test that subscribes to its events unsubscribes in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using FluentResults;
using Newtonsoft.Json.Linq;
using valtara.Business;
using valtara.Business.MyBook.Model;
using valtara.Business.MyCloud.Model;
using Xunit;
using static TestFixtures;

/// <summary>
/// The book side as ServiceLocator2 and DownloadManager hand it out, against the stand-in service,
/// with the database and the downloads in a temporary folder.
/// </summary>
[Collection("LocalDatabase")]
public class BooksTests : TemporaryDataFolder
{
    /// <summary>
    /// "k" plus 8 hex digits gives each test instance its own user name, keeping its books and
    /// archive apart in the shared Data.
    /// </summary>
    private readonly string name = "k" + Guid.NewGuid().ToString("N").Substring(0, 8);

    public BooksTests()
    {
        lock (Data)
        {
            Data.Files = folder;
        }
    }

    /// <summary>
    /// Signs the user in, owning the given books ("id:name") on the stand-in service.
    /// </summary>
    private void SignIn(params string[] books)
    {
        lock (Data)
        {
            // Each "id:name" string is split at the colon, so "101:First" becomes BookID "101" and
            // BookName "First"; author and publisher are fixed, and any earlier list for this name
            // is replaced.
            Data.Books[name] = books.Select(b => new JObject { ["BookID"] = b.Split(':')[0], ["BookName"] = b.Split(':')[1], ["BookAuthor"] = "Ann", ["PublisherName"] = "Press" }).ToList();
        }
        SignInStoredUser(name);
    }

    [Fact]
    public async Task CloudListIsSearchedArchivedAndRemoved()
    {
        SignIn("101:First", "102:Second", "103:Third");
        ICloudSync cloud = ServiceLocator2.GetNetworkService();

        // Page 1 with an empty search lists all three books.
        Result<CloudResult> all = await cloud.LoadCloudListAsync(1, "");
        Assert.Equal(3, all.Value.TotalBookCount);
        // "seco" must find "Second" despite the capital S, so the search ignores case, and only
        // that one title matches.
        Result<CloudResult> found = await cloud.LoadCloudListAsync(1, "seco");
        Assert.Equal("102", Assert.Single(found.Value.TitleList).BookList.Single().BookID);

        // Book 101 goes to the archive and 102 is removed from the owned list; afterwards the
        // cloud list holds only 103, so archived books are left out too.
        Assert.True((await cloud.ClearBooksAsync(7, new[] { 101 })).IsSuccess);
        Assert.True((await cloud.RemoveBooksAsync(new[] { 102 })).IsSuccess);
        Assert.Equal(new[] { "101" }, Data.Archive[name]);
        Assert.DoesNotContain(Data.Books[name], b => (string)b["BookID"] == "102");
        Assert.Equal("103", (await cloud.LoadCloudListAsync(1, "")).Value.TitleList.Single().BookList.Single().BookID);

        // Calling ClearBooksAsync with -1 and no ids empties the list; a later load reports that
        // as a failure with this message, not as an empty result.
        Assert.True((await cloud.ClearBooksAsync(-1, new int[0])).IsSuccess);
        Failure empty = (Failure)(await cloud.LoadCloudListAsync(1, "")).Errors.Single();
        Assert.Equal("invalid access: data not found", empty.Message);
    }

    [Fact]
    public async Task BookStructureIsDownloadedAsTheServiceSendsIt()
    {
        SignIn("101:First");
        lock (Data)
        {
            // The struct array added to the first book must come back as the Data member of the
            // downloaded JSON.
            Data.Books[name][0]["struct"] = new JArray(new JObject { ["code"] = "struc_chapter" });
        }

        Result<string> downloaded = await new BookDownloader().DownloadBookAsync("101", ServiceLocator2.GetLogger().GetAccessToken());
        Assert.Equal("struc_chapter", (string)JObject.Parse(downloaded.Value)["Data"][0]["code"]);
    }

    [Fact]
    public async Task CoverIsCachedFromTheServiceAndReleased()
    {
        BookCacheService cache = ServiceLocator2.GetLocalStorage();
        Book missing = new Book { BookID = "201", BookThumbnailPath = LocalService.Stub.Url + "no-such-cover.jpg" };
        // A cover URL that is not served makes caching fail, and the book is not marked cached.
        Assert.True((await cache.CacheBookAsync(missing)).IsFailed);
        Assert.False(cache.IsBookCached(missing));

        File.WriteAllText(Path.Combine(folder, "cover.jpg"), "jpeg");
        Book book = new Book { BookID = "202", BookThumbnailPath = LocalService.Stub.Url + "cover.jpg" };
        // Once cover.jpg exists in the served folder, caching returns the BookID and writes the
        // cover bytes to ThumbPath.
        Assert.Equal("202", (await cache.CacheBookAsync(book)).Value);
        Assert.True(cache.IsBookCached(book));
        Assert.Equal("jpeg", File.ReadAllText(book.ThumbPath));

        // Releasing must both unmark the book and delete its cover file.
        cache.ReleaseBook(book);
        Assert.False(cache.IsBookCached(book));
        Assert.False(File.Exists(book.ThumbPath));
    }

    /// <summary>
    /// A transfer of named files from the stand-in service into the temporary folder, listed as
    /// BookFileLoader lists a book's file.
    /// </summary>
    private sealed class FileTransfer : TransferQueue
    {
        private readonly string[] files;
        private readonly string target;

        public FileTransfer(string id, string target, params string[] files)
            : base(id)
        {
            this.files = files;
            this.target = target;
        }

        /// <summary>
        /// Builds one RequestInfo per file name, with the URL, an empty text, the target folder,
        /// the file name and this transfer's id in that order; the little flag is ignored.
        /// </summary>
        protected override async Task<LinkedList<RequestInfo>> FetchItemsAsync(bool little)
        {
            LinkedList<RequestInfo> requests = new LinkedList<RequestInfo>();
            foreach (string file in files)
            {
                RequestInfo request = new RequestInfo();
                request.SetFirstText(LocalService.Stub.Url + file);
                request.SetSecondText(string.Empty);
                request.SetThirdText(target);
                request.SetFourthText(file);
                request.SetFifthText(GetId());
                requests.AddLast(request);
            }
            // Reports 0 of N files done before any request runs.
            UpdateProgress(0, files.Length);
            // Task.FromResult wraps an already finished task, so this await returns at once.
            return await Task.FromResult(requests);
        }

        /// <summary>
        /// The parameterless overload has nothing to fetch here and completes at once.
        /// </summary>
        protected override Task FetchItemsAsync()
        {
            return Task.CompletedTask;
        }
    }

    private static string WriteFile(string folder, string name, int size)
    {
        byte[] data = new byte[size];
        // Seeding Random with the size makes a file's bytes the same on every run for that size.
        new Random(size).NextBytes(data);
        File.WriteAllBytes(Path.Combine(folder, name), data);
        return Path.Combine(folder, name);
    }

    [Fact]
    public async Task BookFilesAreDownloadedWithProgressUntilCompletion()
    {
        string target = Directory.CreateDirectory(Path.Combine(folder, "book")).FullName;
        // The two files differ greatly in size (3000 and 200000 bytes), which the progress check
        // below relies on.
        string first = WriteFile(folder, "p0.pack", 3000);
        string second = WriteFile(folder, "p1.pack", 200000);
        DownloadManager manager = DownloadManager.GetInstance();
        List<float> progress = new List<float>();
        TaskCompletionSource<IEventSubscriber> completed = new TaskCompletionSource<IEventSubscriber>();
        DownloadManager.DownloadEventHandler onProgress = (sender, download) => progress.Add(download.GetProgress());
        DownloadManager.DownloadEventHandler onCompleted = (sender, download) => completed.TrySetResult(download);
        manager.SubscribeProgress(onProgress);
        // Completion is seen through the removed event; the final Contains check confirms the
        // transfer has left the manager.
        manager.SubscribeRemoved(onCompleted);
        try
        {
            FileTransfer transfer = new FileTransfer("b301", target, "p0.pack", "p1.pack");
            manager.Enqueue(transfer, false);
            // WaitAsync caps the wait at 20 seconds, so a transfer that never ends fails the test
            // instead of hanging it.
            Assert.Same(transfer, await completed.Task.WaitAsync(TimeSpan.FromSeconds(20)));
        }
        finally
        {
            manager.UnsubscribeProgress(onProgress);
            manager.UnsubscribeRemoved(onCompleted);
        }
        // Two files give 1/2 then 2/2 whatever their sizes, so progress counts finished files, not
        // bytes; no 0 is recorded.
        Assert.Equal(new[] { 0.5f, 1f }, progress);
        Assert.Equal(File.ReadAllBytes(first), File.ReadAllBytes(Path.Combine(target, "p0.pack")));
        Assert.Equal(File.ReadAllBytes(second), File.ReadAllBytes(Path.Combine(target, "p1.pack")));
        Assert.False(manager.Contains("b301"));
    }

    [Fact]
    public async Task CancelledDownloadStopsItsRunningFileAndIsReportedAsFailed()
    {
        string target = Directory.CreateDirectory(Path.Combine(folder, "book")).FullName;
        // 64 MiB keeps the transfer running long enough to be stopped mid-file.
        WriteFile(folder, "big.pack", 64 * 1024 * 1024);
        string temp = Path.Combine(target, "big.pack.temp");
        DownloadManager manager = DownloadManager.GetInstance();
        TaskCompletionSource<IEventSubscriber> failed = new TaskCompletionSource<IEventSubscriber>();
        DownloadManager.DownloadEventHandler onFailed = (sender, download) => failed.TrySetResult(download);
        manager.SubscribeFailed(onFailed);
        try
        {
            FileTransfer transfer = new FileTransfer("b302", target, "big.pack");
            manager.Activate(transfer, true);
            // Polls every 10 ms until the .temp file has bytes, so the transfer is surely mid-file
            // when it is removed.
            while (!File.Exists(temp) || new FileInfo(temp).Length == 0)
            {
                await Task.Delay(10);
            }
            // Removing the active transfer by id must raise the failed event and leave it in the
            // CANCELED state.
            manager.Remove("b302");
            Assert.Same(transfer, await failed.Task.WaitAsync(TimeSpan.FromSeconds(5)));
            Assert.Equal(App.Ui.DownloadState.CANCELED, transfer.GetState());
        }
        finally
        {
            manager.UnsubscribeFailed(onFailed);
        }
        // The stopped transfer writes no more: its file stays partial and never gets its name.
        await Task.Delay(300);
        // Two reads 500 ms apart, after 300 ms for the stop to settle, must give the same length.
        long written = new FileInfo(temp).Length;
        await Task.Delay(500);
        Assert.Equal(written, new FileInfo(temp).Length);
        Assert.True(written < 64 * 1024 * 1024);
        Assert.False(File.Exists(Path.Combine(target, "big.pack")));
    }

    /// <summary>
    /// Starts the transfer on its own and gives the status it ends with, Completed or Failed.
    /// </summary>
    private static async Task<LoadStatus> Outcome(TransferQueue transfer)
    {
        TaskCompletionSource<LoadStatus> end = new TaskCompletionSource<LoadStatus>();
        // Only Completed and Failed end the wait; other statuses pass by, and TrySetResult keeps
        // only the first final one.
        transfer.Subscribe((sender, e) =>
        {
            if (e.GetPayload() == LoadStatus.Completed || e.GetPayload() == LoadStatus.Failed)
            {
                end.TrySetResult(e.GetPayload());
            }
        });
        // The handler is subscribed before Start, so an early status cannot be missed.
        transfer.Start();
        return await end.Task.WaitAsync(TimeSpan.FromSeconds(20));
    }

    [Fact]
    public async Task FileThatCannotBeFetchedOrWrittenFailsTheTransfer()
    {
        string target = Directory.CreateDirectory(Path.Combine(folder, "book")).FullName;
        WriteFile(folder, "p0.pack", 3000);
        // The first file arrives and the second is not served: the transfer fails, and the second
        // file is left neither under its name nor as its temporary file.
        Assert.Equal(LoadStatus.Failed, await Outcome(new FileTransfer("b303", target, "p0.pack", "gone.pack")));
        Assert.Equal(new[] { "p0.pack" }, Directory.GetFiles(target).Select(Path.GetFileName));
        // No temporary file can be made in a missing folder.
        Assert.Equal(LoadStatus.Failed, await Outcome(new FileTransfer("b304", Path.Combine(folder, "none"), "p0.pack")));
    }

    [Fact]
    public async Task PausedTransferWritesNothingAndGoesOnWhenResumed()
    {
        string target = Directory.CreateDirectory(Path.Combine(folder, "book")).FullName;
        string big = WriteFile(folder, "big.pack", 64 * 1024 * 1024);
        string temp = Path.Combine(target, "big.pack.temp");
        FileTransfer transfer = new FileTransfer("b305", target, "big.pack");
        // The transfer starts here, but its outcome is awaited only after the pause loop.
        Task<LoadStatus> end = Outcome(transfer);
        // Paused more often than a failing file is retried.
        for (int pause = 0; pause < 4; pause++)
        {
            while (!File.Exists(temp) || new FileInfo(temp).Length == 0)
            {
                await Task.Delay(10);
            }
            // Stop pauses the transfer; two length reads 300 ms apart must match before Connect
            // resumes it.
            transfer.Stop();
            await Task.Delay(300);
            long written = new FileInfo(temp).Length;
            await Task.Delay(300);
            Assert.Equal(written, new FileInfo(temp).Length);
            transfer.Connect();
        }
        // After four pauses the transfer must still complete with a byte-identical file, so the
        // pauses neither used up its retries nor lost data.
        Assert.Equal(LoadStatus.Completed, await end);
        Assert.Equal(File.ReadAllBytes(big), File.ReadAllBytes(Path.Combine(target, "big.pack")));
    }

    /// <summary>
    /// A download that only reports what the test gives it; reading its progress runs Asked.
    /// </summary>
    private sealed class Download : IEventSubscriber
    {
        private readonly string id;
        private EventHandler<PayloadEventArgs> handlers;
        public float Progress;
        public Action Asked;

        public Download(string id)
        {
            this.id = id;
        }

        /// <summary>
        /// Lets the test report a status to every subscribed handler, with this download as the
        /// sender.
        /// </summary>
        public void Raise(LoadStatus status) => handlers?.Invoke(this, new PayloadEventArgs(status));
        public void Subscribe(EventHandler<PayloadEventArgs> handler) => handlers += handler;
        public void Unsubscribe(EventHandler<PayloadEventArgs> handler) => handlers -= handler;
        public void Start(bool little) { }
        public void Unsubscribe() { }
        public void Connect() { }
        public void Stop() { }
        public void Reset() { }
        public void ReportFileStatus(string id) { }
        public string GetId() => id;
        /// <summary>
        /// Always reports RUNNING, whatever status was raised.
        /// </summary>
        public App.Ui.DownloadState GetState() => App.Ui.DownloadState.RUNNING;

        public float GetProgress()
        {
            // Asked runs before the progress is returned, so a test can act in the middle of the
            // manager reading the progress.
            Asked?.Invoke();
            return Progress;
        }
    }

    [Fact]
    public void QueuedDownloadIsHandledOnceWhenActivatedOrTakenAway()
    {
        DownloadManager manager = DownloadManager.GetInstance();
        int completed = 0;
        DownloadManager.DownloadEventHandler onCompleted = (sender, download) => completed++;
        manager.SubscribeRemoved(onCompleted);
        Download running = new Download("d1");
        try
        {
            // d1 becomes the running download, so the next one is queued behind it.
            manager.Activate(running, false);
            // Queued behind the running download, then activated with the same object.
            Download queued = new Download("d2");
            manager.Enqueue(queued, false);
            // The same object, activated from the queue and then completed, must raise the removed
            // event exactly once.
            manager.Activate(queued, false);
            queued.Raise(LoadStatus.Completed);
            Assert.Equal(1, completed);
            // The running download is found finished while another thread takes away the only
            // queued one.
            running.Progress = 1f;
            running.Asked = () => manager.Remove("d3");
            manager.Enqueue(new Download("d3"), false);
            Assert.False(manager.Contains("d3"));
        }
        finally
        {
            manager.UnsubscribeRemoved(onCompleted);
            // The manager outlives this test, so d1 is removed to avoid leaving a running download
            // for later tests.
            manager.Remove("d1");
        }
    }
}
