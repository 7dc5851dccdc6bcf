using System;

/// <summary>
/// The platform cipher calls of BlockCipher. They belong to the protector's hidden runtime, which
/// is not part of this source, so they refuse.
/// </summary>
internal static class NCryptNative
{
    public static uint NCryptEncrypt(SafeKeyHandle key, byte[] input, int inputSize, IntPtr paddingInfo, byte[] output, int outputSize, out int resultSize, int flags)
    {
        throw new NotSupportedException(nameof(NCryptNative));
    }

    public static uint NCryptImportKey(SafeProviderHandle provider, IntPtr importKey, string blobType, IntPtr parameterList, out SafeKeyHandle key, byte[] data, int dataSize, uint flags)
    {
        throw new NotSupportedException(nameof(NCryptNative));
    }

    public static uint NCryptOpenStorageProvider(out SafeProviderHandle provider, string providerName, uint flags)
    {
        throw new NotSupportedException(nameof(NCryptNative));
    }

    public static void ThrowIfFailed(uint status)
    {
        if (status != 0)
        {
            throw new InvalidOperationException(status.ToString());
        }
    }

    public struct KeyBlobHeader
    {
        public uint Version;
        public int Length;
        public int Usage;
        public int Algorithm;
    }

    public sealed class SafeKeyHandle : IDisposable
    {
        public void Dispose()
        {
        }
    }

    public sealed class SafeProviderHandle : IDisposable
    {
        public void Dispose()
        {
        }
    }
}
