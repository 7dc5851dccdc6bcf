/*
 * Fetches a book's structure text for a book code and API key through the library service and
 * wraps the outcome in a FluentResults result.
 */
using FluentResults;
using valtara.Business;
using valtara.DataAccess.WebService.MyBookAPI.Request;
using Newtonsoft.Json;
using System.Threading.Tasks;

internal sealed class BookDownloader
{
    private readonly IMyBookApi myBookApi = ServiceLocator.GetLibraryService();

    public async Task<Result<string>> DownloadBookAsync(string bookCode, string apiKey)
    {
        try
        {
            string result = await myBookApi.GetBookStructure(new BookStructDownloadAlriniaRequest(apiKey, bookCode));
            // Null becomes a failure with code CodeMinus99, empty text becomes a failure with code
            // -1 and no message, and any other text succeeds.
            if (result == null)
            {
                return Result.Fail(new Failure(Failure.ErrorCodes.CodeMinus99, "Book structure download failed"));
            }

            if (result != string.Empty)
            {
                return Result.Ok(result);
            }

            return Result.Fail(new Failure(-1, string.Empty));
        }
        catch (JsonException ex)
        {
            // Only JSON errors are turned into failures; other exceptions reach the caller.
            return Result.Fail(new Failure(Failure.ErrorCodes.CodeMinus99, ex.Message));
        }
    }
}
