using System.Security.Cryptography;

internal interface IRandomSource
{
    int Next();

    int GetLimit();

    int Next(byte[] source, int offset, int count, byte[] target, int targetOffset, RandomNumberGenerator generator);
}
