/*
 * Removes random padding after a wrapped decrypting cipher has processed a block laid out as a
 * marker byte of 2, nonzero filler, a zero separator and then the message. Only decrypting ciphers
 * are accepted. The wrapper reports the inner limit minus ten as its own limit, the most message
 * bytes one block can hold.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;

internal sealed class RandomPaddingStream : IRandomSource, IDisposable
{
    private FailoverCipher cipher;
    private readonly byte[] buffer;
    private readonly int inputSize;
    private readonly int limit;

    public RandomPaddingStream(FailoverCipher policy)
    {
        if (policy == null)
        {
            throw new ArgumentNullException();
        }

        if (policy.IsEncrypting())
        {
            throw new NotSupportedException();
        }

        this.cipher = policy;
        this.buffer = new byte[policy.GetLimit()];
        this.inputSize = this.ComputeInputSize();
        this.limit = this.ComputeLimit();
    }

    private int ComputeInputSize()
    {
        return this.cipher.GetInputSize();
    }

    private int ComputeLimit()
    {
        // Ten bytes are kept back for the marker, at least eight filler bytes and the separator;
        // for example, a 128-byte block leaves 118.
        return this.cipher.GetLimit() - 10;
    }

    public int GetInputSize()
    {
        return this.inputSize;
    }

    public int GetLimit()
    {
        return this.limit;
    }

    public int Process(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset, RandomNumberGenerator random)
    {
        return this.Unpad(input, inputOffset, inputCount, output, outputOffset, random);
    }

    private int Unpad(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset, RandomNumberGenerator random)
    {
        int start;
        byte[] block;
        int blockSize = this.cipher.GetLimit();
        block = this.buffer;
        // The input is decoded into the shared buffer, whose length is the inner limit. The buffer
        // is reused on every call, so overlapping calls on one instance overwrite each other.
        this.cipher.Process(input, inputOffset, inputCount, block, 0, random);
        byte marker = block[0];
        int length;
        bool invalid = !(marker == 2);
        // The search starts after the marker and returns -1 when no zero byte is found; after the
        // increment that is 0, which fails the check that follows.
        start = RandomPaddingStream.FindSeparator(marker, block, 0, blockSize);
        start++;
        // A wrong marker and a separator that is too early throw the same exception. A separator
        // at index 9 gives start 10 and is accepted, which for a 128-byte block yields 118 bytes.
        if (invalid || start < 10)
        {
            throw new InvalidOperationException(StringTable.bti(-2033478231));
        }

        // Copies everything after the separator up to the end of the buffer, whatever the inner
        // cipher returned.
        length = blockSize - start;
        Buffer.BlockCopy(block, start, output, outputOffset, length);
        return length;
    }

    /// <summary>
    /// The marker argument is not used in the search.
    /// </summary>
    private static int FindSeparator(byte marker, byte[] block, int offset, int count)
    {
        for (int i = offset + 1; i != offset + count; i++)
        {
            if (block[i] == 0)
            {
                return i;
            }
        }

        return -1;
    }

    public void Dispose()
    {
        if (this.cipher != null)
        {
            this.cipher.Dispose();
            this.cipher = null;
        }
    }
}
