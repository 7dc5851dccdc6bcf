/*
 * Sets up an in-memory stream over a byte array. The capacity constructors allocate their own
 * expandable buffer, the array constructors wrap a caller's whole array, and the index-and-count
 * constructors wrap a fixed segment of it. Each constructor marks the stream open.
 */
using System;

internal sealed class ByteSegmentStream : StreamBase, IDisposable
{
  private byte[] buffer;
  private int origin;
  private int start;
  private int fieldLength;
  private int fieldCapacity;
  private bool fieldExpandable;
  private bool fieldCanWrite;
  private bool isOpen;
  private bool fieldExposable;

  #region 
  public ByteSegmentStream() : this(0)
  {
  }

  public ByteSegmentStream(int capacity)
  {
    if (capacity < 0)
    {
      throw new ArgumentOutOfRangeException();
    }

    this.buffer = new byte[capacity];
    this.fieldCapacity = capacity;
    this.fieldExpandable = true;
    this.fieldCanWrite = true;
    this.origin = 0;
    this.isOpen = true;
  }
  public ByteSegmentStream(byte[] buffer) : this(buffer, true)
  {
  }


  public ByteSegmentStream(byte[] buffer, bool writable)
  {
    if (buffer == null)
    {
      throw new ArgumentNullException();
    }
    this.buffer = buffer;
    // The whole array counts as data, so length equals capacity from the start, and expansion
    // stays off.
    this.fieldLength = this.fieldCapacity = buffer.Length;
    this.fieldCanWrite = writable;
    this.origin = 0;
    this.isOpen = true;
  }


  public ByteSegmentStream(byte[] buffer, int index, int count) : this(buffer, index, count, true)
  {
  }


  public ByteSegmentStream(byte[] buffer, int index, int count, bool writable)
  {
    if (buffer == null)
    {
      throw new ArgumentNullException();
    }

    if (index < 0)
    {
      throw new ArgumentOutOfRangeException();
    }

    if (count < 0)
    {
      throw new ArgumentOutOfRangeException();
    }

    // The check is written as a subtraction so that a large index plus count cannot overflow int.
    if ((buffer.Length - index) < count)
    {
      throw new ArgumentException();
    }

    this.buffer = buffer;
    this.origin = this.start = index;
    // Length and capacity hold the segment's end offset, not its size: index 2 and count 5 give
    // origin 2 and length 7.
    this.fieldLength = this.fieldCapacity = index + count;
    this.fieldCanWrite = writable;
    this.fieldExpandable = false;
    this.isOpen = true;
  }

  #endregion
}
