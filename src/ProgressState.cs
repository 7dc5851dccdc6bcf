/*
 * Holds a position, byte buffer, length and offset; the setters store values as given, with no
 * checks or links between the fields.
 */
using System.Runtime.CompilerServices;

internal sealed class ProgressState : ReadOptions
{
	private int position;

	private byte[] buffer;

	private long length;

	private int offset;

	public ProgressState()
	{
	}

	public int GetPosition()
	{
		return position;
	}

	public void SetPosition(int value)
	{
		position = value;
	}

	public byte[] GetBuffer()
	{
		return buffer;
	}

	public void SetBuffer(byte[] value)
	{
		buffer = value;
	}

	public long GetLength()
	{
		return length;
	}

	public void SetLength(long value)
	{
		length = value;
	}

	public int GetOffset()
	{
		return offset;
	}

	public void SetOffset(int value)
	{
		offset = value;
	}
}
