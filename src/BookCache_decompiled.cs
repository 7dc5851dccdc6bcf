/*
 * Wraps calls to the user and library web services so that they return FluentResults results
 * instead of throwing. A successful status yields the response data (or a bare Ok), any other
 * status becomes a Failure carrying the server's code and message, and a JsonException becomes a
 * JsonParseFailure naming the calling class. Alongside these sit small holders for page URLs, page
 * ranges, status records and cache entries, a background worker that remembers the page it was
 * started for, and a reader that pulls a server URL and key from an XML config file. An encryption
 * helper builds one shared cipher lazily and compares encrypted values byte by byte.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Xml.Linq;
using FluentResults;
using Newtonsoft.Json;
using valtara.Business;
using valtara.DataAccess.WebService;
using valtara.DataAccess.WebService.MyBookAPI.Request;
using valtara.DataAccess.WebService.UserAPI.Request;

internal sealed class WebServiceCaller
{
    private readonly IUserApiClient userApi = ServiceLocator.GetUserService();

    /// <summary>
    /// Only JsonException is caught; any other exception from Send reaches the caller through the
    /// awaited task.
    /// </summary>
    public async Task<Result<object>> CallServerAsync(string userId, string password, string accessToken)
    {
        try
        {
            ServerResponse<object> response = await userApi.Send(userId, password, accessToken);
            if (response.Status.success)
            {
                return Result.Ok<object>(response.Data);
            }
            return Result.Fail(new Failure(response.Status.code, response.Status.message));
        }
        catch (JsonException)
        {
            return Result.Fail(new JsonParseFailure(GetType().Name));
        }
    }
}

/// <summary>
/// The only constructor assigns every field, so the -1 and empty-string initial values are replaced
/// as soon as an instance is built.
/// </summary>
public sealed class StatusRecord
{
    public int code = -1;

    public string label = string.Empty;

    public string source = string.Empty;

    public string target = string.Empty;

    public string detail = string.Empty;

    public StatusRecord(int code, string label, string source, string target, string detail)
    {
        this.code = code;
        this.label = label;
        this.source = source;
        this.target = target;
        this.detail = detail;
    }
}

internal sealed class JsonParseFailure : Failure
{
    /// <summary>
    /// Uses error code CodeMinus98 and formats a string-table message with that code and the given
    /// name, which the callers here supply as their own class name.
    /// </summary>
    public JsonParseFailure(string source)
        : base(Failure.ErrorCodes.CodeMinus98, string.Format(StringTable.bti(-2033469009), Failure.ErrorCodes.CodeMinus98, source))
    {
    }
}

/// <summary>
/// Holds the two URL bases returned for a book; BookPageLoader appends a pack file name to each to
/// fill the first and second texts of a RequestInfo.
/// </summary>
internal sealed class PageUrlPair
{
    private string prefix;

    private string suffix;

    public string Prefix()
    {
        return prefix;
    }

    public void Prefix(string value)
    {
        prefix = value;
    }

    public string Suffix()
    {
        return suffix;
    }

    public void Suffix(string value)
    {
        suffix = value;
    }
}

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.GenericParameter, AllowMultiple = false, Inherited = false)]
[Marker]
internal sealed class ValuePayloadAttribute : System.Attribute
{
    public readonly byte[] payload;

    /// <summary>
    /// Wraps the single byte in a one-element array so both constructors expose the same payload
    /// shape.
    /// </summary>
    public ValuePayloadAttribute(byte form)
    {
        payload = new byte[1] { form };
    }

    public ValuePayloadAttribute(byte[] payload)
    {
        // The array reference is stored as passed, so later changes to the caller's array show
        // through.
        this.payload = payload;
    }
}

internal sealed class UserInfoUpdater
{
    private readonly IUserApiClient userApi = ServiceLocator.GetUserService();

    /// <summary>
    /// Follows the same success, failure and JSON-error mapping as WebServiceCaller, but sends a
    /// request object.
    /// </summary>
    public async Task<Result<object>> SetUserInfoAsync(SetUserInfoAlriniaRequest request)
    {
        try
        {
            ServerResponse<object> response = await userApi.Send(request);
            if (response.Status.success)
            {
                return Result.Ok<object>(response.Data);
            }
            return Result.Fail(new Failure(response.Status.code, response.Status.message));
        }
        catch (JsonException)
        {
            return Result.Fail(new JsonParseFailure(GetType().Name));
        }
    }
}

internal sealed class ReadingProgressWorker : BackgroundWorker
{
    public bool isForced;

    public int pageIndex = -1;

    /// <summary>
    /// The fields are set before RunWorkerAsync so the work handler, which receives pageIndex as
    /// its argument, can also read isForced from the worker; pageIndex stays -1 until the first
    /// start.
    /// </summary>
    public void StartWork(int pageIndex, bool isForced)
    {
        this.pageIndex = pageIndex;
        this.isForced = isForced;
        RunWorkerAsync(pageIndex);
    }
}

internal static class EncryptionHelper
{
    /// <summary>
    /// Created once by EnsureInitialized and then shared by every ValidateWithKey call.
    /// </summary>
    private static FailoverCipher cipher;

    private static bool initialized;

    /// <summary>
    /// Public exponent 65537, paired with a modulus built from keyBytes when the cipher is created.
    /// </summary>
    private static readonly BigKey publicExponent = BigKey.eeq(65537ul);

    private static readonly byte[] keyBytes = GetKeyBytes();

    private static readonly object syncRoot = new object();

    /// <summary>
    /// The first check skips the lock once setup is done; the second, inside the lock, stops two
    /// threads that both passed the first check from building the cipher twice. initialized is set
    /// only after cipher is assigned.
    /// </summary>
    private static void EnsureInitialized()
    {
        if (initialized)
        {
            return;
        }
        lock (syncRoot)
        {
            if (initialized)
            {
                return;
            }
            BigKey modulus = new BigKey(1, keyBytes);
            DualHandlerOptions options = new DualHandlerOptions(false, modulus, publicExponent);
            cipher = new FailoverCipher(true, options, false);
            initialized = true;
        }
    }

    private static byte[] GetKeyBytes()
    {
        return null;
    }

    /// <summary>
    /// Encrypts value with the shared cipher and the seed, then reports whether the result matches
    /// expected exactly. A null expected gives false first. A null or empty value is handled by
    /// nullMode: 0 returns false, 1 throws ArgumentNullException, 2 throws NullReferenceException,
    /// and any other number throws ArgumentOutOfRangeException.
    /// </summary>
    public static bool ValidateWithKey(object value, byte[] expected, ulong seed, int nullMode)
    {
        if (expected == null)
        {
            return false;
        }
        if (IsNullOrEmpty(value))
        {
            switch (nullMode)
            {
                case 1:
                    throw new ArgumentNullException(StringTable.bti(-2033478252));
                case 2:
                    throw new NullReferenceException(StringTable.bti(-2033478252));
                case 0:
                    return false;
                default:
                    throw new ArgumentOutOfRangeException(StringTable.bti(-2033478264));
            }
        }
        // The cipher is built only after value passes the checks, so rejected calls never trigger
        // setup.
        EnsureInitialized();
        byte[] actual = BlockCipherHelper.EncryptObject(value, seed, (IRandomSource)cipher, null);
        return BytesEqual(expected, actual);
    }

    /// <summary>
    /// Unequal lengths return false without comparing bytes; otherwise the loop stops at the first
    /// differing byte.
    /// </summary>
    private static bool BytesEqual(byte[] first, byte[] second)
    {
        if (first.Length != second.Length)
        {
            return false;
        }
        for (int index = 0; index < first.Length; index++)
        {
            if (first[index] != second[index])
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Concatenates each value's ToBytes form, in order, into one buffer, so reordering values
    /// changes the output. It then wraps the buffer with the seed and returns Unframe(key). A null
    /// values or key throws before any work is done.
    /// </summary>
    public static byte[] EncryptObjects(object[] values, byte[] key, ulong seed)
    {
        if (values == null)
        {
            throw new ArgumentNullException(StringTable.bti(-2033478159));
        }
        if (key == null)
        {
            throw new ArgumentNullException(StringTable.bti(-2033478166));
        }
        byte[] data;
        using (MemoryStream stream = new MemoryStream())
        {
            foreach (object item in values)
            {
                byte[] bytes = BlockCipherHelper.ToBytes(item);
                stream.Write(bytes, 0, bytes.Length);
            }
            data = stream.ToArray();
        }
        // The unchecked cast turns seeds above long.MaxValue negative; for example, ulong.MaxValue
        // becomes -1.
        FramedByteBuffer buffer = new FramedByteBuffer(data, (long)seed);
        return buffer.Unframe(key);
    }

    /// <summary>
    /// True for null, or for a non-string enumerable holding a null-or-empty item at any depth. An
    /// empty collection, a string and any other object give false. Example: new object[] { 1, new
    /// object[] { null } } is true through the nested null.
    /// </summary>
    internal static bool IsNullOrEmpty(object value)
    {
        if (value == null)
        {
            return true;
        }
        // Strings are skipped because they enumerate as chars, and none of those can be null.
        if (!(value is string))
        {
            IEnumerable enumerable = value as IEnumerable;
            if (enumerable != null)
            {
                foreach (object item in enumerable)
                {
                    if (IsNullOrEmpty(item))
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }
}

internal sealed class ReadingPageUpdater
{
    private readonly IMyBookApi libraryApi = ServiceLocator.GetLibraryService();

    /// <summary>
    /// Unlike the other callers, returns a bare Result and drops any response data.
    /// </summary>
    public async Task<Result> SetCurrentReadingPageAsync(UserSetCurrentReadingPageRequest request)
    {
        try
        {
            ServerResponse<object> response = await libraryApi.SetReadingPage(request);
            if (response.Status.success)
            {
                return Result.Ok();
            }
            return Result.Fail(new Failure(response.Status.code, response.Status.message));
        }
        catch (JsonException)
        {
            return Result.Fail(new JsonParseFailure(GetType().Name));
        }
    }
}

internal sealed class PageRange : SessionBase
{
    private int startPage;

    private int endPage;

    public int StartPage()
    {
        return startPage;
    }

    public void StartPage(int value)
    {
        startPage = value;
    }

    public int EndPage()
    {
        return endPage;
    }

    public void EndPage(int value)
    {
        endPage = value;
    }

    [SpecialName]
    public override byte Tag()
    {
        return 3;
    }
}

internal sealed class CacheEntry2
{
    public byte[] data;

    public int offset;

    public int length;

    /// <summary>
    /// Set to one tick after the current UTC time when the entry is created.
    /// </summary>
    public DateTime timestamp = DateTime.UtcNow.AddTicks(1L);
}

internal sealed class ServerConfigReader
{
    private string serverUrl;

    private string serverKey;

    /// <summary>
    /// Reads only a path whose lowercase form ends with the string-table suffix; otherwise it
    /// returns false and leaves both fields unchanged. The body never awaits, so the task completes
    /// synchronously.
    /// </summary>
    public async Task<bool> ReadConfigAsync(string filePath)
    {
        if (filePath.ToLower().EndsWith(StringTable.bti(-2033467860)))
        {
            // Walks three nested elements down from the document. A missing element or attribute
            // here, or below, throws NullReferenceException rather than returning false.
            XElement element = XmlTextParser.LoadXmlFile(filePath).Element(StringTable.bti(-2033467880)).Element(StringTable.bti(-2033467896)).Element(StringTable.bti(-2033467784));
            serverUrl = element.Attribute(StringTable.bti(-2033467799)).Value;
            AppHelpers.LogMessage(StringTable.bti(-2033467815) + serverUrl);
            serverKey = element.Attribute(StringTable.bti(-2033467829)).Value;
            AppHelpers.LogMessage(StringTable.bti(-2033467718));
            return true;
        }
        return false;
    }

    public string GetServerUrl()
    {
        return serverUrl;
    }

    public string GetServerKey()
    {
        return serverKey;
    }
}
