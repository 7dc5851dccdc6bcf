/*
 * Downloads a subclass-supplied list of files one after another and reports every status change
 * through the SynchronizationStatusChanged event. Start fetches the items, copies them into the
 * pending list and calls FillSlots, which hands the first item to DownloadItem. DownloadItem calls
 * FillSlots again when it finishes, so control loops between the two until the list is empty.
 * Stop, Connect and Unsubscribe pause, resume or cancel that loop by changing the shared state,
 * the pending list and the map of active downloaders. Failed files are retried with each item's
 * other link from a retry budget shared by the whole queue.
 */
using App.Ui;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

internal abstract class TransferQueue : IEventSubscriber
{
    /// <summary>
    /// The limit counts retries across the whole queue, not per file. retryCount is reset only by
    /// Clear, so after three requeued failures anywhere, the next failure is final.
    /// </summary>
    private static readonly int MaxRetries = 3;

    /// <summary>
    /// FillSlots starts a new download only while activeDownloads holds fewer entries than this, so
    /// with 1 the files go strictly one at a time.
    /// </summary>
    private static readonly int MaxConcurrentDownloads = 1;

    private float progress;

    private DownloadState state;

    private bool forceFallbackLink;

    private string name;

    private CancellationTokenSource cancellationTokenSource;

    /// <summary>
    /// Reached only by subclasses through GetSourceItems and SetSourceItems; the queue downloads
    /// from pendingItems instead.
    /// </summary>
    private LinkedList<RequestInfo> sourceItems = new LinkedList<RequestInfo>();

    /// <summary>
    /// Holds the items still to download, in order. FillSlots takes from the front, and a retried
    /// or paused item is put back at the front.
    /// </summary>
    private LinkedList<RequestInfo> pendingItems = new LinkedList<RequestInfo>();

    /// <summary>
    /// Maps each item's FirstText to its downloader while the transfer is in flight; Stop, Connect,
    /// Unsubscribe and Clear reach running transfers only through this map.
    /// </summary>
    private Dictionary<string, FileDownloader> activeDownloads = new Dictionary<string, FileDownloader>();

    private int completedCount;

    private int totalCount;

    private double totalBytes;

    private double downloadedBytes;

    private double throughput;

    private int retryCount;

    /// <summary>
    /// Set on cancel or on a file's final failure. Once it is set, DownloadItem no longer calls
    /// FillSlots, so no further file is started.
    /// </summary>
    private bool stopped;

    /// <summary>
    /// Chooses which of an item's two links is tried first. It flips on each requeued failure and
    /// stays flipped for the items that follow.
    /// </summary>
    private bool useFallbackLink;

    public float Progress
    {
        get
        {
            return progress;
        }
    }

    protected void SetProgress(float value)
    {
        progress = value;
    }

    public DownloadState BulkDownloaderState
    {
        get
        {
            return state;
        }
        private set
        {
            state = value;
        }
    }

    public bool ForceFallbackLink
    {
        get
        {
            return forceFallbackLink;
        }
        private set
        {
            forceFallbackLink = value;
        }
    }

    public string Name
    {
        get
        {
            return name;
        }
        private set
        {
            name = value;
        }
    }

    public event EventHandler<PayloadEventArgs> SynchronizationStatusChanged;

    public void Subscribe(EventHandler<PayloadEventArgs> handler)
    {
        SynchronizationStatusChanged += handler;
    }

    public void Unsubscribe(EventHandler<PayloadEventArgs> handler)
    {
        SynchronizationStatusChanged -= handler;
    }

    public string GetId()
    {
        return Name;
    }

    public float GetProgress()
    {
        return Progress;
    }

    public DownloadState GetState()
    {
        return BulkDownloaderState;
    }

    public double TotalBytes()
    {
        return totalBytes;
    }

    protected void SetTotalBytes(double value)
    {
        totalBytes = value;
    }

    public double DownloadedBytes()
    {
        return downloadedBytes;
    }

    protected void SetDownloadedBytes(double value)
    {
        downloadedBytes = value;
    }

    public double Throughput()
    {
        return throughput;
    }

    protected void SetThroughput(double value)
    {
        throughput = value;
    }

    protected abstract Task FetchItemsAsync();

    public TransferQueue(string name)
    {
        Name = name;
        BulkDownloaderState = DownloadState.STARTING;
    }

    /// <summary>
    /// A total of zero is treated as one so the progress never becomes infinite or NaN; for example
    /// 3 done of 12 gives 0.25.
    /// </summary>
    protected void UpdateProgress(int n1, int n2)
    {
        if (n2 == 0)
        {
            n2 = 1;
        }
        completedCount = n1;
        totalCount = n2;
        SetProgress((float)completedCount / (float)totalCount);
    }

    /// <summary>
    /// StartAsync is async void and is not awaited, so Start returns before the item list has been
    /// fetched.
    /// </summary>
    public void Start(bool little = false)
    {
        StartAsync(little);
    }

    public void Reset()
    {
        BulkDownloaderState = DownloadState.FAILED;
    }

