/*
 * Tests static helpers that need no database: hashing, a JSON integer converter, a JSON boolean
 * reader, isolated-storage reading, XXTEA key handling and type-modifier parsing. Each test calls
 * a helper directly and checks either a fixed expected value or the equality of two routes to the
 * same result.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

public class HelperTests
{
    [Fact]
    public void Md5HexIsLowerCaseDigestOfTheAsciiText()
    {
        // The digest is expected as 32 lower-case hex characters.
        Assert.Equal("5f933566e6a228758725650790720349", CryptoHelper.ComputeMd5Hex("password"));
    }

    [Fact]
    public void HmacSha256IsBase64OfTheKeyedDigest()
    {
        // RFC 4231 test case 2.
        Assert.Equal("W9zBRr9gdU5qBCQmCJV1x1oAPwidJzmDnexYuWTsOEM=",
            CryptoHelper.ComputeHmacSha256("what do ya want for nothing?", "Jefe"));
    }

    /// <summary>
    /// The converter is attached to a property, so JsonConvert applies it both when reading and
    /// when writing.
    /// </summary>
    private sealed class Counted
    {
        [JsonConverter(typeof(IntegerJsonConverter))]
        public int Count { get; set; }
    }

    [Fact]
    public void IntegerConverterReadsNumbersStringsAndNull()
    {
        // The string "7" reads as 7 and JSON null as 0. Writing gives a plain number. A
        // non-integer string such as "1.5" throws FormatException rather than being rounded.
        Assert.Equal(7, JsonConvert.DeserializeObject<Counted>("{\"Count\":\"7\"}").Count);
        Assert.Equal(0, JsonConvert.DeserializeObject<Counted>("{\"Count\":null}").Count);
        Assert.Equal("{\"Count\":3}", JsonConvert.SerializeObject(new Counted { Count = 3 }));
        Assert.Throws<FormatException>(() => JsonConvert.DeserializeObject<Counted>("{\"Count\":\"1.5\"}"));
    }

    [Fact]
    public void BoolReaderTakesNumbersJsonBooleansAndTrueFalseText()
    {
        JObject json = JObject.Parse("{\"one\":1,\"zero\":\"0\",\"yes\":true,\"text\":\"True\",\"no\":\"false\"}");
        Assert.True(JsonValueReader.GetBool(json, "one"));
        // A default of true is passed, so a false result proves that "0" was read rather than the
        // fallback used.
        Assert.False(JsonValueReader.GetBool(json, "zero", true));
        Assert.True(JsonValueReader.GetBool(json, "yes"));
        Assert.True(JsonValueReader.GetBool(json, "text"));
        Assert.False(JsonValueReader.GetBool(json, "no", true));
    }

    [Fact]
    public void SettingsFileReadsTheSameEachTime()
    {
        // A random file name keeps this test from reading a file left behind by another run.
        string name = Path.GetRandomFileName();
        using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
        using (var writer = new StreamWriter(store.CreateFile(name)))
        {
            writer.Write("{\"a\":1}");
        }
        Assert.Equal("{\"a\":1}", AppHelpers.ReadIsolatedStorageFile(name));
        // The file is read twice to check that the first read neither consumes nor locks it.
        Assert.Equal("{\"a\":1}", AppHelpers.ReadIsolatedStorageFile(name));
    }

    [Fact]
    public void XxteaKeyDropsItsTrailingPartialWord()
    {
        // A ten-byte key and an eight-byte key that share their first eight bytes must encrypt the
        // same data identically, so the last two bytes of the longer key have no effect.
        byte[] ten = { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 };
        byte[] data = { 1, 2, 3, 4, 5, 6, 7, 8 }, same = (byte[])data.Clone();
        XxteaCipher.EncryptBytes(data, 0, 8, ten);
        XxteaCipher.EncryptBytes(same, 0, 8, new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 });
        Assert.Equal(same, data);
    }

    [Fact]
    public void TypeModifiersParseChainedSuffixes()
    {
        // Suffixes apply from left to right: "* &" gives a pointer to int and then a by-ref of
        // that pointer, and "* [*]" gives a pointer and then an array of pointers.
        Assert.Equal(typeof(int).MakePointerType().MakeByRefType(),
            TypeUtils.ApplyTypeModifiers(typeof(int), TypeUtils.ParseTypeModifiers("int * &")));
        Assert.Equal(typeof(int).MakePointerType().MakeArrayType(),
            TypeUtils.ApplyTypeModifiers(typeof(int), TypeUtils.ParseTypeModifiers("int * [*]")));
    }
}
