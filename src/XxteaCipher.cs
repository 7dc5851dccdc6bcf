/*
 * Encrypts a byte range in place with XXTEA. The bytes are read as little-endian 32-bit words,
 * mixed over a number of passes that depends on the word count, and written back over the same
 * range. The key is packed into four words the same way. EncryptBytes calls the helpers in order:
 * pack, encrypt, unpack.
 */
#pragma warning disable
using System;

internal static class XxteaCipher
{
    /** Encrypts the given range of the byte array in place with the XXTEA algorithm. */
    public static void EncryptBytes(byte[] data, int offset, int length, byte[] key)
    {
        if (data.Length == 0 || data.Length == 0)
        {
            return;
        }
        // The range must fit in data, hold whole words and span at least two words. On a 16-byte
        // array, offset 4 with length 12 passes and length 10 fails.
        if (offset + length > data.Length || length % 4 != 0 || length < 8)
        {
            throw new ArgumentException(StringTable.bti(-2033476503));
        }
        // A key shorter than 16 bytes leaves the upper key words zero. Only whole words are read,
        // so a 10-byte key also drops its last two bytes.
        if (key == null || key.Length > 16)
        {
            throw new ArgumentNullException(StringTable.bti(-2033476510));
        }
        uint[] words = new uint[length / 4];
        ToUInt32Array(data, offset, length, words, 0);
        uint[] keyWords = new uint[4];
        ToUInt32Array(key, 0, key.Length, keyWords, 0);
        EncryptBlock(words, keyWords);
        ToByteArray(words, 0, words.Length, data, offset);
    }

    /** Mixing function of the XXTEA algorithm */
    private static uint Mix(uint sum, uint y, uint z, int p, uint e, uint[] key)
    {
        // Each step combines shifts of the neighboring words y and z with the running sum and a
        // key word chosen by the low two bits of p XOR e.
        uint result = (z >> 5 ^ y << 2) + (y >> 3 ^ z << 4) ^ (sum ^ y) + (key[p & 3 ^ e] ^ z);
        return result;
    }

    private static void EncryptBlock(uint[] words, uint[] key)
    {
        int p;
        int n = words.Length - 1;
        if (n < 1)
        {
            return;
        }
        uint sum;
        uint z = words[n];
        sum = 0u;
        uint y, mixed;
        // Passes equal 6 plus 52 divided by the word count: 2 words give 32 passes, 4 give 19, and
        // 53 or more give the minimum of 6.
        int rounds = 6 + 52 / (n + 1);
        while (0 < rounds--)
        {
            // The sum grows by a fixed constant each pass and wraps in unsigned arithmetic. e
            // takes bits 2 and 3 of the sum.
            sum += 2654435769u;
            uint e = sum >> 2 & 3u;
            // Each word is updated from its successor y and the just-updated predecessor z, so a
            // change ripples forward through the block.
            for (p = 0; p < n; p++)
            {
                y = words[p + 1];
                mixed = (words[p] += Mix(sum, y, z, p, e, key));
                z = mixed;
            }
            // After the loop p equals n, and the last word wraps around, using the first word as
            // its successor.
            y = words[0];
            mixed = (words[n] += Mix(sum, y, z, p, e, key));
            z = mixed;
        }
    }

    /** Converts byte[] to uint[] */
    private static uint[] ToUInt32Array(byte[] source, int sourceOffset, int byteCount, uint[] destination, int destinationOffset)
    {
        // Packs bytes little-endian, so 01 02 03 04 becomes 0x04030201. Bytes beyond the last
        // whole word are ignored.
        if (sourceOffset + byteCount > source.Length)
        {
            throw new ArgumentException();
        }
        int wordCount = byteCount / 4;
        if (destinationOffset + wordCount > destination.Length)
        {
            throw new ArgumentException();
        }
        for (int end = sourceOffset + wordCount * 4, i = sourceOffset; i < end; i += 4)
        {
            destination[destinationOffset + (i - sourceOffset) / 4] = (uint)(source[i] | (uint)source[i + 1] << 8 | (uint)source[i + 2] << 16 | (uint)source[i + 3] << 24);
        }
        return destination;
    }

    /** Converts uint[] to byte[] */
    private static void ToByteArray(uint[] source, int sourceOffset, int wordCount, byte[] destination, int destinationOffset)
    {
        if (sourceOffset + wordCount > source.Length)
        {
            throw new ArgumentException();
        }
        int byteCount = wordCount * 4;
        if (destinationOffset + byteCount > destination.Length)
        {
            throw new ArgumentException();
        }
        // Writes each word back low byte first, the reverse of ToUInt32Array.
        for (int end = destinationOffset + byteCount, i = destinationOffset; i < end; i += 4)
        {
            uint word = source[(i - destinationOffset) / 4 + sourceOffset];
            destination[i] = (byte)word;
            destination[i + 1] = (byte)(word >> 8);
            destination[i + 2] = (byte)(word >> 16);
            destination[i + 3] = (byte)(word >> 24);
        }
    }
}
