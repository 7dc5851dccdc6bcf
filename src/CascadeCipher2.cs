/*
 * Builds five cipher stages from a key seed and an IV seed and passes buffers through all of them,
 * with little-endian helpers for packing integers and a rounding helper for sizes. Each stage
 * takes its key and then its IV from one shared derive-bytes object, so the stage order and the
 * draw order fix every key. Transform alternates encryption and decryption across the stages.
 * Decryption walks the stages backwards and starts with a decryptor, so with an odd stage count it
 * undoes the forward pass.
 */
using System.Security.Cryptography;

internal abstract class CascadeCipher2
{
  private readonly SymmetricAlgorithm[] algorithmNature;
  public CascadeCipher2(byte[] keySeed, long ivSeed)
    : this(keySeed, ToBytes(ivSeed))
  {
  }
  public CascadeCipher2(byte[] keySeed, byte[] ivSeed)
  {
    // The long-seed constructor reaches here with its seed as eight little-endian bytes.
    FallbackPasswordDeriveBytes passwordBytes = new FallbackPasswordDeriveBytes(keySeed, ivSeed, 1);
    int rounds = 5;
    SymmetricAlgorithm[] algorithms = new SymmetricAlgorithm[rounds];
    for (int rounder = 0; rounder < rounds; rounder++)
    {
      CascadeCipher cascade = new CascadeCipher(new SymmetricAlgorithm[] { new SymmetricCipher() });
      // Sizes are in bits, so a 256-bit key draws 32 bytes; drawing the IV before the key would
      // shift the bytes of every later stage.
      cascade.Key = passwordBytes.GetBytes(cascade.KeySize / 8);
      cascade.IV = passwordBytes.GetBytes(cascade.GetBlockSize() / 8);
      algorithms[rounder] = cascade;
    }
    this.algorithmNature = algorithms;
  }
  protected static int RoundUp4(int bufferSize)
  {
    // Rounds up to a multiple of four: 5 gives 8, and 8 stays 8.
    return ((bufferSize + 3) / 4) * 4;
  }
  public static int PaddedLength(int bufferSize)
  {
    // Adds four bytes before rounding, so 10 gives 14 and then 16, and 0 gives 4.
    return RoundUp4(bufferSize + 4);
  }
  protected static byte[] ToBytes(long value)
  {
    byte[] fourBytes = new byte[8];
    WriteInt64(value, fourBytes, 0);
    return fourBytes;
  }
  /// <summary>
  /// Writes the least significant byte first; WriteInt32 and ReadInt32 use the same order, and in
  /// ReadInt32 the top byte sets the sign.
  /// </summary>
  protected static void WriteInt64(long value, byte[] buffer, int offset)
  {
    buffer[offset] = (byte)value;
    buffer[offset + 1] = (byte)(value >> 8);
    buffer[offset + 2] = (byte)(value >> 16);
    buffer[offset + 3] = (byte)(value >> 24);
    buffer[offset + 4] = (byte)(value >> 32);
    buffer[offset + 5] = (byte)(value >> 40);
    buffer[offset + 6] = (byte)(value >> 48);
    buffer[offset + 7] = (byte)(value >> 56);
  }
  protected static int ReadInt32(byte[] buffer, int offset)
  {
    return (buffer[offset]) |
       (buffer[offset + 1] << 8) |
       (buffer[offset + 2] << 16) |
       (buffer[offset + 3] << 24);
  }
  protected static void WriteInt32(int value, byte[] buffer, int offset)
  {
    buffer[offset] = (byte)value;
    buffer[offset + 1] = (byte)(value >> 8);
    buffer[offset + 2] = (byte)(value >> 16);
    buffer[offset + 3] = (byte)(value >> 24);
  }
  protected byte[] Transform(byte[] buffer, bool encrypt)
  {
    if (encrypt)
    {
      foreach (SymmetricAlgorithm algorithm in this.algorithmNature)
      {
        // Rechecked on every pass because encrypt flips after each stage, so the forward pass runs
        // encrypt, decrypt, encrypt, decrypt, encrypt.
        if (encrypt)
        {
          using (ICryptoTransform transform = algorithm.CreateEncryptor())
          {
            buffer = transform.TransformFinalBlock(buffer, 0, buffer.Length);
          }
        }
        else
        {
          using (ICryptoTransform transform = algorithm.CreateDecryptor())
          {
            buffer = transform.TransformFinalBlock(buffer, 0, buffer.Length);
          }
        }
        encrypt = !encrypt;
      }
    }
    else
    {
      // Runs stages 4 down to 0 as decrypt, encrypt, decrypt, encrypt, decrypt, which mirrors the
      // forward pass.
      for (int algorithm = this.algorithmNature.Length - 1; algorithm >= 0; algorithm--)
      {
        SymmetricAlgorithm crypto = this.algorithmNature[algorithm];
        if (encrypt)
        {
          using (ICryptoTransform transform = crypto.CreateEncryptor())
          {
            buffer = transform.TransformFinalBlock(buffer, 0, buffer.Length);
          }
        }
        else
        {
          using (ICryptoTransform transform = crypto.CreateDecryptor())
          {
            buffer = transform.TransformFinalBlock(buffer, 0, buffer.Length);
          }
        }
        encrypt = !encrypt;
      }
    }
    return buffer;
  }
}