    /// <summary>
    /// Only a running queue can pause. If a stopped transfer then throws while the state is PAUSED,
    /// DownloadItem puts its item back at the front without using a retry.
    /// </summary>
    public void Stop()
    {
        if (BulkDownloaderState == DownloadState.RUNNING)
        {
            BulkDownloaderState = DownloadState.PAUSED;
            foreach (FileDownloader value in activeDownloads.Values)
            {
                value.StopDownload();
            }
            OnStatusChanged(LoadStatus.Paused);
        }
    }

    /// <summary>
    /// Cancels only from STARTING, RUNNING or RECOVERING. stopped is set before the downloaders are
    /// stopped, so a DownloadItem resuming afterwards does not start the next file.
    /// </summary>
    public void Unsubscribe()
    {
        if (BulkDownloaderState == DownloadState.STARTING || BulkDownloaderState == DownloadState.RUNNING || BulkDownloaderState == DownloadState.RECOVERING)
        {
            BulkDownloaderState = DownloadState.CANCELED;
            stopped = true;
            foreach (FileDownloader value in activeDownloads.Values)
            {
                value.StopDownload();
            }
            pendingItems.Clear();
            activeDownloads.Clear();
            OnStatusChanged(LoadStatus.Cancelled);
        }
    }

    /// <summary>
    /// Returns the queue to STARTING with empty lists and zeroed counters, including the shared
    /// retry count, without raising a status event.
    /// </summary>
    public void Clear()
    {
        foreach (FileDownloader value in activeDownloads.Values)
        {
            value.StopDownload();
        }
        BulkDownloaderState = DownloadState.STARTING;
        pendingItems.Clear();
        sourceItems.Clear();
        activeDownloads.Clear();
        SetProgress(0f);
        totalCount = 0;
        completedCount = 0;
        retryCount = 0;
    }

    public void Connect()
    {
        // A paused queue goes on with the items its pause left pending.
        bool resume = BulkDownloaderState == DownloadState.PAUSED && pendingItems.Count > 0;
        BulkDownloaderState = DownloadState.RUNNING;
        // Each downloader still in activeDownloads is restarted without awaiting.
        foreach (FileDownloader value in activeDownloads.Values)
        {
            value.StartDownloadAsync();
        }
        OnStatusChanged(LoadStatus.Downloading);
        if (resume)
        {
            FillSlots();
        }
    }

    /// <summary>
    /// Runs only while the queue is running. The pending item whose FourthText matches id is
    /// started at once, outside the concurrency check in FillSlots.
    /// </summary>
    public void ReportFileStatus(string id)
    {
        if (BulkDownloaderState != DownloadState.RUNNING)
        {
            return;
        }
        foreach (RequestInfo pendingDownload in pendingItems)
        {
            if (pendingDownload.FourthText().Equals(id))
            {
                pendingItems.Remove(pendingDownload);
                DownloadItem(pendingDownload);
                // The loop must end right after Remove, because changing the LinkedList makes its
                // enumerator throw on the next step.
                break;
            }
        }
    }

    protected ICollection<RequestInfo> GetSourceItems()
    {
        return sourceItems;
    }

    protected void SetSourceItems(ICollection<RequestInfo> downloads)
    {
        // Copies the given items, so later changes to the caller's collection do not reach the
        // queue.
        sourceItems = new LinkedList<RequestInfo>(downloads);
    }

    /// <summary>
    /// The state turns RUNNING only after the list arrives, so a Stop issued before then does
    /// nothing, and any items already pending are replaced.
    /// </summary>
    protected async void StartAsync(bool little)
    {
        LinkedList<RequestInfo> result = await FetchItemsAsync(little);
        BulkDownloaderState = DownloadState.RUNNING;
        pendingItems = new LinkedList<RequestInfo>(result);
        FillSlots();
    }

    /// <summary>
    /// With items left, this starts at most one download and returns; DownloadItem calls back here
    /// when it finishes, so the queue advances one item at a time. Completion is reported only once
    /// the pending list is empty and the final step has not thrown; if it has, Failed is reported.
    /// </summary>
    private async void FillSlots()
    {
        if (pendingItems.Count > 0)
        {
            if (activeDownloads.Count < MaxConcurrentDownloads)
            {
                RequestInfo nextItem = pendingItems.First.Value;
                pendingItems.RemoveFirst();
                DownloadItem(nextItem);
            }
            return;
        }
        try
        {
            await FetchItemsAsync();
        }
        catch (Exception)
        {
            OnStatusChanged(LoadStatus.Failed);
            return;
        }
        OnStatusChanged(LoadStatus.Completed);
    }

    private void UpdateFileProgress(float fileSize)
    {
        // The caller increments completedCount first, so a fileSize of 0 counts this file as done.
        // For example, 4 of 10 done with progress at 0.3 gives 0.4, which beats the 0.01 threshold
        // and raises Downloading. Smaller or backward changes are dropped.
        float num = (completedCount + fileSize) / totalCount;
        if (num - Progress > 0.01f)
        {
            SetProgress(num);
            OnStatusChanged(LoadStatus.Downloading);
        }
    }

