/*
 * Holds several unrelated pieces: a small tag struct compared by index alone, two service wrappers
 * that await a remote call and turn its status envelope into a FluentResults value, a page model
 * that rewrites its path text, and static helpers that size and empty folders. The wrappers share
 * one pattern: a successful status yields Ok with the response data, any other status yields a
 * Failure built from its code and message, and a JsonException yields a JsonParseFailure. The
 * folder helpers log to the console with a "DEL::" prefix and return 0 or false instead of
 * throwing.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading.Tasks;
using valtara.Business;
using valtara.Business.Consent.Model;
using valtara.Business.MyCollection.Model;
using valtara.DataAccess.WebService;
using valtara.DataAccess.WebService.CollectionAPI.Request;
using valtara.DataAccess.WebService.ConsentAPI.Request;
using Newtonsoft.Json;
using FluentResults;
using Result = FluentResults.Result;
using Microsoft.Win32.SafeHandles;

/// <summary>
/// Equality, the == operator and the hash code all use Index only, so tags with the same index but
/// different Kind compare equal and hash alike.
/// </summary>
internal struct ValueTag
{
    private int index;
    private readonly byte kind;

    public ValueTag(int index, byte kind)
    {
        this.index = index;
        this.kind = kind;
    }

    public int Index
    {
        [CustomMarker]
        get { return index; }
        set { index = value; }
    }

    public byte Kind
    {
        [CustomMarker]
        get { return kind; }
    }

    public override bool Equals(object obj)
    {
        // The pattern match returns false for null or any non-ValueTag object.
        return obj is ValueTag value && Matches(value);
    }

    public bool Matches(ValueTag other)
    {
        return other.Index == Index;
    }

    public override int GetHashCode()
    {
        return Index.GetHashCode();
    }

    public override string ToString()
    {
        return Index.ToString();
    }

    public static bool operator ==(ValueTag left, ValueTag right)
    {
        return left.Matches(right);
    }

    public static bool operator !=(ValueTag left, ValueTag right)
    {
        return !(left == right);
    }
}

internal sealed class MyCollectionService2
{
    /// <summary>
    /// The client is fetched from the locator once, when the instance is built, and reused for
    /// every sync.
    /// </summary>
    private readonly ICollectionSyncClient collectionClient = ServiceLocator.GetReaderService();

    public Task<Result<MyCollectionDataModel>> SyncMyCollectionAsync(UserSyncMyCollectionRequest request)
    {
        // Exceptions other than JsonException are not caught and surface through the returned
        // task.
        return Run();
        async Task<Result<MyCollectionDataModel>> Run()
        {
            try
            {
                var serverResponse = await collectionClient.Sync(request);
                if (serverResponse.Status.success)
                {
                    // The envelope status is copied onto the data, so callers of a successful sync
                    // can still read its code and message.
                    serverResponse.Data.Status = serverResponse.Status;
                    return Result.Ok(serverResponse.Data);
                }
                return Result.Fail(new Failure(serverResponse.Status.code, serverResponse.Status.message));
            }
            catch (JsonException)
            {
                // The failure carries the runtime class name.
                return Result.Fail(new JsonParseFailure(GetType().Name));
            }
        }
    }
}

internal sealed class ConsentService
{
    /// <summary>
    /// Unlike the collection wrapper, the success path returns the data without copying the status
    /// onto it.
    /// </summary>
    private readonly IConsentApi consentApi = ServiceLocator.GetStorageService();

    public Task<Result<UserGetRegisterAgreementDescriptionResponse>> GetRegisterAgreementDescriptionAsync(UserGetRegisterAgreementDescriptionRequest request)
    {
        return Run();
        async Task<Result<UserGetRegisterAgreementDescriptionResponse>> Run()
        {
            try
            {
                var serverResponse = await consentApi.GetRegisterAgreementDescription(request);
                if (serverResponse.Status.success)
                {
                    return Result.Ok(serverResponse.Data);
                }
                return Result.Fail(new Failure(serverResponse.Status.code, serverResponse.Status.message));
            }
            catch (JsonException)
            {
                return Result.Fail(new JsonParseFailure(GetType().Name));
            }
        }
    }
}

public sealed class PageEntry
{
    private string path;

    public string Title { get; set; }

    public string Path
    {
        get => path;
        // The text is rewritten on every assignment; assigning null throws a
        // NullReferenceException from Replace.
        set => path = value.Replace("ObviVanDatabaseService", "Obvivan Database Service");
    }

    public string Suffix { get; set; }

    public override string ToString()
    {
        // Title is printed as ServiceName, Path as DisplayName and Suffix as TechVersion.
        return $"ServiceName: {Title}, DisplayName: {Path}, TechVersion: {Suffix}";
    }
}

public sealed class TaskHelper
{
    /// <summary>
    /// Divides by 1024 until below 1024 or at TB; for example 1536 gives "1.5 KB", and 2^50 bytes
    /// stays at "1024 TB" because there is no larger unit. Negative counts stay in B, and the size
    /// is not rounded.
    /// </summary>
    public static string FormatByteSize(long byteCount)
    {
        var units = new[] { "B", "KB", "MB", "GB", "TB" };
        double size = byteCount;
        var unitIndex = 0;

        while (size >= 1024d && unitIndex < units.Length - 1)
        {
            size /= 1024d;
            unitIndex++;
        }

        return $"{size} {units[unitIndex]}";
    }

    public static Task<long> GetDirectorySizeAsync(string path)
    {
        return Run();
        async Task<long> Run()
        {
            // A missing folder, an access error or any other exception all yield 0, so a returned
            // 0 does not tell an empty folder from a failure.
            if (!Directory.Exists(path))
            {
                Console.WriteLine(@"DEL::Given folder could not found | " + path);
                return 0;
            }
            try
            {
                return await Task.Run(() =>
                {
                    DirectoryInfo directoryInfo = new DirectoryInfo(path);
                    // Runs on the thread pool and sums file lengths across every subdirectory.
                    return directoryInfo.EnumerateFiles("*", SearchOption.AllDirectories).Sum((FileInfo file) => file.Length);
                });
            }
            catch (UnauthorizedAccessException ex)
            {
                Console.WriteLine(@"DEL::Error occured: Unauthorized access. DirInfo: '" + path + @"' | " + ex.Message);
                return 0;
            }
            catch (Exception ex2)
            {
                Console.WriteLine(@"DEL::Error occured: '" + path + @"' | " + ex2.Message);
                return 0;
            }
        }
    }

    public static Task<string> GetTotalSizeAsync(string[] paths)
    {
        return Run();
        async Task<string> Run()
        {
            // Select is lazy; WhenAll enumerates it, starting every size task at once. An empty
            // array gives "0 B".
            var sizeTasks = paths.Select(path => GetDirectorySizeAsync(path));

            long totalSize = (await Task.WhenAll(sizeTasks)).Sum();
            return FormatByteSize(totalSize);
        }
    }

    public static bool ClearDirectory(string path)
    {
        if (!Directory.Exists(path))
        {
            Console.WriteLine(@"DEL::Given folder could not found | " + path);
            return false;
        }

        try
        {
            // Every file in the tree is deleted first, one at a time, and a failed file is logged
            // and skipped.
            foreach (string file in Directory.GetFiles(path, "*", SearchOption.AllDirectories))
            {
                try
                {
                    File.Delete(file);
                    Console.WriteLine(@"DEL::File Deleted | " + file);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(@"DEL::file could not deleted: '" + file + @"' | " + ex.Message);
                }
            }

            // The directory list is taken before any deletion, so once a parent is removed
            // recursively, its nested entries fail with a not-found error that is logged. The root
            // folder itself is kept.
            foreach (string directory in Directory.GetDirectories(path, "*", SearchOption.AllDirectories))
            {
                try
                {
                    Directory.Delete(directory, recursive: true);
                    Console.WriteLine(@"DEL::Folder Deleted | " + directory);
                }
                catch (Exception ex2)
                {
                    Console.WriteLine(@"DEL::folder could not deleted: '" + directory + @"' | " + ex2.Message);
                }
            }

            // Returns true even when individual deletions failed; false only for a missing root or
            // an error while listing.
            return true;
        }
        catch (Exception ex3)
        {
            Console.WriteLine(@"DEL::Error occured: Folder '" + path + @"' | " + ex3.Message);
            return false;
        }
    }
}
