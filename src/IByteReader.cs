/*
 * Declares a disposable reader that reads, transforms and clears bytes by position.
 */
using System;

internal interface IByteReader : IDisposable
{
    void ReadByte(int position, out byte value);

    void TransformByte(int position, ref byte value);

    int GetLength();

    void Clear();
}