    /// <summary>
    /// Each file is written to "&lt;name&gt;.temp" in its folder and renamed to its final name when
    /// the transfer succeeds; a file that fails for good is deleted. The outer catch reports any
    /// other exception as Failed, because an exception escaping an async void method would crash
    /// the process.
    /// </summary>
    private async void DownloadItem(RequestInfo fileToDownload)
    {
        try
        {
            // A second request for an item already in flight is ignored. A null FirstText makes
            // this lookup throw, and the outer catch then reports Failed.
            if (activeDownloads.ContainsKey(fileToDownload.FirstText()))
            {
                return;
            }
            string fileName = fileToDownload.FourthText() + ".temp";
            string tempPath = Path.Combine(fileToDownload.ThirdText(), fileName);
            string finalPath = Path.Combine(fileToDownload.ThirdText(), fileToDownload.FourthText());
            // Creates the temporary file, or empties an existing one, and closes the handle at
            // once so that no handle stays open on it.
            File.Create(tempPath).Close();
            string text;
            // For example, with useFallbackLink false and an empty FirstText, SecondText is used;
            // with it true and an empty SecondText, FirstText is used.
            if (!useFallbackLink)
            {
                if (fileToDownload.FirstText() != null && fileToDownload.FirstText().Length > 0)
                {
                    text = fileToDownload.FirstText();
                }
                else
                {
                    text = fileToDownload.SecondText();
                }
            }
            else if (fileToDownload.SecondText() != null && fileToDownload.SecondText().Length > 0)
            {
                text = fileToDownload.SecondText();
            }
            else
            {
                text = fileToDownload.FirstText();
            }
            Uri requestUri;
            try
            {
                // A link that is not an absolute URI reports Failed and returns before the item is
                // registered, without calling FillSlots.
                requestUri = new Uri(text, UriKind.Absolute);
            }
            catch (UriFormatException)
            {
                OnStatusChanged(LoadStatus.Failed);
                return;
            }
            FileDownloader downloader = new FileDownloader(requestUri.AbsoluteUri, tempPath, 1024);
            // The entry is keyed by FirstText even when SecondText is the link in use, so the
            // ContainsKey guard above and every removal below use the same key.
            activeDownloads.Add(fileToDownload.FirstText(), downloader);
            cancellationTokenSource = new CancellationTokenSource();
            try
            {
                await downloader.StartDownloadAsync();
                // File.Move throws if finalPath already exists, which sends this item into the
                // failure handling below.
                File.Move(tempPath, finalPath);
                if (fileToDownload.GetIsEnabled())
                {
                    // Only items with IsEnabled set are stamped, with the key the data service
                    // returns for FifthText as formatted by HashFormatter.
                    FileStamper.Stamp(finalPath, HashFormatter.Format(ServiceLocator2.GetDataService().GetKey(fileToDownload.FifthText())));
                }
                activeDownloads.Remove(fileToDownload.FirstText());
                // The count is raised before UpdateFileProgress is called, so its zero fileSize
                // reports this file as fully done.
                completedCount++;
                UpdateFileProgress(0f);
            }
            catch (Exception)
            {
                activeDownloads.Remove(fileToDownload.FirstText());
                // A pause puts the item back at the front without counting a retry. A failure
                // flips to the other link and puts the item back at the front, so the next attempt
                // retries the same file before moving on.
                if (BulkDownloaderState == DownloadState.PAUSED)
                {
                    pendingItems.AddFirst(fileToDownload);
                }
                else if (retryCount < MaxRetries)
                {
                    // Example: the first three failures in the queue each requeue their item with
                    // the other link; the fourth failure, in any file, deletes the temporary file
                    // and ends the queue.
                    retryCount++;
                    useFallbackLink = !useFallbackLink;
                    pendingItems.AddFirst(fileToDownload);
                }
                else
                {
                    File.Delete(tempPath);
                    activeDownloads.Remove(fileToDownload.FirstText());
                    // A file that fails for good fails the whole queue, unless it was canceled.
                    if (!stopped)
                    {
                        OnStatusChanged(LoadStatus.Failed);
                        stopped = true;
                    }
                    else
                    {
                        OnStatusChanged(LoadStatus.Cancelled);
                    }
                }
            }
            // Also runs after a retry was queued, so FillSlots picks up the re-added item. A paused
            // queue goes on in Connect.
            if (!stopped && BulkDownloaderState != DownloadState.PAUSED)
            {
                // Bytes from every attempt, failed ones included, are added to the running total
                // before the next item is started.
                SetDownloadedBytes(DownloadedBytes() + downloader.Downloaded());
                FillSlots();
            }
        }
        catch
        {
            OnStatusChanged(LoadStatus.Failed);
        }
    }

    protected void OnStatusChanged(LoadStatus status)
    {
        if (SynchronizationStatusChanged != null)
        {
            SynchronizationStatusChanged(this, new PayloadEventArgs(status));
        }
    }

    /// <summary>
    /// The base returns an empty list, so without an override Start finds nothing to download and
    /// reports Completed once the final fetch succeeds.
    /// </summary>
    protected virtual async Task<LinkedList<RequestInfo>> FetchItemsAsync(bool little)
    {
        return new LinkedList<RequestInfo>();
    }
}
