/*
 * Wraps one cipher behind IRandomSource and lazily picks, on the first Process call, between a
 * primary from BlockCipher and a ManagedCipher. The current choice lives in a single CipherSlot
 * whose isFallback flag is true while that slot may still be replaced. If the cipher in such a
 * slot throws, Process swaps in the managed cipher under a lock and retries the call once. Input
 * and output block sizes are fixed in the constructor from the primary key's bit length.
 */
using System;
using System.Security.Cryptography;

internal sealed class FailoverCipher : IRandomSource, IDisposable
{
	private readonly DualHandlerOptions options;
	private readonly bool encrypting;
	private readonly bool useFallbackOnly;
	private readonly int inputSize;
	private readonly int outputSize;
	private CipherSlot slot;
	private bool initialized;
	private readonly object syncRoot = new object();

	public FailoverCipher(bool encrypting, DualHandlerOptions options, bool useFallback = false)
	{
		this.encrypting = encrypting;
		this.options = options;
		useFallbackOnly = true;
		int keySize = options.GetPrimary().GetBitLength();
		inputSize = ComputeInputSize(keySize, encrypting);
		outputSize = ComputeOutputSize(keySize, encrypting);
	}

	public bool IsEncrypting()
	{
		return encrypting;
	}

	public int GetInputSize()
	{
		return inputSize;
	}

	public int GetLimit()
	{
		return outputSize;
	}

	/// <summary>
	/// For a 2048-bit key, encrypting takes (2048 - 1) / 8 = 255 bytes in, and ComputeOutputSize
	/// gives (2048 + 7) / 8 = 256 bytes out; decrypting swaps these to 256 in and 255 out.
	/// </summary>
	private static int ComputeInputSize(int keySize, bool encrypting)
	{
		if (!encrypting)
		{
			return (keySize + 7) / 8;
		}
		return (keySize - 1) / 8;
	}

	private static int ComputeOutputSize(int keySize, bool encrypting)
	{
		if (!encrypting)
		{
			return (keySize - 1) / 8;
		}
		return (keySize + 7) / 8;
	}

	public int Process(byte[] input, int inputOffset, int length, byte[] output, int outputOffset, RandomNumberGenerator random)
	{
		EnsureInitialized();
		// Copied to a local so the retry check and the call use the same cipher even if another
		// thread swaps the slot meanwhile.
		CipherSlot current = slot;
		try
		{
			return current.cipher.Process(input, inputOffset, length, output, outputOffset, random);
		}
		catch when (current.isFallback)
		{
			// Exceptions from a slot marked false propagate unchanged. Here the swap happens, and
			// the same arguments are processed once more by the new slot, whose own failure is not
			// caught.
			SwitchToFallback();
			current = slot;
			return current.cipher.Process(input, inputOffset, length, output, outputOffset, random);
		}
	}

	private void SwitchToFallback()
	{
		lock (syncRoot)
		{
			CipherSlot current = slot;
			// Re-checked under the lock so that, when several threads fail at once, only the first
			// disposes and replaces the cipher; the others return and retry with the new slot.
			if (!current.isFallback)
			{
				return;
			}

			try
			{
				IDisposable disposable = current.cipher as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			catch
			{
			}

			IRandomSource fallback = CreateFallbackCipher(encrypting, options);
			if (fallback == null)
			{
				throw new InvalidOperationException();
			}

			// Marked false, so a later failure is rethrown instead of triggering another swap.
			slot = new CipherSlot { isFallback = false, cipher = fallback };
		}
	}

	private void EnsureInitialized()
	{
		if (initialized)
		{
			return;
		}

		lock (syncRoot)
		{
			if (initialized)
			{
				return;
			}

			IRandomSource cipher;
			// Double-checked under syncRoot so the factories run once. A null from the primary
			// factory also leads to the managed cipher.
			if (!useFallbackOnly && (cipher = CreatePrimaryCipher(encrypting, options)) != null)
			{
				slot = new CipherSlot { isFallback = true, cipher = cipher };
			}
			else
			{
				cipher = CreateFallbackCipher(encrypting, options);
				if (cipher == null)
				{
					throw new InvalidOperationException();
				}

				slot = new CipherSlot { isFallback = false, cipher = cipher };
			}

			initialized = true;
		}
	}

	protected IRandomSource CreateFallbackCipher(bool encrypting, DualHandlerOptions options)
	{
		return new ManagedCipher(encrypting, options);
	}

	protected IRandomSource CreatePrimaryCipher(bool encrypting, DualHandlerOptions options)
	{
		return BlockCipher.Create(encrypting, options);
	}

	public void Dispose()
	{
		IDisposable disposable = slot?.cipher as IDisposable;
		if (disposable != null)
		{
			disposable.Dispose();
			slot = null;
		}
	}

	private sealed class CipherSlot
	{
		public bool isFallback;
		public IRandomSource cipher;

		public CipherSlot()
		{
		}
	}
}
