/*
 * Builds a key from a modulus and the fixed exponent 65537, then returns a stream that decrypts
 * the input with that key as it is read.
 */
using System.IO;
using System;

internal static class StreamDecryptor
{
    private static readonly BigKey exponent = BigKey.eeq(65537);
    private static readonly PlainCipherProvider cipherProvider = new PlainCipherProvider();

    /// <summary>
    /// The modulus bytes are keyPrefix followed by the Base64-decoded suffix, passed to BigKey with
    /// sign 1. A suffix that is not valid Base64 throws FormatException.
    /// </summary>
    public static Stream CreateDecryptingStream(Stream input, byte[] keyPrefix, String encodedKeySuffix)
    {
        byte[] keySuffix = Convert.FromBase64String(encodedKeySuffix);
        byte[] keyBytes =  new byte[keyPrefix.Length + keySuffix.Length];
        Buffer.BlockCopy(keyPrefix, 0, keyBytes, 0, keyPrefix.Length);
        Buffer.BlockCopy(keySuffix, 0, keyBytes, keyPrefix.Length, keySuffix.Length);

        BigKey modulus = new BigKey(1, keyBytes);
        DualHandlerOptions keyParameters = new DualHandlerOptions(false, modulus, exponent);
        RandomPaddingStream cipher = new RandomPaddingStream(new FailoverCipher(false, keyParameters, false));
        CipherParameters parameters = new CipherParameters();
        // The limit reported by the cipher is stored in the parameters handed to the decrypting
        // stream.
        parameters.euy(cipher.GetLimit());
        CipherParameters settings = parameters;
        return new DecryptingStream(new InputStreamAdapter(input, cipher), settings, cipherProvider, false);
    }
}
