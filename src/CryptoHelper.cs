/*
 * Static, stateless helpers for MD5 and HMAC-SHA256 hashing, UTF-8 Base64 round trips, and three
 * kinds of AES decryption; no method depends on another except DecryptAes, which uses
 * TransformAll.
 */
using System.Text;
using System.Security.Cryptography;
using System.IO;
using System.Linq;

sealed class CryptoHelper
{
    public CryptoHelper()
    {
    }

    /// <summary>
    /// ASCII encoding turns any non-ASCII character into '?' before hashing; the uppercase X2 hex
    /// is lowercased, giving 32 lowercase hex characters.
    /// </summary>
    public static string ComputeMd5Hex(string value)
    {
        string sb;
        MD5 hash = MD5.Create();
        try
        {
            byte[] inputBytes = Encoding.ASCII.GetBytes(value);
            byte[] hashBytes = hash.ComputeHash(inputBytes);
            var build = new StringBuilder();
            for (int index = 0; index < hashBytes.Length; index++)
                build.Append(hashBytes[index].ToString("X2"));
            sb = build.ToString().ToLower();
        }
        finally
        {
            if (hash != null) hash.Dispose();
        }

        return sb;
    }

    public static string DecodeBase64(string base64EncodedData)
    {
        // A null input gives an empty string rather than an exception; malformed Base64 still
        // throws FormatException.
        if (base64EncodedData == null) return string.Empty;

        var base64EncodedBytes = System.Convert.FromBase64String(base64EncodedData);

        return System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
    }
    public static string EncodeBase64(string plainText)
    {
        if (plainText == null) return string.Empty;

        var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
        return System.Convert.ToBase64String(plainTextBytes);
    }

    /// <summary>
    /// Both source and key are ASCII-encoded, and the 32-byte MAC comes back as 44 Base64
    /// characters.
    /// </summary>
    public static string ComputeHmacSha256(string source, string key)
    {
        Encoding encoding = Encoding.ASCII;
        byte[] sourceBytes = encoding.GetBytes(source);

        var hmacsha256 = new HMACSHA256(encoding.GetBytes(key));
        var aut = hmacsha256.ComputeHash(sourceBytes);

        return System.Convert.ToBase64String(aut);
    }

    public static byte[] DecryptAes(string strKey, byte[] data)
    {
        // The key string is padded with '\0' or cut to 16 characters, so "abc" becomes abc plus 13
        // zero characters, a 16-byte AES-128 key when all characters are ASCII.
        byte[] keyBytes = Encoding.UTF8.GetBytes(strKey.PadRight(16, '\0').Substring(0, 16));

        using (var aes = System.Security.Cryptography.Aes.Create())
        {
            aes.Key = keyBytes;
            // ECB mode uses no IV, so only the key is set.
            aes.Mode = CipherMode.ECB;
            aes.Padding = PaddingMode.PKCS7;

            using (var decryptor = aes.CreateDecryptor())
                return TransformAll(data, decryptor);
        }
    }

    /// <summary>
    /// The output buffer holds the input plus one block; TransformFinalBlock with zero new bytes
    /// flushes the held-back last block and strips PKCS7 padding, and Resize trims the buffer to
    /// the bytes actually produced.
    /// </summary>
    static byte[] TransformAll(byte[] data, ICryptoTransform cryptor)
    {
        var result = new byte[data.Length + cryptor.OutputBlockSize];
        int obtained = cryptor.TransformBlock(data, 0, data.Length, result, 0);
        byte[] buff2 = cryptor.TransformFinalBlock(data, 0, 0);
        System.Array.Copy(buff2, 0, result, obtained, buff2.Length);
        System.Array.Resize(ref result, obtained + buff2.Length);
        return result;
    }
    /// <summary>
    /// Only the first 16 key bytes are used; StreamReader decodes the plaintext as UTF-8 unless a
    /// byte order mark says otherwise.
    /// </summary>
    public static string DecryptAesStream(byte[] data, byte[] key, int code, byte[] IV)
    {
        using (Aes aes = Aes.Create())
        {
            aes.Key = key.Take(16).ToArray();
            aes.IV = IV;
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            ICryptoTransform transform = aes.CreateDecryptor(aes.Key, aes.IV);
            using (var dataMemory = new MemoryStream(data))
            using (var cryptoStream = new CryptoStream(dataMemory, transform, CryptoStreamMode.Read))
            using (var reader = new StreamReader(cryptoStream)) return reader.ReadToEnd();
        }
    }
    /// <summary>
    /// The decoded Base64 is the ciphertext; it is decrypted with the Aes defaults of CBC and
    /// PKCS7, an IV of 16 zero bytes, and a key whose UTF-8 length must be 16, 24 or 32 bytes.
    /// </summary>
    public static string DecryptAesBase64(string cipherText, string keyString)
    {
        var key = Encoding.UTF8.GetBytes(keyString);
        var iv = System.Convert.FromBase64String(cipherText);

        using (var aes = System.Security.Cryptography.Aes.Create())
        {
            aes.IV = new byte[16];
            aes.Key = key;
            var decryptor = aes.CreateDecryptor(aes.Key, aes.IV);

            using (var dataMemory = new MemoryStream(iv))
            using (var cryptoStream = new CryptoStream(dataMemory, decryptor, CryptoStreamMode.Read))
            using (var reader = new StreamReader(cryptoStream)) return reader.ReadToEnd();
        }
    }
}
