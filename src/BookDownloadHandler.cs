/*
 * Starts a book download through the library service and wraps the outcome in a FluentResults
 * result. A service link is created first and sent with the request. Each failure path becomes a
 * Failure that carries either a fixed error code or the code and message from the server's status.
 */
using FluentResults;
using valtara.DataAccess.WebService.MyBookAPI.Request;
using valtara.DataAccess.WebService.MyBookAPI.Response;
using valtara.Business;
using System;
using System.Threading.Tasks;
using valtara.DataAccess.WebService;
using Newtonsoft.Json;

internal sealed class BookDownloadHandler
{
    /// <summary>
    /// Fetched from the service locator once, when the handler is constructed.
    /// </summary>
    private readonly IMyBookApi myBookApi = ServiceLocator.GetLibraryService();

    public BookDownloadHandler() { }

    public async Task<Result<BookDownloadStartResponse>> StartBookDownloadAsync(BookDownloadStartRequest request)
    {
        try
        {
            var link = await ServiceLink.CreateLinkAsync();
            if (link == null)
            {
                // Without a link the request is never sent, and the failure carries an empty
                // message.
                return Result.Fail(new valtara.Business.Failure(valtara.Business.Failure.ErrorCodes.CodeMinus101, String.Empty));
            }

            BookDownloadStartResponse response = await myBookApi.StartBookDownload(request, link);
            if (response == null)
            {
                return Result.Fail(new valtara.Business.Failure(valtara.Business.Failure.ErrorCodes.CodeMinus99, "Failed to Get Data"));
            }
            if (response.status.success)
            {
                return Result.Ok(response);
            }
            else
            {
                // When the status reports no success, the server's own code and message are passed
                // on unchanged.
                return Result.Fail(new valtara.Business.Failure(response.status.code, response.status.message));
            }
        }
        catch (JsonException e)
        {
            // Only JSON errors become a failure result; any other exception reaches the caller.
            return Result.Fail(new valtara.Business.Failure(valtara.Business.Failure.ErrorCodes.CodeMinus99, e.Message));
        }
    }
}
