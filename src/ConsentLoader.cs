/*
 * Fetches the user's consent record through the storage service's consent API and wraps the
 * outcome in a FluentResults result: the consent model when the server reports success, otherwise
 * a Failure built from the status code and message.
 */
using FluentResults;
using valtara.Business;
using valtara.Business.Consent.Model;
using valtara.DataAccess.WebService;
using valtara.DataAccess.WebService.ConsentAPI.Request;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;

internal sealed class ConsentLoader
{
    private readonly IConsentApi consentAPI = ServiceLocator.GetStorageService();

    public async Task<Result<ConsentModel>> GetConsentAsync(UserGetConsentRequest request)
    {
        try
        {
            ServerResponse<ConsentModel> serverResponse = await consentAPI.GetConsent(request);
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
            // A reply that fails JSON parsing becomes a JsonParseFailure named after this class;
            // other exceptions propagate.
            return Result.Fail(new JsonParseFailure(GetType().Name));
        }
    }
}
