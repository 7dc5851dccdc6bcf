/*
 * Computes a SHA-1 digest incrementally: Update gathers bytes into 4-byte big-endian words,
 * ProcessWord stores each word and runs ProcessBlock once 16 words are held, and ProcessBlock
 * mixes that block into the chaining values h1 to h5. DoFinal pads the message through Finish,
 * writes the 20-byte digest and calls Reset, so the object can hash a new message. Clone and
 * CopyFrom copy the whole running state, so a partial hash can be forked.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

internal sealed class Sha1Hasher
{
	/// <summary>
	/// Holds up to three bytes that do not yet form a whole word; the fourth completes it.
	/// </summary>
	private byte[] buffer;

	private int bufferOffset;

	/// <summary>
	/// Total message bytes, turned into the bit length for padding.
	/// </summary>
	private long byteCount;

	private uint h1;

	private uint h2;

	private uint h3;

	private uint h4;

	private uint h5;

	private int wordOffset;

	/// <summary>
	/// Slots 0 to 15 hold the block's words; ProcessBlock fills 16 to 79 with the expanded
	/// schedule.
	/// </summary>
	private uint[] words = new uint[80];

	public Sha1Hasher()
	{
		buffer = new byte[4];
		Reset();
	}

	/// <summary>
	/// words is already allocated by its initializer, so CopyState only fills it, while buffer is
	/// allocated anew.
	/// </summary>
	public Sha1Hasher(Sha1Hasher source)
	{
		CopyState(source);
	}

	public void Update(byte input)
	{
		buffer[bufferOffset++] = input;
		if (bufferOffset == buffer.Length)
		{
			ProcessWord(buffer, 0);
			bufferOffset = 0;
		}
		byteCount++;
	}

	/// <summary>
	/// Negative lengths count as zero. A partly filled buffer is topped up first, then whole words
	/// are hashed straight from input, and the tail bytes are kept in buffer.
	/// </summary>
	public void Update(byte[] input, int offset, int length)
	{
		length = System.Math.Max(0, length);
		int index = 0;
		if (bufferOffset != 0)
		{
			while (index < length)
			{
				buffer[bufferOffset++] = input[offset + index++];
				if (bufferOffset == 4)
				{
					ProcessWord(buffer, 0);
					bufferOffset = 0;
					break;
				}
			}
		}
		// Whole-word bytes left after the top-up. Example: length 7 with an empty buffer gives (7
		// & -4) + 0 = 4, so one word is hashed from input and 3 bytes stay buffered.
		int limit = (length - index & -4) + index;
		while (index < limit)
		{
			ProcessWord(input, offset + index);
			index += 4;
		}
		while (index < length)
		{
			buffer[bufferOffset++] = input[offset + index++];
		}
		byteCount += length;
	}

	public void Finish()
	{
		// Captured before padding, because the padding bytes also pass through Update and raise
		// byteCount; a 0x80 byte is appended and zero bytes fill out the word.
		long bitLength = byteCount << 3;
		Update(128);
		while (bufferOffset != 0)
		{
			Update(0);
		}
		SetLength(bitLength);
		ProcessBlock();
	}

	public int BlockSize()
	{
		return 64;
	}

	private void CopyState(Sha1Hasher source)
	{
		buffer = new byte[source.buffer.Length];
		System.Buffer.BlockCopy(source.buffer, 0, buffer, 0, source.buffer.Length);
		bufferOffset = source.bufferOffset;
		byteCount = source.byteCount;
		h1 = source.h1;
		h2 = source.h2;
		h3 = source.h3;
		h4 = source.h4;
		h5 = source.h5;
		Array.Copy(source.words, 0, words, 0, source.words.Length);
		wordOffset = source.wordOffset;
	}

	public int DigestLength()
	{
		return 20;
	}

	public void ProcessWord(byte[] input, int offset) {
		words[wordOffset] = ReadUInt32(input, offset);
		if (++wordOffset == 16) {
			ProcessBlock();
		}
	}

	public void SetLength(long bitLength) {
		// With 15 words filled the length no longer fits, so that block is processed first and the
		// length goes into a fresh, cleared block.
		if (wordOffset > 14) {
			ProcessBlock();
		}
		words[14] = (uint)(bitLength >> 32);
		words[15] = (uint)bitLength;
	}

	/// <summary>
	/// Returns the digest length, 20; output needs 20 bytes from offset, written big-endian.
	/// </summary>
	public int DoFinal(byte[] output, int offset)
	{
		Finish();
		WriteUInt32(h1, output, offset);
		WriteUInt32(h2, output, offset + 4);
		WriteUInt32(h3, output, offset + 8);
		WriteUInt32(h4, output, offset + 12);
		WriteUInt32(h5, output, offset + 16);
		Reset();
		return 20;
	}

	public void Reset()
	{
		byteCount = 0L;
		bufferOffset = 0;
		Array.Clear(buffer, 0, buffer.Length);
		h1 = 1732584193u;
		h2 = 4023233417u;
		h3 = 2562383102u;
		h4 = 271733878u;
		h5 = 3285377520u;
		wordOffset = 0;
		Array.Clear(words, 0, words.Length);
	}

	private static uint Choose(uint x, uint y, uint z)
	{
		return (x & y) | (~x & z);
	}

	private static uint Parity(uint x, uint y, uint z)
	{
		return x ^ y ^ z;
	}

	private static uint Majority(uint x, uint y, uint z)
	{
		return (x & y) | (x & z) | (y & z);
	}

	private void ProcessBlock()
	{
		for (int i = 16; i < 80; i++)
		{
			// Each extra word is the XOR of four earlier ones rotated left by one bit.
			uint temp = words[i - 3] ^ words[i - 8] ^ words[i - 14] ^ words[i - 16];
			words[i] = (temp << 1) | (temp >> 31);
		}
		uint a = h1;
		uint b = h2;
		uint c = h3;
		uint d = h4;
		uint e = h5;
		int wordIndex = 0;
		// Each of the four loops runs four passes of five steps, 20 steps per stage and 80 in all;
		// the roles of a to e rotate between steps instead of being shuffled through a temporary.
		for (int j = 0; j < 4; j++)
		{
			e += ((a << 5) | (a >> 27)) + Choose(b, c, d) + words[wordIndex++] + 0x5A827999;
			b = (b << 30) | (b >> 2);
			d += ((e << 5) | (e >> 27)) + Choose(a, b, c) + words[wordIndex++] + 0x5A827999;
			a = (a << 30) | (a >> 2);
			c += ((d << 5) | (d >> 27)) + Choose(e, a, b) + words[wordIndex++] + 0x5A827999;
			e = (e << 30) | (e >> 2);
			b += ((c << 5) | (c >> 27)) + Choose(d, e, a) + words[wordIndex++] + 0x5A827999;
			d = (d << 30) | (d >> 2);
			a += ((b << 5) | (b >> 27)) + Choose(c, d, e) + words[wordIndex++] + 0x5A827999;
			c = (c << 30) | (c >> 2);
		}
		for (int k = 0; k < 4; k++)
		{
			e += ((a << 5) | (a >> 27)) + Parity(b, c, d) + words[wordIndex++] + 0x6ED9EBA1;
			b = (b << 30) | (b >> 2);
			d += ((e << 5) | (e >> 27)) + Parity(a, b, c) + words[wordIndex++] + 0x6ED9EBA1;
			a = (a << 30) | (a >> 2);
			c += ((d << 5) | (d >> 27)) + Parity(e, a, b) + words[wordIndex++] + 0x6ED9EBA1;
			e = (e << 30) | (e >> 2);
			b += ((c << 5) | (c >> 27)) + Parity(d, e, a) + words[wordIndex++] + 0x6ED9EBA1;
			d = (d << 30) | (d >> 2);
			a += ((b << 5) | (b >> 27)) + Parity(c, d, e) + words[wordIndex++] + 0x6ED9EBA1;
			c = (c << 30) | (c >> 2);
		}
		for (int l = 0; l < 4; l++)
		{
			e += ((a << 5) | (a >> 27)) + Majority(b, c, d) + words[wordIndex++] + 0x8F1BBCDC;
			b = (b << 30) | (b >> 2);
			d += ((e << 5) | (e >> 27)) + Majority(a, b, c) + words[wordIndex++] + 0x8F1BBCDC;
			a = (a << 30) | (a >> 2);
			c += ((d << 5) | (d >> 27)) + Majority(e, a, b) + words[wordIndex++] + 0x8F1BBCDC;
			e = (e << 30) | (e >> 2);
			b += ((c << 5) | (c >> 27)) + Majority(d, e, a) + words[wordIndex++] + 0x8F1BBCDC;
			d = (d << 30) | (d >> 2);
			a += ((b << 5) | (b >> 27)) + Majority(c, d, e) + words[wordIndex++] + 0x8F1BBCDC;
			c = (c << 30) | (c >> 2);
		}
		for (int m = 0; m < 4; m++)
		{
			e += ((a << 5) | (a >> 27)) + Parity(b, c, d) + words[wordIndex++] + 0xCA62C1D6;
			b = (b << 30) | (b >> 2);
			d += ((e << 5) | (e >> 27)) + Parity(a, b, c) + words[wordIndex++] + 0xCA62C1D6;
			a = (a << 30) | (a >> 2);
			c += ((d << 5) | (d >> 27)) + Parity(e, a, b) + words[wordIndex++] + 0xCA62C1D6;
			e = (e << 30) | (e >> 2);
			b += ((c << 5) | (c >> 27)) + Parity(d, e, a) + words[wordIndex++] + 0xCA62C1D6;
			d = (d << 30) | (d >> 2);
			a += ((b << 5) | (b >> 27)) + Parity(c, d, e) + words[wordIndex++] + 0xCA62C1D6;
			c = (c << 30) | (c >> 2);
		}
		// The block result is added to the chaining values, and words 0 to 15 are cleared; the
		// padding in Finish relies on these zeros for the words between the last data word and the
		// length.
		h1 += a;
		h2 += b;
		h3 += c;
		h4 += d;
		h5 += e;
		wordOffset = 0;
		Array.Clear(words, 0, 16);
	}

	private static void WriteUInt32(uint value, byte[] output, int offset)
	{
		output[offset] = (byte)(value >> 24);
		output[offset + 1] = (byte)(value >> 16);
		output[offset + 2] = (byte)(value >> 8);
		output[offset + 3] = (byte)value;
	}

	private static uint ReadUInt32(byte[] input, int offset)
	{
		// Reads four bytes as one big-endian word.
		return (uint)input[offset] << 24 | (uint)(input[offset + 1] << 16) | (uint)(input[offset + 2] << 8) | input[offset + 3];
	}

	public Sha1Hasher Clone()
	{
		return new Sha1Hasher(this);
	}

	public void CopyFrom(Sha1Hasher source)
	{
		CopyState(source);
	}
}
