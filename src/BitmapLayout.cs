/// <summary>
/// BitmapLayout takes the bit length of the primary value in a DualHandlerOptions and turns it into
/// two byte counts, which swap places when isRtl is true. WritePadding and ReadBlock work on BigKey
/// blocks using the options and counts that Initialize stores, so Initialize must run first.
/// FailureWithValue adds one value of any type to a failure's code and message. Both counts use
/// integer division by 8: for 17 bits, (17+7)/8 rounds up to 3 and (17-1)/8 gives 2. WritePadding
/// zero-fills the front, so a 3-byte block in 4 padding bytes gets one zero byte and ends
/// right-aligned; a block longer than PaddingBytes makes the clear count negative.
/// </summary>
sealed class BitmapLayout
{
    DualHandlerOptions options_Field;
    int bitCount_Field;
    int byteCount_Field;
    int paddingBytes_Field;

    public BitmapLayout()
    {
    }
    public void Initialize(bool isRtl, DualHandlerOptions options)
    {
        options_Field = options;

        bitCount_Field = options_Field.GetPrimary().GetBitLength();
        this.SetByteCount(GetCharsStartOffset(bitCount_Field, isRtl));
        this.SetPaddingBytes(GetCharsEndOffset(bitCount_Field, isRtl));
    }
    public int ByteCount()
    {
        return byteCount_Field;
    }

    void SetByteCount(int _charsStartOffset)
    {
        byteCount_Field = _charsStartOffset;
    }
    public int PaddingBytes()
    {
        return paddingBytes_Field;
    }
    void SetPaddingBytes(int _charsEndOffset)
    {
        paddingBytes_Field = _charsEndOffset;
    }
    static int GetCharsStartOffset(int numCharsAvailable, bool _isRtl)
    {
        if (!_isRtl)
        {
            return (numCharsAvailable + 7) / 8;
        }
        else
        {
            return (numCharsAvailable - 1) / 8;
        }

    }
    static int GetCharsEndOffset(int numCharsAvailable, bool _isRtl)
    {
        if (!_isRtl)
        {
            return (numCharsAvailable - 1) / 8;
        }
        else
        {
            return (numCharsAvailable + 7) / 8;
        }
    }
    public BigKey CreateBlock(byte[] dictData, int offset, int asByteLength)
    {
        return new BigKey(1, dictData, offset, asByteLength);
    }
    public int WritePadding(BigKey block, byte[] returnObject, int offset)
    {
        int mustCopy = this.PaddingBytes() - block.GetByteLength();
        System.Array.Clear(returnObject, offset, mustCopy);
        offset += mustCopy;
        block.WriteTo(returnObject, offset);
        return this.PaddingBytes();
    }
    public BigKey ReadBlock(BigKey block)
    {
        return block.Apply(options_Field.GetSecondary(), options_Field.GetPrimary());
    }
}

sealed class FailureWithValue<T0> : valtara.Business.Failure
{
    private T0 Failure_T0_Field;
    public FailureWithValue(int code, string message, T0 value) : base(code, message)
    {
        this.SetValue(value);
    }

    public T0 GetValue()
    {
        return Failure_T0_Field;
    }

    public void SetValue(T0 value)
    {
        Failure_T0_Field = value;
    }
}
