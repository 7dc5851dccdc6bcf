using System;
using System.IO;

/// <summary>
/// Hands out the handler that runs the forwarded method bodies. Their bytecode resource is not part
/// of this source, so the stream is empty and every entry point refuses.
/// </summary>
internal static class ServiceBootstrap
{
    private static readonly InvocationHandler handler = new InvocationHandler();

    public static InvocationHandler CreateService()
    {
        return handler;
    }

    public static Stream GetResourceStream()
    {
        return Stream.Null;
    }
}

/// <summary>
/// Entry points of the forwarded routines. Each throws NotSupportedException naming the routine's
/// key, since the routines themselves are absent.
/// </summary>
internal sealed class InvocationHandler
{
    public object eki(Stream code, string key, object[] args)
    {
        throw Missing(key);
    }

    public object iss(Stream code, string key, object[] args)
    {
        throw Missing(key);
    }

    public object Execute(Stream code, string key, object[] args)
    {
        throw Missing(key);
    }

    public object Emit(Stream code, string key, object[] args)
    {
        throw Missing(key);
    }

    public void Publish(Stream code, string key, object[] args)
    {
        throw Missing(key);
    }

    private static NotSupportedException Missing(string key)
    {
        return new NotSupportedException("The forwarded routine " + key + " is not part of this source.");
    }
}
