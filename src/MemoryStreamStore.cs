/*
 * Keeps streams in a static dictionary under increasing integer IDs. Store saves what
 * DuplicateStream returns, closes the caller's stream and hands back the ID; Get looks the ID up;
 * Release and ReleaseAll dispose entries and drop them. The three processing helpers pass their
 * arguments to a service built by ServiceBootstrap, together with a resource stream and a fixed
 * string, and cast the result to MemoryStream. RewriteTrailer copies the four bytes after the last
 * newline over the first four.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Web.WebView2.Wpf;
using WPFCustomMessageBox;

internal static class MemoryStreamStore
{
    private static readonly object syncRoot = new object();

    /// <summary>
    /// IDs start at 1 and only increase; released IDs are not handed out again.
    /// </summary>
    private static int nextId = 1;

    private static readonly Dictionary<int, MemoryStream> streams = new Dictionary<int, MemoryStream>();

    public static int Store(Stream stream, string name)
    {
        if (stream == null)
        {
            throw new ArgumentNullException(StringTable.bti(-2033494310));
        }

        object syncObject = MemoryStreamStore.syncRoot;
        int result;
        lock (syncObject)
        {
            // The ID is taken and the entry added under the lock, so concurrent callers get
            // distinct IDs. If DuplicateStream throws, the ID is already used up and the caller's
            // stream is left open.
            int id = MemoryStreamStore.nextId++;
            MemoryStreamStore.streams.Add(id, MemoryStreamStore.DuplicateStream(stream));
            stream.Close();
            result = id;
        }

        return result;
    }

    public static MemoryStream DuplicateStream(Stream stream)
    {
        object[] array = new object[1];
        array[0] = stream;
        // The result is cast to MemoryStream, so any other returned type throws
        // InvalidCastException.
        return (MemoryStream)ServiceBootstrap.CreateService().eki(ServiceBootstrap.GetResourceStream(), ">te$h8OuL!", array);
    }

    public static MemoryStream ProcessStreamWithKey(Stream stream, string key)
    {
        object[] array = new object[2];
        array[0] = stream;
        array[1] = key;
        return (MemoryStream)ServiceBootstrap.CreateService().eki(ServiceBootstrap.GetResourceStream(), "F%fA)8OuL&", array);
    }

    public static MemoryStream ProcessStream(Stream stream)
    {
        object[] array = new object[1];
        array[0] = stream;
        return (MemoryStream)ServiceBootstrap.CreateService().eki(ServiceBootstrap.GetResourceStream(), "]hD3s8OuL\"", array);
    }

    public static MemoryStream RewriteTrailer(Stream stream)
    {
        stream.Position = 0L;
        byte[] array = new byte[stream.Length];
        stream.Read(array, 0, array.Length);
        // Looks for the last 0x0A byte. When there is none (-1) or it is the first byte, the data
        // comes back unchanged. Otherwise the four bytes after it overwrite bytes 0–3; for
        // example, with the newline at index 10 of 15 bytes, bytes 11–14 move to 0–3. Fewer than
        // four bytes after the newline makes Array.Copy throw.
        int num = Array.LastIndexOf<byte>(array, 10);
        if (num > 0 && num < array.Length)
        {
            byte[] array2 = new byte[4];
            Array.Copy(array, num + 1, array2, 0, 4);
            // The new stream wraps the same array, so the write changes that buffer. The position
            // is left at 4, not 0.
            MemoryStream memoryStream = new MemoryStream(array);
            memoryStream.Seek(0L, SeekOrigin.Begin);
            memoryStream.Write(array2, 0, array2.Length);
            return memoryStream;
        }

        Console.WriteLine(StringTable.bti(-2033494127));
        return new MemoryStream(array);
    }

    public static void Release(int id)
    {
        object syncObject = MemoryStreamStore.syncRoot;
        lock (syncObject)
        {
            // Unknown or already released IDs are ignored.
            if (MemoryStreamStore.streams.ContainsKey(id))
            {
                MemoryStreamStore.streams[id].Close();
                MemoryStreamStore.streams[id].Dispose();
                MemoryStreamStore.streams.Remove(id);
            }
        }
    }

    public static void ReleaseAll()
    {
        // Disposes every stored stream and empties the dictionary; the ID counter is not reset, so
        // later IDs keep increasing.
        foreach (MemoryStream memoryStream in MemoryStreamStore.streams.Values)
        {
            memoryStream.Dispose();
            memoryStream.Close();
        }

        MemoryStreamStore.streams.Clear();
    }

    public static MemoryStream Get(int id)
    {
        MemoryStream result;
        lock (MemoryStreamStore.syncRoot)
        {
            MemoryStream memoryStream;
            // Returns null for an unknown or released ID. The same instance is returned on every
            // call, so its position is shared between callers.
            MemoryStreamStore.streams.TryGetValue(id, out memoryStream);
            result = memoryStream;
        }

        return result;
    }
}
