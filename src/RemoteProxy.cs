using System;
using System.Threading.Tasks;

/// <summary>
/// The two steps BookFileLoader runs on an unpacked EPUB book after ProxyInvoker has processed it.
/// Nothing in this source tells what they send or submit, or where, so each refuses like a
/// forwarded routine.
/// </summary>
internal static class RemoteProxy
{
    public static Task SendAsync(string path, string bookId)
    {
        throw new NotSupportedException("RemoteProxy.SendAsync is not part of this source.");
    }

    public static Task SubmitAsync(string path, string bookId)
    {
        throw new NotSupportedException("RemoteProxy.SubmitAsync is not part of this source.");
    }
}
