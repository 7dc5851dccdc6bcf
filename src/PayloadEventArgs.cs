/*
 * Event arguments that carry one LoadStatus value, fixed at construction because its only setter
 * is private.
 */
using System;

internal sealed class PayloadEventArgs : EventArgs
{
    private LoadStatus _payload;

    public PayloadEventArgs(LoadStatus payload)
    {
        SetPayload(payload);
    }

    public LoadStatus GetPayload()
    {
        return _payload;
    }

    private void SetPayload(LoadStatus value)
    {
        _payload = value;
    }
}
