/// <summary>
/// Computes a 32-bit FNV-1a hash over the string's UTF-16 chars, wrapping on overflow; null returns
/// 0.
/// </summary>
internal sealed class Fnv1aHasher
{
  internal static uint ComputeFnvHash(string s)
  {
    uint num1 = default (uint);
    if (s != null)
    {
      num1 = 2166136261U;
      for (int index = 0; index < s.Length; ++index)
        num1 = (s[index] ^ num1) * 16777619U;
    }
    return num1;
  }
}
