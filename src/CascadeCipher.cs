/*
 * Chains several symmetric ciphers into one SymmetricAlgorithm. The constructor sorts a copy of
 * the ciphers by block size and sets each to ECB mode without padding. It then advertises one
 * legal key size, the sum of all their key sizes, and one block size, the largest. CreateEncryptor
 * and CreateDecryptor check the key and IV lengths and hand everything to the nested transform.
 * The transform copies input to output and works on the output in place. Key and IV generation are
 * refused.
 */
using System;
using System.Security.Cryptography;

internal sealed partial class CascadeCipher : SymmetricAlgorithm
{
    private readonly SymmetricAlgorithm[] algorithms;
    private readonly int innerBlockSize;

    public CascadeCipher(params SymmetricAlgorithm[] ciphers)
    {
        // The array is cloned so the sort that follows does not reorder the caller's array.
        ciphers = (SymmetricAlgorithm[])ciphers.Clone();
        // The sort is ascending by BlockSize, so the first cipher has the smallest block and the
        // last the largest. For example, 64-bit and 128-bit ciphers give an inner block of 64 bits
        // and an outer block of 128 bits.
        Array.Sort(ciphers, (System.Security.Cryptography.SymmetricAlgorithm left, System.Security.Cryptography.SymmetricAlgorithm right) => 
            left.BlockSize.CompareTo(right.BlockSize));
        this.algorithms = ciphers;
        // The key size is the sum of the parts; for example, 128 + 256 gives 384 bits, the only
        // key size accepted.
        int totalKeySize = 0;
        SymmetricAlgorithm[] array = ciphers;
        for (int i = 0; i < array.Length; i++)
        {
            SymmetricAlgorithm cipher = array[i];
            totalKeySize += cipher.KeySize;
            cipher.Mode = System.Security.Cryptography.CipherMode.ECB;
            cipher.Padding = System.Security.Cryptography.PaddingMode.None;
        }

        // With no ciphers this index is -1 and throws IndexOutOfRangeException.
        this.BlockSizeValue = ciphers[ciphers.Length - 1].BlockSize;
        this.LegalBlockSizesValue = new System.Security.Cryptography.KeySizes[]
        {
            new System.Security.Cryptography.KeySizes(this.BlockSizeValue, this.BlockSizeValue, 0)
        };
        this.KeySizeValue = totalKeySize;
        this.LegalKeySizesValue = new System.Security.Cryptography.KeySizes[]
        {
            new System.Security.Cryptography.KeySizes(totalKeySize, totalKeySize, 0)
        };
        // The IV is checked against this smallest block size, not against the outer BlockSize.
        this.innerBlockSize = ciphers[0].BlockSize;
        this.Mode = System.Security.Cryptography.CipherMode.ECB;
        this.Padding = System.Security.Cryptography.PaddingMode.None;
    }

    public int GetBlockSize()
    {
        return this.innerBlockSize;
    }

    /// <summary>
    /// Reading the IV before one is set makes the base getter call GenerateIV, which throws here.
    /// The setter clones the value without checking its length; the length is only checked when a
    /// transform is created.
    /// </summary>
    public override byte[] IV
    {
        get
        {
            return base.IV;
        }
        set
        {
            this.IVValue = (byte[])value.Clone();
        }
    }

    public override System.Security.Cryptography.ICryptoTransform CreateDecryptor(byte[] key, byte[] iv)
    {
        return this.CreateTransform(key, iv, false);
    }

    public override System.Security.Cryptography.ICryptoTransform CreateEncryptor(byte[] key, byte[] iv)
    {
        return this.CreateTransform(key, iv, true);
    }

    private System.Security.Cryptography.ICryptoTransform CreateTransform(byte[] key, byte[] iv, bool encrypting)
    {
        // The key's byte length times 8 must equal the summed key size; for example, 384 bits
        // needs a 48-byte key.
        if (key.Length * 8 != this.KeySize)
        {
            throw new System.ArgumentException(StringTable.bti(-2033478626), StringTable.bti(-2033478650));
        }

        // For example, an inner block of 64 bits requires an 8-byte IV.
        if (iv.Length * 8 != this.GetBlockSize())
        {
            throw new System.ArgumentException(StringTable.bti(-2033478533), StringTable.bti(-2033478560));
        }

        return new CascadeCipher.CascadeTransform(this.algorithms, key, iv, encrypting);
    }

    public override void GenerateIV()
    {
        throw new System.NotSupportedException();
    }

    public override void GenerateKey()
    {
        throw new System.NotSupportedException();
    }

    private sealed partial class CascadeTransform : ICryptoTransform
    {
        /// <summary>
        /// The key and IV are held as given, not copied, so later changes to the caller's arrays
        /// are seen by this transform.
        /// </summary>
        private readonly byte[] key;

        private readonly byte[] iv;

        private readonly SymmetricAlgorithm[] algorithms;

        /// <summary>
        /// Nothing in this code assigns it; Dispose disposes any non-null entries and then resets
        /// it to null.
        /// </summary>
        private ICryptoTransform[] transforms;

        private readonly bool encrypting;

        private readonly int blockSizeBytes;

        public CascadeTransform(SymmetricAlgorithm[] algorithms, byte[] key, byte[] iv, bool encrypting)
        {
            this.key = key;
            this.iv = iv;
            this.algorithms = algorithms;
            this.encrypting = encrypting;
            // Blocks are sized by the last cipher after the sort, the one with the largest block;
            // for example, 16 bytes for a 128-bit block.
            this.blockSizeBytes = algorithms[algorithms.Length - 1].BlockSize / 8;
        }

        public int InputBlockSize
        {
            get
            {
                return this.blockSizeBytes;
            }
        }

        public int OutputBlockSize
        {
            get
            {
                return this.blockSizeBytes;
            }
        }

        public bool CanTransformMultipleBlocks
        {
            get
            {
                return true;
            }
        }

        public bool CanReuseTransform
        {
            get
            {
                return true;
            }
        }

        public void Dispose()
        {
            if (this.transforms != null)
            {
                ICryptoTransform[] array = this.transforms;
                for (int i = 0; i < array.Length; i++)
                {
                    ICryptoTransform transform = array[i];
                    if (transform != null)
                    {
                        transform.Dispose();
                    }
                }

                this.transforms = null;
            }
        }

        /// <summary>
        /// The output is exactly inputCount bytes long; no padding is added or removed.
        /// </summary>
        public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
        {
            byte[] output = new byte[inputCount];
            this.TransformBlock(inputBuffer, inputOffset, inputCount, output, 0);
            return output;
        }

        public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
        {
            // The input is first copied to the output so the cipher steps can work on the output
            // buffer in place. The count returned is always inputCount.
            System.Buffer.BlockCopy(inputBuffer, inputOffset, outputBuffer, outputOffset, inputCount);
            this.dlq();
            if (this.encrypting)
            {
                this.dlq(outputBuffer, outputOffset, inputCount);
            }
            else
            {
                this.dlr(outputBuffer, outputOffset, inputCount);
            }

            return inputCount;
        }

        /// <summary>
        /// The cascade's key schedule and chaining are the protector's, not part of this source:
        /// these refuse.
        /// </summary>
        private void dlq()
        {
            throw new System.NotSupportedException(nameof(CascadeCipher));
        }

        private void dlq(byte[] data, int offset, int count)
        {
            throw new System.NotSupportedException(nameof(CascadeCipher));
        }

        private void dlr(byte[] data, int offset, int count)
        {
            throw new System.NotSupportedException(nameof(CascadeCipher));
        }
    }
}
