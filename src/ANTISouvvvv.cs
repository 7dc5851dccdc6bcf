/*
 * Provides stream and key-level helpers: shared default settings, a Stream wrapper that can be
 * disposed without disposing what it wraps, and a fixed-size block transform backed by Windows CNG
 * (NCrypt). BlockCipher.Create builds the transform from DualHandlerOptions. The constructor
 * derives block sizes from the primary part's bit length, opens a storage provider, packs a key
 * blob through BuildHeader and WriteHeader, and imports it. Process then transforms one block per
 * call with the imported key, reusing two lazily allocated buffers, and Dispose releases both
 * native handles.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

internal sealed class Defaults
{
	/// <summary>
	/// Both fields are static and writable, so any code can change these shared defaults.
	/// </summary>
	public static string SettingName = StringTable.bti(-2033475376);

	public static int DefaultLevel = 1;
}

/// <summary>
/// Forwards every Stream member to the wrapped stream. Disposing only drops the reference, so the
/// inner stream stays open and stays with whoever created it. After disposal the Can* properties
/// report false and the other members throw ObjectDisposedException through EnsureNotDisposed.
/// </summary>
internal sealed class NonClosingStream : Stream
{
	private Stream innerStream;

	public override bool CanRead
	{
		get
		{
			Stream stream = innerStream;
			if (stream != null)
			{
				return stream.CanRead;
			}
			return false;
		}
	}

	public override bool CanSeek
	{
		get
		{
			Stream stream = innerStream;
			if (stream != null)
			{
				return stream.CanSeek;
			}
			return false;
		}
	}

	public override bool CanWrite
	{
		get
		{
			Stream stream = innerStream;
			if (stream != null)
			{
				return stream.CanWrite;
			}
			return false;
		}
	}

	public override long Length
	{
		get
		{
			EnsureNotDisposed();
			return innerStream.Length;
		}
	}

	public override long Position
	{
		get
		{
			EnsureNotDisposed();
			return innerStream.Position;
		}
		set
		{
			EnsureNotDisposed();
			innerStream.Position = value;
		}
	}

	public NonClosingStream(Stream stream)
	{
		if (stream == null)
		{
			throw new ArgumentNullException(StringTable.bti(-2033495902));
		}
		innerStream = stream;
	}

	public override IAsyncResult BeginRead(byte[] buffer, int offset, int count, AsyncCallback callback, object state)
	{
		EnsureNotDisposed();
		return innerStream.BeginRead(buffer, offset, count, callback, state);
	}

	public override IAsyncResult BeginWrite(byte[] buffer, int offset, int count, AsyncCallback callback, object state)
	{
		EnsureNotDisposed();
		return innerStream.BeginWrite(buffer, offset, count, callback, state);
	}

	public override int EndRead(IAsyncResult asyncResult)
	{
		EnsureNotDisposed();
		return innerStream.EndRead(asyncResult);
	}

	public override void EndWrite(IAsyncResult asyncResult)
	{
		EnsureNotDisposed();
		innerStream.EndWrite(asyncResult);
	}

	public override void Flush()
	{
		EnsureNotDisposed();
		innerStream.Flush();
	}

	public override int Read(byte[] buffer, int offset, int count)
	{
		EnsureNotDisposed();
		return innerStream.Read(buffer, offset, count);
	}

	public override int ReadByte()
	{
		EnsureNotDisposed();
		return innerStream.ReadByte();
	}

	public override long Seek(long offset, SeekOrigin origin)
	{
		EnsureNotDisposed();
		return innerStream.Seek(offset, origin);
	}

	public override void SetLength(long value)
	{
		EnsureNotDisposed();
		innerStream.SetLength(value);
	}

	public override void Write(byte[] buffer, int offset, int count)
	{
		EnsureNotDisposed();
		innerStream.Write(buffer, offset, count);
	}

	public override void WriteByte(byte value)
	{
		EnsureNotDisposed();
		innerStream.WriteByte(value);
	}

	protected Stream GetInnerStream()
	{
		return innerStream;
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			innerStream = null;
		}
		base.Dispose(disposing);
	}

	private void EnsureNotDisposed()
	{
		if (innerStream == null)
		{
			throw new ObjectDisposedException(GetType().Name);
		}
	}
}

internal sealed class BlockCipher : IRandomSource, IDisposable
{
	protected NCryptNative.SafeProviderHandle contextHandle;

	protected NCryptNative.SafeKeyHandle keyHandle;

	protected int blockSize;

	private int inputBlockSize;

	private int outputBlockSize;

	private byte[] inputBuffer;

	private byte[] outputBuffer;

	private bool buffersReady;

	/// <summary>
	/// Shared by all instances. Once one Create call finds the check false or a constructor throws,
	/// every later Create returns null without trying again.
	/// </summary>
	private static bool isSupported = true;

	protected BlockCipher(bool encrypt, DualHandlerOptions options)
	{
		if (options == null)
		{
			throw new ArgumentNullException(StringTable.bti(-2033476544));
		}
		int num = options.GetPrimary().GetBitLength();
		blockSize = GetByteLength(num);
		SetInputBlockSize(GetInputBlockSize(num, encrypt));
		SetOutputBlockSize(GetOutputBlockSize(num, encrypt));
		// Any failing NCrypt status throws through ThrowIfFailed. Create catches it, marks the
		// feature unsupported and returns null.
		NCryptNative.ThrowIfFailed(NCryptNative.NCryptOpenStorageProvider(out contextHandle, StringTable.bti(-2033476621), 0u));
		string blobType;
		byte[] array = BuildKeyBlob(options, out blobType);
		NCryptNative.ThrowIfFailed(NCryptNative.NCryptImportKey(contextHandle, IntPtr.Zero, blobType, IntPtr.Zero, out keyHandle, array, array.Length, 64u));
	}

	public static BlockCipher Create(bool encrypt, DualHandlerOptions options)
	{
		if (!isSupported)
		{
			return null;
		}
		if (!vx.fnj())
		{
			isSupported = false;
			return null;
		}
		BlockCipher cipher = null;
		try
		{
			cipher = new BlockCipher(encrypt, options);
		}
		catch
		{
			if (cipher != null)
			{
				cipher.Dispose();
			}
			isSupported = false;
			return null;
		}
		return cipher;
	}

	public int GetInputSize()
	{
		return inputBlockSize;
	}

	private void SetInputBlockSize(int value)
	{
		inputBlockSize = value;
	}

	public int GetLimit()
	{
		return outputBlockSize;
	}

	private void SetOutputBlockSize(int value)
	{
		outputBlockSize = value;
	}

	/// <summary>
	/// Encrypt mode reads a block one byte shorter than the key and writes a full key-length block;
	/// decrypt mode is the reverse. For a 1024-bit key, encrypt takes (1024-1)/8 = 127 bytes and
	/// gives (1024+7)/8 = 128, while decrypt takes 128 and gives 127.
	/// </summary>
	private static int GetInputBlockSize(int keySize, bool encrypt)
	{
		if (!encrypt)
		{
			return (keySize + 7) / 8;
		}
		return (keySize - 1) / 8;
	}

	private static int GetOutputBlockSize(int keySize, bool encrypt)
	{
		if (!encrypt)
		{
			return (keySize - 1) / 8;
		}
		return (keySize + 7) / 8;
	}

	/// <summary>
	/// Rounds bits up to whole bytes, so 1025 bits give 129 bytes.
	/// </summary>
	private static int GetByteLength(int keySize)
	{
		return (keySize + 7) / 8;
	}

	/// <summary>
	/// The buffers are allocated on the first Process call and reused afterwards. Both are
	/// blockSize long, and concurrent Process calls on one instance would share them.
	/// </summary>
	private void EnsureBuffers()
	{
		if (!buffersReady)
		{
			inputBuffer = new byte[blockSize];
			outputBuffer = new byte[blockSize];
			buffersReady = true;
		}
	}

	/// <summary>
	/// Right-aligns the input in inputBuffer behind leading zeros, runs it through NCryptEncrypt
	/// and copies the last GetLimit() bytes of the result. With a 128-byte block and 127 input
	/// bytes, index 0 is cleared and the data lands at index 1. If 128 bytes come back in encrypt
	/// mode, the copy starts at 128 - 128 = 0. An inputCount above blockSize gives a negative
	/// offset, and BlockCopy throws.
	/// </summary>
	public int Process(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset, RandomNumberGenerator random)
	{
		EnsureBuffers();
		byte[] array = inputBuffer;
		int num = array.Length - inputCount;
		if (num > 0)
		{
			// The buffer is reused, so the leading bytes are cleared on every call. Otherwise
			// bytes from a longer earlier input would stay in front of the new data.
			Array.Clear(array, 0, num);
		}
		Buffer.BlockCopy(input, inputOffset, array, num, inputCount);
		int written;
		NCryptNative.ThrowIfFailed(NCryptNative.NCryptEncrypt(keyHandle, array, array.Length, IntPtr.Zero, outputBuffer, blockSize, out written, 1));
		int num2 = GetLimit();
		int num3 = written - num2;
		Buffer.BlockCopy(outputBuffer, num3, output, outputOffset, num2);
		return num2;
	}

	protected byte[] BuildKeyBlob(DualHandlerOptions options, out string blobType)
	{
		blobType = StringTable.bti(-2033476671);
		return BuildHeader(options);
	}

	/// <summary>
	/// Layout: the header struct, then the secondary bytes, then the primary bytes. The array is
	/// sized exactly for these, so each WriteTo must write as many bytes as its GetByteLength
	/// reports, in this order.
	/// </summary>
	protected static byte[] BuildHeader(DualHandlerOptions options)
	{
		int headerSize = Marshal.SizeOf(typeof(NCryptNative.KeyBlobHeader));
		byte[] array = new byte[headerSize + options.GetSecondary().GetByteLength() + options.GetPrimary().GetByteLength()];
		WriteHeader(new NCryptNative.KeyBlobHeader
		{
			Version = 826364754u,
			Length = options.GetPrimary().GetBitLength(),
			Usage = options.GetSecondary().GetByteLength(),
			Algorithm = options.GetPrimary().GetByteLength()
		}, array, 0);
		// The running offset starts right after the header, and each WriteTo return value advances
		// it.
		int num = headerSize;
		num += options.GetSecondary().WriteTo(array, num);
		num += options.GetPrimary().WriteTo(array, num);
		return array;
	}

	protected static void WriteHeader(NCryptNative.KeyBlobHeader header, byte[] buffer, int offset)
	{
		// Checks that the struct fits before marshalling it. The copy runs in the finally block of
		// an empty try, which a .NET Framework thread abort does not interrupt, so nothing can cut
		// in between AllocHGlobal and FreeHGlobal.
		int num = Marshal.SizeOf(header);
		if (offset + num > buffer.Length)
		{
			throw new ArgumentException(StringTable.bti(-2033478611));
		}
		try
		{
		}
		finally
		{
			IntPtr intPtr = Marshal.AllocHGlobal(num);
			Marshal.StructureToPtr(header, intPtr, fDeleteOld: false);
			Marshal.Copy(intPtr, buffer, offset, num);
			Marshal.DestroyStructure(intPtr, typeof(NCryptNative.KeyBlobHeader));
			Marshal.FreeHGlobal(intPtr);
		}
	}

	/// <summary>
	/// Each handle is released and then set to null, so a second call does nothing.
	/// </summary>
	public void Dispose()
	{
		if (contextHandle != null)
		{
			contextHandle.Dispose();
			contextHandle = null;
		}
		if (keyHandle != null)
		{
			keyHandle.Dispose();
			keyHandle = null;
		}
	}
}
