/*
 * Encrypts a value or byte array block by block. ToBytes turns integers into big-endian bytes,
 * strings into UTF-16 bytes and sequences into their concatenated parts. EncryptBytes pads the
 * data to whole input blocks with bytes derived from the data and key, runs XxteaCipher over the
 * padded buffer, and then hands each block to the IRandomSource, which writes a fixed-size output
 * block. EncryptObject chains the two steps and turns its 64-bit key into eight big-endian bytes.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

internal static class BlockCipherHelper {

    public static byte[] EncryptObject(object onsoz, ulong sifre, IRandomSource algoritma, RandomNumberGenerator rng) {
        return EncryptBytes(ToBytes(onsoz), ToBytes(sifre), algoritma, rng);
    }

    /// <summary>
    /// Output length is GetLimit() times the block count, so 20 input bytes with an input size of
    /// 16 always give two output blocks. Empty input throws ArgumentException.
    /// </summary>
    public static byte[] EncryptBytes(byte[] onsoz, byte[] sifre, IRandomSource algoritma, RandomNumberGenerator rng) {

        var len = onsoz.Length;
        if (len == 0) {
            throw new ArgumentException();
        }

        int num = algoritma.GetInputSize();
        int outputSize = algoritma.GetLimit();

        int num2 = len % num;

        // Ceiling division: len 20 and num 16 give (20 + 15) / 16 = 2 blocks.
        int num3 = (len + (num - 1)) / num;

        byte[] block;

        byte[] text;
        byte[] salt;
        if (num2 == 0)
        {
            text = new byte[len];
            Buffer.BlockCopy(onsoz, 0, text, 0, len);
        }
        else
        {
            int iterations = GetIterationCount(num2);
            // The padding bytes are derived from both the plaintext and the key, so the same input
            // and key give the same padding.
            salt = new FallbackPasswordDeriveBytes(onsoz, sifre, iterations).GetBytes(num);

            if (num3 == 1)
            {
                // With a single partial block, the derived array itself becomes the buffer. It is
                // exactly num bytes long, so the data copy below fits.
                text = salt;
            }
            else
            {
                // block array
                text = new byte[num * num3];

                // Derived bytes go only into the last block. With len 20 and num 16 they fill
                // 16..31, and the data copy below then overwrites 16..19, leaving 20..31 as
                // padding.
                Buffer.BlockCopy(salt, 0, text, num * (num3 - 1), num);
            }
            Buffer.BlockCopy(onsoz, 0, text, 0, onsoz.Length);
        }
        // The range is rounded down to whole 4-byte words, so a 30-byte buffer passes 28 bytes to
        // XxteaCipher and leaves the last 2 as they are for this step.
        XxteaCipher.EncryptBytes(text, 0, text.Length / 4 * 4, sifre);
        block = new byte[algoritma.GetLimit() * num3];

        // Input offsets step by num and output offsets by outputSize, so the input and output
        // block sizes may differ. The same rng is passed for every block.
        for (int i = 0; i < num3; i++)
        {
            algoritma.Process(text, num * i, num, block, outputSize * i, rng);
        }
        return block;
    }

    /// <summary>
    /// Tails shorter than 8 bytes get 200 derivation iterations and longer tails get 1, so a 4-byte
    /// tail uses 200.
    /// </summary>
    private static int GetIterationCount(int num) {
        if (num < 8) {
            return 200;
        }
        return 1;
    }

    /// <summary>
    /// Signed integers are written through their unsigned bit pattern, so (int)-1 becomes FF FF FF
    /// FF. A byte[] comes back as the same instance. byte[] and string are tested before
    /// IEnumerable so they are not split into elements. Other sequences are flattened recursively,
    /// and any other type throws ArgumentOutOfRangeException.
    /// </summary>
    public static byte[] ToBytes(object obj)
	{
		if (obj is sbyte)
		{
			sbyte value = (sbyte)obj;
			return new byte[]
			{
				(byte)value
			};
		}
		if (obj is byte)
		{
			byte b = (byte)obj;
			return new byte[]
			{
				b
			};
		}
		if (obj is short)
		{
			short num = (short)obj;
			return BlockCipherHelper.ToBytes(num);
		}
		if (obj is ushort)
		{
			ushort num2 = (ushort)obj;
			return BlockCipherHelper.ToBytes(num2);
		}
		if (obj is int)
		{
			int num3 = (int)obj;
			return BlockCipherHelper.ToBytes(num3);
		}
		if (obj is uint)
		{
			uint num4 = (uint)obj;
			return BlockCipherHelper.ToBytes(num4);
		}
		if (obj is long)
		{
			long num5 = (long)obj;
			return BlockCipherHelper.ToBytes(num5);
		}
		if (obj is ulong)
		{
			ulong num6 = (ulong)obj;
			return BlockCipherHelper.ToBytes(num6);
		}
		byte[] array = obj as byte[];
		if (array != null)
		{
			return array;
		}
		string text = obj as string;
		if (text != null)
		{
			// Encoding.Unicode is UTF-16 little-endian with two bytes per char, so "AB" gives 41
			// 00 42 00.
			return Encoding.Unicode.GetBytes(text);
		}
		if (!(obj is System.Collections.IEnumerable))
		{
			throw new ArgumentOutOfRangeException(StringTable.bti(-2033478100));
		}

		// Each element goes through ToBytes again, so nested sequences flatten, and an empty
		// sequence yields an empty array.
		MemoryStream memoryStream = new MemoryStream();
		foreach (object obj2 in ((System.Collections.IEnumerable)obj))
		{
			byte[] array2 = BlockCipherHelper.ToBytes(obj2);
			memoryStream.Write(array2, 0, array2.Length);
		}
		return memoryStream.ToArray();
	}

	private static byte[] ToBytes(short num)
	{
		return BlockCipherHelper.ToBytes((ushort)num);
	}

	/// <summary>
	/// The high byte comes first, so 0x1234 gives 12 34.
	/// </summary>
	private static byte[] ToBytes(ushort num)
	{
		return new byte[]
		{
			(byte)((int)num >> 8),
			(byte)num
		};
	}

	private static byte[] ToBytes(int num)
	{
		return BlockCipherHelper.ToBytes((uint)num);
	}

	private static byte[] ToBytes(uint num)
	{
		return new byte[]
		{
			(byte)(num >> 24),
			(byte)(num >> 16),
			(byte)(num >> 8),
			(byte)num
		};
	}

	private static byte[] ToBytes(long num)
	{
		return BlockCipherHelper.ToBytes((ulong)num);
	}

	private static byte[] ToBytes(ulong num)
	{
		return new byte[]
		{
			(byte)(num >> 56),
			(byte)(num >> 48),
			(byte)(num >> 40),
			(byte)(num >> 32),
			(byte)(num >> 24),
			(byte)(num >> 16),
			(byte)(num >> 8),
			(byte)num
		};
	}
}
