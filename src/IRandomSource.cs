/*
 * Byte-range Process step with size queries, given a RandomNumberGenerator.
 */
using System.Security.Cryptography;

internal interface IRandomSource
{
    int GetInputSize();

    int GetLimit();

    int Process(byte[] source, int offset, int count, byte[] target, int targetOffset, RandomNumberGenerator generator);
}
