/*
 * Contract for a download event source. PayloadEventArgs handlers subscribe and unsubscribe, it
 * has Start, Connect, Stop and Reset, and it reports progress and state.
 */
using System;
using App.Ui;

internal interface IEventSubscriber
{
    void Subscribe(EventHandler<PayloadEventArgs> handler);

    void Unsubscribe(EventHandler<PayloadEventArgs> handler);

    void Start(bool little);

    void Unsubscribe();

    void Connect();

    void Stop();

    void Reset();

    void ReportFileStatus(string id);

    string GetId();

    float GetProgress();

    DownloadState GetState();
}
