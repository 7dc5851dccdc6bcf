/*
 * Sends a collection sync request through the reader service client and maps the server response
 * onto a FluentResults result: the payload on success, otherwise a Failure with the server's code
 * and message.
 */
using FluentResults;
using valtara.Business;
using valtara.Business.MyCollection.Model;
using valtara.DataAccess.WebService;
using valtara.DataAccess.WebService.CollectionAPI.Request;
using Newtonsoft.Json;
using System.Threading.Tasks;

internal sealed class CollectionUpdater
{
    private readonly ICollectionSyncClient collectionClient = ServiceLocator.GetReaderService();

    public async Task<Result<UpdateCollectionsData>> UpdateCollectionAsync(UpdateCollectionRequest request)
    {
        try
        {
            ServerResponse<UpdateCollectionsData> serverResponse = await collectionClient.Sync(request);
            if (serverResponse.Status.success)
            {
                return Result.Ok(serverResponse.Data);
            }
            else
            {
                return Result.Fail(new Failure(
                    serverResponse.Status.code,
                    serverResponse.Status.message
                ));
            }
        }
        catch (JsonException)
        {
            // Only JSON errors become failures, tagged with this class's name; other exceptions
            // from Sync reach the caller.
            return Result.Fail(new JsonParseFailure(GetType().Name));
        }
    }
}
