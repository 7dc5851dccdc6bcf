/*
 * Keeps bytes in a SecureString with one char per byte, each stored as the value plus one, so a
 * zero byte never becomes a NUL char. A write past the end fills the gap with encoded zeros. A
 * read copies the whole string to unmanaged memory, takes one char from it, and then zeroes and
 * frees the copy.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

internal sealed class SecureByteBuffer : IByteReader, IDisposable
{
    private SecureString secureData = new SecureString();

    public SecureByteBuffer()
    {
    }

    public int GetLength()
    {
        return this.secureData.Length;
    }

    public IByteReader CreateNew()
    {
        return new SecureByteBuffer();
    }

    public void ReadByte(int index, out byte value)
    {
        if (index < 0 || index >= this.GetLength())
        {
            throw new ArgumentOutOfRangeException();
        }

        IntPtr intPtr = IntPtr.Zero;
        char c = '\0';
        try
        {
            intPtr = Marshal.SecureStringToGlobalAllocUnicode(this.secureData);
            // Each UTF-16 char takes two bytes, hence index * 2.
            c = (char)Marshal.ReadInt16(intPtr, index * 2);
            value = SecureByteBuffer.Decode(c, index);
        }
        finally
        {
            MemoryZeroer.ato(ref c);
            if (intPtr != IntPtr.Zero)
            {
                Marshal.ZeroFreeGlobalAllocUnicode(intPtr);
            }
        }
    }

    public void TransformByte(int index, ref byte value)
    {
        int length = this.secureData.Length;
        // For example, with length 2 and index 4, encoded zeros go at 2 and 3 and then the value
        // at 4. An index inside the current data is overwritten in place.
        while (length <= index)
        {
            if (length == index)
            {
                this.secureData.AppendChar(SecureByteBuffer.Encode(value, length));
                return;
            }

            this.secureData.AppendChar(SecureByteBuffer.Encode(0, length));
            length++;
        }

        this.secureData.SetAt(index, SecureByteBuffer.Encode(value, index));
    }

    private static char Encode(byte value, int index)
    {
        // The index is not used; byte 255 becomes char 256, which still fits in a char.
        return (char)(value + 1);
    }

    private static byte Decode(char value, int index)
    {
        return (byte)(value - 1);
    }

    public void Clear()
    {
        this.secureData.Clear();
    }

    public void Dispose()
    {
        this.secureData.Dispose();
        // After disposal the field is null, so any later call throws.
        this.secureData = null;
    }
}
