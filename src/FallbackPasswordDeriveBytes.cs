using System;
using System.Security.Cryptography;

/// <summary>
/// Derives key bytes with Rfc2898DeriveBytes and switches to CounterModeDeriveBytes when that
/// throws. Once the process-wide flag is set, every later instance goes straight to the fallback.
/// </summary>
internal sealed class FallbackPasswordDeriveBytes : DeriveBytes
{
    private static volatile bool useFallback;

    private DeriveBytes deriveBytes;

    private readonly byte[] password;

    private readonly byte[] salt;

    private readonly int iterations;

    public FallbackPasswordDeriveBytes(byte[] S, byte[] rgbIV, int i)
    {
        password = S;
        salt = rgbIV;
        iterations = i;
        if (!useFallback)
        {
            try
            {
                deriveBytes = new Rfc2898DeriveBytes(S, rgbIV, i);
            }
            catch
            {
                useFallback = true;
            }
        }
        if (deriveBytes == null)
        {
            deriveBytes = new CounterModeDeriveBytes(S, rgbIV, i);
        }
    }

    public override byte[] GetBytes(int i)
    {
        byte[] array = null;
        if (!useFallback)
        {
            try
            {
                array = deriveBytes.GetBytes(i);
            }
            catch
            {
                useFallback = true;
            }
        }
        // When the first deriver fails, the fallback is built from the stored password, salt and
        // iteration count, so it starts from the beginning of its output stream rather than
        // continuing where the failed one stopped; a fallback already in use keeps its stream.
        if (array == null)
        {
            if (!(deriveBytes is CounterModeDeriveBytes))
                deriveBytes = new CounterModeDeriveBytes(password, salt, iterations);
            array = deriveBytes.GetBytes(i);
        }
        return array;
    }

    /// <summary>
    /// Reset is not supported because the active deriver can be swapped during use.
    /// </summary>
    public override void Reset()
    {
        throw new NotSupportedException();
    }
}
