using System;
using System.Security.Cryptography;

internal sealed partial class CounterModeDeriveBytes : DeriveBytes
{
  private byte[] pinnedSalt;
  private byte[] pinnedPasswordCopy;
  private int iterationCount;
  private readonly byte[] _name;
  private readonly HmacProvider _hmacObj = new HmacProvider();
  private readonly byte[] blockIndex = new byte[4];
  private int startIndex;
  private int endIndex;

  public CounterModeDeriveBytes(byte[] password, byte[] salt, int iterations)
  {
    if (password == null)
      throw new ArgumentNullException("password");
    if (salt == null)
      throw new ArgumentNullException("salt");
    if (iterations < 1)
      throw new ArgumentException("PasswordDerivedBytes_ValueMustBePositive");
    // Password and salt are cloned so later changes to the caller's arrays do not change the
    // derived bytes.
    this.pinnedPasswordCopy = (byte[]) password.Clone();
    this.pinnedSalt = (byte[]) salt.Clone();
    this.iterationCount = iterations;
    this._name = new byte[this._hmacObj.GetHashSize()];
  }

  public override byte[] GetBytes(int cb)
  {
    int length = this._hmacObj.GetHashSize();
    // Bytes the last call derived past its end come first, so the calls read one stream.
    int num0 = Math.Min(cb, this.endIndex - this.startIndex);
    // Rounds up to whole hash blocks, for example cb 40 with a 32-byte hash gives 2 blocks.
    int num1 = (cb - num0 + length - 1) / length;
    byte[] rgbIndex = this.blockIndex;
    byte[] numArray = new byte[num0 + num1 * length];
    Buffer.BlockCopy(this._name, this.startIndex, numArray, 0, num0);
    this.startIndex += num0;
    int destinationIndex = num0;
    this._hmacObj.SetKey(this.pinnedPasswordCopy);
    for (int index1 = 1; index1 <= num1; ++index1)
    {
      // Adds one to the 4-byte big-endian block counter, carrying into the next byte on wrap, so
      // the first block of the stream uses 00 00 00 01.
      int index2 = 3;
      while (true)
      {
        int index3 = index2;
        byte num2 = (byte) (rgbIndex[index3] + 1);
        rgbIndex[index3] = num2;
        if (num2 == 0)
          --index2;
        else
          break;
      }
      // Each block is written into its own hash-sized slice of the output.
      this.Func(this.pinnedSalt, this.iterationCount, rgbIndex, numArray, destinationIndex);
      destinationIndex += length;
    }
    // Output past cb is cut off and kept for the next call, so 64 bytes shrink to 40 in the
    // example above.
    if (cb < numArray.Length)
    {
      this.startIndex = 0;
      this.endIndex = numArray.Length - cb;
      Buffer.BlockCopy(numArray, cb, this._name, 0, this.endIndex);
      byte[] dst = new byte[cb];
      Buffer.BlockCopy(numArray, 0, dst, 0, cb);
      numArray = dst;
    }
    return numArray;
  }

  /// <summary>
  /// Each GetBytes call continues the stream where the last one stopped, and Reset is not
  /// supported.
  /// </summary>
  public override void Reset()
  {
    throw new NotSupportedException();
  }

  /// <summary>
  /// One derived block: the protector's derivation, not part of this source, so it refuses.
  /// </summary>
  private void Func(byte[] salt, int iterations, byte[] index, byte[] output, int offset)
  {
    throw new NotSupportedException(nameof(CounterModeDeriveBytes));
  }
}
