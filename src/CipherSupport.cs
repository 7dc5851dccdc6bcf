using System;
using System.Collections.Generic;
using System.IO;
using System.Numerics;
using System.Security.Cryptography;

/// <summary>
/// An integer key part (modulus, exponent or block) of the protector's ciphers, held as a
/// BigInteger. Bytes are read and written as a big-endian magnitude.
/// </summary>
internal sealed class BigKey
{
    private readonly BigInteger value;

    private BigKey(BigInteger value)
    {
        this.value = value;
    }

    public BigKey(int sign, byte[] magnitude) : this(sign, magnitude, 0, magnitude.Length)
    {
    }

    public BigKey(int sign, byte[] magnitude, int offset, int length)
    {
        value = new BigInteger(new ReadOnlySpan<byte>(magnitude, offset, length), isUnsigned: true, isBigEndian: true);
        if (sign < 0)
        {
            value = -value;
        }
    }

    public static BigKey eeq(ulong value)
    {
        return new BigKey(new BigInteger(value));
    }

    public int GetBitLength()
    {
        return (int)BigInteger.Abs(value).GetBitLength();
    }

    public int GetByteLength()
    {
        return (GetBitLength() + 7) / 8;
    }

    /// <summary>
    /// The protector's key operation, which is not part of this source: it refuses.
    /// </summary>
    public BigKey Apply(BigKey exponent, BigKey modulus)
    {
        throw new NotSupportedException(nameof(BigKey));
    }

    /// <summary>
    /// Writes GetByteLength() bytes at the offset and returns that count.
    /// </summary>
    public int WriteTo(byte[] buffer, int offset)
    {
        BigInteger.Abs(value).TryWriteBytes(new Span<byte>(buffer, offset, GetByteLength()), out int written, isUnsigned: true, isBigEndian: true);
        return written;
    }
}

/// <summary>
/// Whether the platform cipher of BlockCipher (ncrypt.dll) can be used.
/// </summary>
internal static class vx
{
    public static bool fnj()
    {
        return OperatingSystem.IsWindows();
    }
}

/// <summary>
/// The managed block cipher FailoverCipher falls back to. The protector's cipher is not part of
/// this source, so a block is refused.
/// </summary>
internal sealed class ManagedCipher : IRandomSource
{
    private readonly BitmapLayout layout = new BitmapLayout();

    public ManagedCipher(bool encrypting, DualHandlerOptions options)
    {
        layout.Initialize(encrypting, options);
    }

    public int GetInputSize()
    {
        return layout.ByteCount();
    }

    public int GetLimit()
    {
        return layout.PaddingBytes();
    }

    public int Process(byte[] input, int inputOffset, int count, byte[] output, int outputOffset, RandomNumberGenerator random)
    {
        throw new NotSupportedException(nameof(ManagedCipher));
    }
}

/// <summary>
/// The keyed hash CounterModeDeriveBytes derives with; the protector's own, not part of this
/// source, so it refuses.
/// </summary>
internal sealed class HmacProvider
{
    public int GetHashSize()
    {
        throw new NotSupportedException(nameof(HmacProvider));
    }

    public void SetKey(byte[] key)
    {
        throw new NotSupportedException(nameof(HmacProvider));
    }
}

/// <summary>
/// Settings of a DecryptingStream; the stream refuses, so the block size set here is not read.
/// </summary>
internal sealed class CipherParameters
{
    public void euy(int blockSize)
    {
    }
}

/// <summary>
/// The cipher source of a DecryptingStream, which refuses before asking it.
/// </summary>
internal sealed class PlainCipherProvider
{
}

/// <summary>
/// The stream StreamDecryptor reads a book through the protector's cipher with. That cipher is not
/// part of this source, so the stream refuses to be read.
/// </summary>
internal class InputStreamAdapter : Stream
{
    public InputStreamAdapter(Stream input, IRandomSource source)
    {
    }

    public override bool CanRead => false;

    public override bool CanSeek => false;

    public override bool CanWrite => false;

    public override long Length => throw Refused();

    public override long Position
    {
        get => throw Refused();
        set => throw Refused();
    }

    public override void Flush()
    {
    }

    public override int Read(byte[] buffer, int offset, int count) => throw Refused();

    public override long Seek(long offset, SeekOrigin origin) => throw Refused();

    public override void SetLength(long value) => throw Refused();

    public override void Write(byte[] buffer, int offset, int count) => throw Refused();

    private NotSupportedException Refused()
    {
        return new NotSupportedException(GetType().Name);
    }
}

internal sealed class DecryptingStream : InputStreamAdapter
{
    public DecryptingStream(Stream input, CipherParameters parameters, PlainCipherProvider provider, bool leaveOpen)
        : base(input, null)
    {
    }
}

/// <summary>
/// CascadeCipher2 keyed by the data and the seed; its frames are the protector's, not part of this
/// source, so it refuses to open one.
/// </summary>
internal sealed class FramedByteBuffer : CascadeCipher2
{
    public FramedByteBuffer(byte[] data, long seed) : base(data, seed)
    {
    }

    public byte[] Unframe(byte[] frame)
    {
        throw new NotSupportedException(nameof(FramedByteBuffer));
    }
}

/// <summary>
/// The one layer of each CascadeCipher in CascadeCipher2: the protector's cipher, which is not part
/// of this source, so it refuses.
/// </summary>
internal sealed class SymmetricCipher : SymmetricAlgorithm
{
    public override ICryptoTransform CreateEncryptor(byte[] key, byte[] iv)
    {
        throw new NotSupportedException(nameof(SymmetricCipher));
    }

    public override ICryptoTransform CreateDecryptor(byte[] key, byte[] iv)
    {
        throw new NotSupportedException(nameof(SymmetricCipher));
    }

    public override void GenerateIV()
    {
        throw new NotSupportedException(nameof(SymmetricCipher));
    }

    public override void GenerateKey()
    {
        throw new NotSupportedException(nameof(SymmetricCipher));
    }
}

internal static class MemoryZeroer
{
    public static void ato(ref char value)
    {
        value = '\0';
    }
}

/// <summary>
/// The plain in-memory store that StorageBootstrap falls back to when SecureByteBuffer fails.
/// </summary>
internal sealed class MemoryStorage : IByteReader
{
    private readonly List<byte> bytes = new List<byte>();

    public void ReadByte(int position, out byte value)
    {
        value = bytes[position];
    }

    public void TransformByte(int position, ref byte value)
    {
        // Like SecureByteBuffer, writing past the end fills the gap with zeros.
        while (bytes.Count <= position)
        {
            bytes.Add(0);
        }
        bytes[position] = value;
    }

    public int GetLength()
    {
        return bytes.Count;
    }

    public void Clear()
    {
        bytes.Clear();
    }

    public void Dispose()
    {
    }
}
