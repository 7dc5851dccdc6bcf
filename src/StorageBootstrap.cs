/*
 * Picks a byte storage: a SecureByteBuffer if it constructs and passes a round-trip self-test,
 * otherwise a MemoryStorage. A buffer that fails or throws is disposed before the fallback, and
 * thread abort or interrupt exceptions propagate.
 */
using System;
using System.Threading;

internal static class StorageBootstrap
{
    public static IByteReader CreateStorage()
    {
        return TryCreateSecureStorage() ?? new MemoryStorage();
    }

    private static IByteReader TryCreateSecureStorage()
    {
        SecureByteBuffer buffer = null;
        try
        {
            buffer = new SecureByteBuffer();
            if (!PassesSelfTest(buffer))
            {
                buffer.Dispose();
                return null;
            }
            return buffer;
        }
        catch (Exception exception) when (!IsFatal(exception))
        {
            buffer?.Dispose();
            return null;
        }
    }

    private static bool IsFatal(Exception exception)
    {
        return exception is ThreadAbortException || exception is ThreadInterruptedException;
    }

    private static bool PassesSelfTest(IByteReader storage)
    {
        // Each sample is passed to TransformByte at its index, then the length must be 3 and each
        // byte read back must match.
        byte[] sample = { 0, 130, 255 };
        for (int index = 0; index < sample.Length; index++)
        {
            byte value = sample[index];
            storage.TransformByte(index, ref value);
        }

        if (storage.GetLength() != sample.Length)
            return false;

        for (int index = 0; index < sample.Length; index++)
        {
            byte stored;
            storage.ReadByte(index, out stored);
            if (stored != sample[index])
                return false;
        }

        // The buffer is accepted only if Clear then leaves its length at zero.
        storage.Clear();
        if (storage.GetLength() != 0)
            return false;

        return true;
    }
}
