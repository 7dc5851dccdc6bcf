/*
 * Shares one zero-length array per element type, so callers need not allocate new ones.
 */
using System.Security;
using System.Security.Cryptography;

internal static class EmptyArray<T>
{
  public static readonly T[] Empty = new T[0];
}
