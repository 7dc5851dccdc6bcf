using System;
using System.Linq;
using System.Threading.Tasks;
using FluentResults;
using Newtonsoft.Json;
using valtara.Business;
using valtara.Business.MyCloud.Model;
using valtara.DataAccess.WebService;
using valtara.DataAccess.WebService.MyBookAPI.Request;

/// <summary>
/// The user's cloud list (my library) on the book service: one page of the search at a time, in
/// the sort order last set, and the calls that take books off it.
/// </summary>
internal sealed class CloudStorageClient : ICloudSync
{
    private readonly IMyBookApi myBookApi = ServiceLocator.GetLibraryService();

    private string sortOrder;

    /// <summary>
    /// A refused search keeps the service's code and message; an unparsable reply becomes a
    /// JsonParseFailure.
    /// </summary>
    public async Task<Result<CloudResult>> LoadCloudListAsync(int page, string query)
    {
        UserSearchMyCloudRequest request = new UserSearchMyCloudRequest(ServiceLocator2.GetLogger().GetAccessToken())
        {
            Page = page,
            Keyword = query,
            SortBy = GetSortOrder()
        };
        try
        {
            ServerResponse<CloudResult> response = await myBookApi.SearchMyCloud(request);
            if (response.Status.success)
            {
                return Result.Ok(response.Data);
            }
            return Result.Fail(new Failure(response.Status.code, response.Status.message));
        }
        catch (JsonException)
        {
            return Result.Fail(new JsonParseFailure(GetType().Name));
        }
    }

    /// <summary>
    /// Moves the books bookIds of the title titleId from the cloud list to the archive; a titleId
    /// of -1 moves the whole list.
    /// </summary>
    public Task<Result> ClearBooksAsync(int titleId, int[] bookIds)
    {
        UserMoveBookFromMyCloudToArchiveRequest request = new UserMoveBookFromMyCloudToArchiveRequest(ServiceLocator2.GetLogger().GetAccessToken(), titleId.ToString())
        {
            BookIds = bookIds
        };
        return new MoveBookToArchiveHandler().MoveToArchiveAsync(request);
    }

    public Task<Result> RemoveBooksAsync(int[] bookIds)
    {
        return new WebServiceCaller3().SendRequestAsync(ServiceLocator2.GetLogger().GetAccessToken(), bookIds.Select(id => id.ToString()).ToArray());
    }

    public void SetSortOrder(string value)
    {
        sortOrder = value;
    }

    /// <summary>
    /// Until one is set, the order is the signed-in user's cloud sort setting.
    /// </summary>
    public string GetSortOrder()
    {
        if (sortOrder == null)
        {
            sortOrder = ServiceLocator2.GetLogger().GetCurrentUser().SortMyCloud;
        }
        return sortOrder;
    }
}
