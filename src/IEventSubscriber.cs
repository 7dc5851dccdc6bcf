using System;

internal interface IEventSubscriber
{
    void Subscribe(EventHandler<PayloadEventArgs> handler);

    void Unsubscribe(EventHandler<PayloadEventArgs> handler);

    void Subscribe(bool value);

    void Unsubscribe();

    void Connect();

    void Disconnect();

    void Reset();

    void Subscribe(string value);
}
