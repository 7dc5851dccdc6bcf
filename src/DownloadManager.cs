/*
 * Tracks downloads by id and runs them one at a time. Enqueue records a download and appends it to
 * a FIFO queue, ProcessQueue moves the head of the queue into activeDownloads when the single slot
 * is free, and Activate bypasses the queue and starts a download at once. Each download handled by
 * Enqueue or Activate gets OnDownloadStateChanged attached. That handler forgets completed, failed
 * or cancelled entries, requeues waiting ones and calls ProcessQueue again. Changes to the three
 * collections are made under syncRoot, and five handler lists report additions, removals,
 * failures, activations and progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using App.Ui;

internal sealed class DownloadManager
{
	/// <summary>
	/// Each event passes the manager and the affected download, with no further arguments.
	/// </summary>
	public delegate void DownloadEventHandler(DownloadManager sender, IEventSubscriber download);

	private DownloadEventHandler addedHandlers;

	private DownloadEventHandler removedHandlers;

	private DownloadEventHandler failedHandlers;

	private DownloadEventHandler activatedHandlers;

	private DownloadEventHandler progressHandlers;

	/// <summary>
	/// Guards downloads, activeDownloads and queue; handlers are raised after leaving it, except
	/// addedHandlers inside ProcessQueue.
	/// </summary>
	private object syncRoot = new object();

	/// <summary>
	/// An entry stays here while queued, active or paused, until completion, failure, cancellation,
	/// Remove or Clear.
	/// </summary>
	private Dictionary<string, IEventSubscriber> downloads = new Dictionary<string, IEventSubscriber>();

	private Dictionary<string, IEventSubscriber> activeDownloads = new Dictionary<string, IEventSubscriber>();

	private LinkedList<IEventSubscriber> queue = new LinkedList<IEventSubscriber>();

	private static DownloadManager instance = null;

	/// <summary>
	/// With a limit of 1, ProcessQueue starts the next queued download only once activeDownloads is
	/// empty or holds an entry at full progress.
	/// </summary>
	private static readonly int maxActiveDownloads = 1;

	/// <summary>
	/// Created on the first call; later calls return the same object.
	/// </summary>
	public static DownloadManager GetInstance()
	{
		if (instance == null)
		{
			instance = new DownloadManager();
		}
		return instance;
	}

	/// <summary>
	/// Compare-and-swap loop: the handler is combined into the list read last, and the loop retries
	/// when another thread replaced addedHandlers between the read and the exchange, so no
	/// concurrent subscription is lost.
	/// </summary>
	public void SubscribeAdded(DownloadEventHandler handler)
	{
		DownloadEventHandler current = addedHandlers;
		DownloadEventHandler previous;
		do
		{
			previous = current;
			DownloadEventHandler value = (DownloadEventHandler)Delegate.Combine(previous, handler);
			current = Interlocked.CompareExchange(ref addedHandlers, value, previous);
		}
		while (current != previous);
	}

	/// <summary>
	/// Same loop with Delegate.Remove; removing a handler that was never added leaves the list
	/// unchanged.
	/// </summary>
	public void UnsubscribeAdded(DownloadEventHandler handler)
	{
		DownloadEventHandler current = addedHandlers;
		DownloadEventHandler previous;
		do
		{
			previous = current;
			DownloadEventHandler value = (DownloadEventHandler)Delegate.Remove(previous, handler);
			current = Interlocked.CompareExchange(ref addedHandlers, value, previous);
		}
		while (current != previous);
	}

	/// <summary>
	/// The remaining Subscribe and Unsubscribe pairs repeat this loop for their own handler field.
	/// </summary>
	public void SubscribeRemoved(DownloadEventHandler handler)
	{
		DownloadEventHandler current = removedHandlers;
		DownloadEventHandler previous;
		do
		{
			previous = current;
			DownloadEventHandler value = (DownloadEventHandler)Delegate.Combine(previous, handler);
			current = Interlocked.CompareExchange(ref removedHandlers, value, previous);
		}
		while (current != previous);
	}

	public void UnsubscribeRemoved(DownloadEventHandler handler)
	{
		DownloadEventHandler current = removedHandlers;
		DownloadEventHandler previous;
		do
		{
			previous = current;
			DownloadEventHandler value = (DownloadEventHandler)Delegate.Remove(previous, handler);
			current = Interlocked.CompareExchange(ref removedHandlers, value, previous);
		}
		while (current != previous);
	}

	public void SubscribeFailed(DownloadEventHandler handler)
	{
		DownloadEventHandler current = failedHandlers;
		DownloadEventHandler previous;
		do
		{
			previous = current;
			DownloadEventHandler value = (DownloadEventHandler)Delegate.Combine(previous, handler);
			current = Interlocked.CompareExchange(ref failedHandlers, value, previous);
		}
		while (current != previous);
	}

	public void UnsubscribeFailed(DownloadEventHandler handler)
	{
		DownloadEventHandler current = failedHandlers;
		DownloadEventHandler previous;
		do
		{
			previous = current;
			DownloadEventHandler value = (DownloadEventHandler)Delegate.Remove(previous, handler);
			current = Interlocked.CompareExchange(ref failedHandlers, value, previous);
		}
		while (current != previous);
	}

	public void SubscribeActivated(DownloadEventHandler handler)
	{
		DownloadEventHandler current = activatedHandlers;
		DownloadEventHandler previous;
		do
		{
			previous = current;
			DownloadEventHandler value = (DownloadEventHandler)Delegate.Combine(previous, handler);
			current = Interlocked.CompareExchange(ref activatedHandlers, value, previous);
		}
		while (current != previous);
	}

	public void UnsubscribeActivated(DownloadEventHandler handler)
	{
		DownloadEventHandler current = activatedHandlers;
		DownloadEventHandler previous;
		do
		{
			previous = current;
			DownloadEventHandler value = (DownloadEventHandler)Delegate.Remove(previous, handler);
			current = Interlocked.CompareExchange(ref activatedHandlers, value, previous);
		}
		while (current != previous);
	}

	public void SubscribeProgress(DownloadEventHandler handler)
	{
		DownloadEventHandler current = progressHandlers;
		DownloadEventHandler previous;
		do
		{
			previous = current;
			DownloadEventHandler value = (DownloadEventHandler)Delegate.Combine(previous, handler);
			current = Interlocked.CompareExchange(ref progressHandlers, value, previous);
		}
		while (current != previous);
	}

	public void UnsubscribeProgress(DownloadEventHandler handler)
	{
		DownloadEventHandler current = progressHandlers;
		DownloadEventHandler previous;
		do
		{
			previous = current;
			DownloadEventHandler value = (DownloadEventHandler)Delegate.Remove(previous, handler);
			current = Interlocked.CompareExchange(ref progressHandlers, value, previous);
		}
		while (current != previous);
	}

	/// <summary>
	/// Starts a download directly without consulting maxActiveDownloads; a call for an id already
	/// in activeDownloads does nothing.
	/// </summary>
	public void Activate(IEventSubscriber download, bool restart)
	{
		if (download == null)
		{
			return;
		}
		string id = download.GetId();
		if (!activeDownloads.ContainsKey(id))
		{
			lock (syncRoot)
			{
				if (downloads.ContainsKey(id))
				{
					IEventSubscriber existing = downloads[id];
					queue.Remove(existing);
					// A paused entry already known under this id is resumed through Connect and
					// made active; the passed object is ignored, and neither activatedHandlers nor
					// Start runs.
					if (existing.GetState() == DownloadState.PAUSED)
					{
						existing.Connect();
						activeDownloads.Add(id, existing);
						return;
					}
					else
					{
						// Any other existing entry is replaced by the new object under the same
						// id. The replaced entry's handler is detached, so the one attached below is
						// the only one, also when the same object is passed again.
						existing.Unsubscribe(OnDownloadStateChanged);
						downloads.Remove(id);
						downloads.Add(id, download);
					}
				}
				else
				{
					// The id is absent here, so Remove changes nothing and this acts as a plain
					// Add.
					downloads.Remove(id);
					downloads.Add(id, download);
				}
				download.Subscribe(OnDownloadStateChanged);
				activeDownloads.Add(id, download);
			}
			if (activatedHandlers != null)
			{
				activatedHandlers(this, download);
			}
			// restart is passed through unchanged, whereas ProcessQueue always passes false.
			download.Start(restart);
		}
	}

	private void OnDownloadStateChanged(object sender, PayloadEventArgs e)
	{
		// Senders that are not IEventSubscriber are ignored.
		if (!(sender is IEventSubscriber download))
		{
			return;
		}
		// Completion frees the slot, forgets the entry, reports it through removedHandlers,
		// detaches this handler and lets the next queued download start.
		if (e.GetPayload() == LoadStatus.Completed)
		{
			lock (syncRoot)
			{
				activeDownloads.Remove(download.GetId());
				downloads.Remove(download.GetId());
			}
			if (removedHandlers != null)
			{
				removedHandlers(this, download);
			}
			download.Unsubscribe(OnDownloadStateChanged);
			ProcessQueue();
			return;
		}
		// Unlike completion, failure also drops the entry from the queue and is reported through
		// failedHandlers.
		if (e.GetPayload() == LoadStatus.Failed)
		{
			lock (syncRoot)
			{
				activeDownloads.Remove(download.GetId());
				downloads.Remove(download.GetId());
				queue.Remove(download);
			}
			if (failedHandlers != null)
			{
				failedHandlers(this, download);
			}
			download.Unsubscribe(OnDownloadStateChanged);
			ProcessQueue();
			return;
		}
		// Cancellation resets the download before forgetting it and is reported through
		// failedHandlers like a failure; the queue is left as it is.
		if (e.GetPayload() == LoadStatus.Cancelled)
		{
			download.Reset();
			lock (syncRoot)
			{
				activeDownloads.Remove(download.GetId());
				downloads.Remove(download.GetId());
			}
			if (failedHandlers != null)
			{
				failedHandlers(this, download);
			}
			download.Unsubscribe(OnDownloadStateChanged);
			ProcessQueue();
		}
		else
		{
			// Waiting gives up the slot but keeps the entry in downloads and appends it to the
			// back of the queue; when the slot is free and nothing else is queued, the
			// ProcessQueue call below takes it straight back.
			if (e.GetPayload() == LoadStatus.Waiting)
			{
				lock (syncRoot)
				{
					activeDownloads.Remove(download.GetId());
					queue.AddLast(download);
				}
				ProcessQueue();
			}
			else
			{
				// Progress is handed on. A paused download keeps its entry in activeDownloads, so it
				// still holds the only active slot.
				if (e.GetPayload() == LoadStatus.Downloading && progressHandlers != null)
				{
					progressHandlers(this, download);
				}
			}
		}
	}

	/// <summary>
	/// Ignored while the id is active; whether a download is already queued is checked with
	/// queue.Contains.
	/// </summary>
	public void Enqueue(IEventSubscriber download, bool restart)
	{
		if (download == null)
		{
			return;
		}
		string id = download.GetId();
		if (!activeDownloads.ContainsKey(id))
		{
			lock (syncRoot)
			{
				if (downloads.ContainsKey(id))
				{
					// A failed entry is replaced by the passed object, which is queued if it is
					// not queued yet.
					if (downloads[id].GetState() == DownloadState.FAILED)
					{
						downloads.Remove(id);
						downloads.Add(id, download);
						if (!queue.Contains(download))
						{
							queue.AddLast(download);
						}
					}
					else if (queue.Contains(download))
					{
						// An object already in the queue is neither subscribed again nor
						// announced.
						return;
					}
					else
					{
						// The stored entry is kept while the passed object is queued, so downloads
						// and queue can hold different objects for the same id.
						queue.AddLast(download);
					}
				}
				else
				{
					downloads.Add(id, download);
					if (!queue.Contains(download))
					{
						queue.AddLast(download);
					}
				}
			}
			download.Subscribe(OnDownloadStateChanged);
			// addedHandlers fire here and again from ProcessQueue when this download is taken off
			// the queue.
			if (addedHandlers != null)
			{
				addedHandlers(this, download);
			}
			ProcessQueue();
		}
	}

	/// <summary>
	/// Forgets the download everywhere, detaches it and reports it through failedHandlers before
	/// another queued download may start.
	/// </summary>
	public void Remove(string id)
	{
		if (downloads.ContainsKey(id))
		{
			IEventSubscriber download = downloads[id];
			lock (syncRoot)
			{
				activeDownloads.Remove(id);
				downloads.Remove(id);
				queue.Remove(download);
			}
			download.Unsubscribe(OnDownloadStateChanged);
			download.Unsubscribe();
			if (failedHandlers != null)
			{
				failedHandlers(this, download);
			}
			ProcessQueue();
		}
	}

	/// <summary>
	/// Only calls Stop on the stored entry; downloads, activeDownloads and queue are left as they
	/// are.
	/// </summary>
	public void Stop(string id)
	{
		if (downloads.ContainsKey(id))
		{
			downloads[id].Stop();
		}
	}

	public void UnsubscribeAll()
	{
		// StopAndUnsubscribe detaches the state handler from each stored download; ResumeAll
		// attaches it again through ConnectAndSubscribe.
		downloads.ForEach(StopAndUnsubscribe);
	}

	public void ResumeAll()
	{
		downloads.ForEach(ConnectAndSubscribe);
	}

	public IEventSubscriber Find(string id)
	{
		// Returns null for an unknown id instead of throwing.
		if (downloads.TryGetValue(id, out var value))
		{
			return value;
		}
		return null;
	}

	/// <summary>
	/// Detaches the state handler and forgets every download without stopping any of them or
	/// raising events.
	/// </summary>
	public void Clear()
	{
		lock (syncRoot)
		{
			activeDownloads.Clear();
			queue.Clear();
			foreach (IEventSubscriber value in downloads.Values)
			{
				value.Unsubscribe(OnDownloadStateChanged);
			}
			downloads.Clear();
		}
	}

	public List<string> GetKeys()
	{
		// A copy of the ids, so callers can iterate while the map changes.
		return downloads.Keys.ToList();
	}

	public bool Contains(string id)
	{
		return downloads.ContainsKey(id);
	}

	private bool HasFinishedDownload()
	{
		// Works on a copy of the active values; a download counts as finished only when its
		// progress equals exactly 1f.
		foreach (IEventSubscriber item in activeDownloads.Values.ToList())
		{
			if (item.GetProgress() == 1f)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Example with the limit of 1: one active download at progress 0.4 blocks the queue and the
	/// method returns; at progress 1f the active map is cleared and the head of the queue is
	/// started.
	/// </summary>
	private void ProcessQueue()
	{
		if (queue.Count <= 0)
		{
			return;
		}
		if (activeDownloads.Count >= maxActiveDownloads)
		{
			if (HasFinishedDownload())
			{
				lock (syncRoot)
				{
					activeDownloads.Clear();
				}
			}
			else
			{
				return;
			}
		}
		lock (syncRoot)
		{
			// Another thread may have emptied the queue since the check above.
			if (queue.Count <= 0)
			{
				return;
			}
			IEventSubscriber download = queue.First.Value;
			queue.RemoveFirst();
			// A paused head is resumed with Connect, any other is started with Start(false);
			// activeDownloads.Add throws if the id is already active.
			if (download.GetState() == DownloadState.PAUSED)
			{
				download.Connect();
				activeDownloads.Add(download.GetId(), download);
			}
			else
			{
				activeDownloads.Add(download.GetId(), download);
				download.Start(false);
			}
			if (addedHandlers != null)
			{
				addedHandlers(this, download);
			}
		}
	}

	private void StopAndUnsubscribe(KeyValuePair<string, IEventSubscriber> entry)
	{
		entry.Value.Stop();
		entry.Value.Unsubscribe(OnDownloadStateChanged);
	}

	private void ConnectAndSubscribe(KeyValuePair<string, IEventSubscriber> entry)
	{
		entry.Value.Connect();
		entry.Value.Subscribe(OnDownloadStateChanged);
	}
}
