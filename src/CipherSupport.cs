using System;
using System.Collections.Generic;
using System.IO;
using System.Numerics;
using System.Security.Cryptography;

/// <summary>
/// An arbitrary-precision integer (an RSA modulus, exponent or block) over BigInteger. Bytes are
/// read and written as a big-endian magnitude.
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
    /// This value raised to the exponent, modulo the modulus.
    /// </summary>
    public BigKey Apply(BigKey exponent, BigKey modulus)
    {
        return new BigKey(BigInteger.ModPow(value, exponent.value, modulus.value));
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
/// The managed RSA block cipher: each block is raised to the key's exponent through BitmapLayout.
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
        return layout.WritePadding(layout.ReadBlock(layout.CreateBlock(input, inputOffset, count)), output, outputOffset);
    }
}

/// <summary>
/// HMAC (RFC 2104) over Sha1Hasher.
/// </summary>
internal sealed class HmacProvider
{
    private readonly Sha1Hasher hasher = new Sha1Hasher();

    private readonly byte[] keyBlock = new byte[64];

    public int GetHashSize()
    {
        return hasher.DigestLength();
    }

    public void SetKey(byte[] key)
    {
        // A key longer than the 64-byte block is hashed first; a shorter one is padded with zeros.
        Array.Clear(keyBlock, 0, keyBlock.Length);
        if (key.Length > keyBlock.Length)
        {
            hasher.Update(key, 0, key.Length);
            hasher.DoFinal(keyBlock, 0);
        }
        else
        {
            Buffer.BlockCopy(key, 0, keyBlock, 0, key.Length);
        }
    }

    /// <summary>
    /// The HMAC of the parts joined in order.
    /// </summary>
    public byte[] ComputeHash(params byte[][] parts)
    {
        byte[] digest = new byte[GetHashSize()];
        UpdateKey(0x36);
        foreach (byte[] part in parts)
        {
            hasher.Update(part, 0, part.Length);
        }
        hasher.DoFinal(digest, 0);
        UpdateKey(0x5c);
        hasher.Update(digest, 0, digest.Length);
        hasher.DoFinal(digest, 0);
        return digest;
    }

    private void UpdateKey(byte pad)
    {
        foreach (byte keyByte in keyBlock)
        {
            hasher.Update((byte)(keyByte ^ pad));
        }
    }
}

/// <summary>
/// Settings of a DecryptingStream: the size of the blocks it reads.
/// </summary>
internal sealed class CipherParameters
{
    private int blockSize;

    public int GetBlockSize()
    {
        return blockSize;
    }

    public void euy(int value)
    {
        blockSize = value;
    }
}

/// <summary>
/// Gives the cipher of data that is already plain: each block comes out as it went in.
/// </summary>
internal sealed class PlainCipherProvider
{
    public IRandomSource Create(CipherParameters parameters)
    {
        return new PlainCipher(parameters.GetBlockSize());
    }

    private sealed class PlainCipher : IRandomSource
    {
        private readonly int blockSize;

        public PlainCipher(int blockSize)
        {
            this.blockSize = blockSize;
        }

        public int GetInputSize()
        {
            return blockSize;
        }

        public int GetLimit()
        {
            return blockSize;
        }

        public int Process(byte[] input, int inputOffset, int count, byte[] output, int outputOffset, RandomNumberGenerator random)
        {
            Buffer.BlockCopy(input, inputOffset, output, outputOffset, count);
            return count;
        }
    }
}

/// <summary>
/// A read-only stream of what the source makes of the input, one input block at a time.
/// </summary>
internal class InputStreamAdapter : Stream
{
    private readonly Stream input;

    private readonly IRandomSource source;

    private readonly bool leaveOpen;

    private readonly byte[] block;

    private readonly byte[] output;

    private int outputOffset;

    private int outputCount;

    public InputStreamAdapter(Stream input, IRandomSource source, bool leaveOpen = false)
    {
        this.input = input;
        this.source = source;
        this.leaveOpen = leaveOpen;
        block = new byte[source.GetInputSize()];
        output = new byte[source.GetLimit()];
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
        while (outputOffset == outputCount)
        {
            int read = 0;
            int last;
            while (read < block.Length && (last = input.Read(block, read, block.Length - read)) > 0)
            {
                read += last;
            }
            if (read == 0)
            {
                return 0;
            }
            outputCount = source.Process(block, 0, read, output, 0, null);
            outputOffset = 0;
        }
        count = Math.Min(count, outputCount - outputOffset);
        Buffer.BlockCopy(output, outputOffset, buffer, offset, count);
        outputOffset += count;
        return count;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && !leaveOpen)
        {
            input.Dispose();
        }
        base.Dispose(disposing);
    }

    public override bool CanRead => true;

    public override bool CanSeek => false;

    public override bool CanWrite => false;

    public override long Length => throw new NotSupportedException();

    public override long Position
    {
        get => throw new NotSupportedException();
        set => throw new NotSupportedException();
    }

    public override void Flush()
    {
    }

    public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();

    public override void SetLength(long value) => throw new NotSupportedException();

    public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();
}

internal sealed class DecryptingStream : InputStreamAdapter
{
    public DecryptingStream(Stream input, CipherParameters parameters, PlainCipherProvider provider, bool leaveOpen)
        : base(input, provider.Create(parameters), leaveOpen)
    {
    }
}

/// <summary>
/// CascadeCipher2 keyed by the data and the seed. A frame is the length as 4 little-endian bytes,
/// then the bytes, padded to PaddedLength.
/// </summary>
internal sealed class FramedByteBuffer : CascadeCipher2
{
    public FramedByteBuffer(byte[] data, long seed) : base(data, seed)
    {
    }

    /// <summary>
    /// Decrypts an encrypted frame and returns the bytes it holds.
    /// </summary>
    public byte[] Unframe(byte[] frame)
    {
        byte[] buffer = Transform(frame, false);
        byte[] result = new byte[ReadInt32(buffer, 0)];
        Buffer.BlockCopy(buffer, 4, result, 0, result.Length);
        return result;
    }
}

/// <summary>
/// AES as the one layer of each CascadeCipher in CascadeCipher2; key and IV come from the caller.
/// </summary>
internal sealed class SymmetricCipher : SymmetricAlgorithm
{
    public SymmetricCipher()
    {
        LegalBlockSizesValue = new[] { new KeySizes(128, 128, 0) };
        LegalKeySizesValue = new[] { new KeySizes(128, 256, 64) };
        BlockSizeValue = 128;
        KeySizeValue = 256;
    }

    public override ICryptoTransform CreateEncryptor(byte[] key, byte[] iv)
    {
        return CreateAes().CreateEncryptor(key, iv);
    }

    public override ICryptoTransform CreateDecryptor(byte[] key, byte[] iv)
    {
        return CreateAes().CreateDecryptor(key, iv);
    }

    public override void GenerateIV()
    {
        throw new NotSupportedException();
    }

    public override void GenerateKey()
    {
        throw new NotSupportedException();
    }

    private Aes CreateAes()
    {
        Aes aes = Aes.Create();
        aes.Mode = Mode;
        aes.Padding = Padding;
        return aes;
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
