/*
 * Sends a token request through the user API client and wraps the outcome in a Result: the token
 * on success, or otherwise a failure holding the server's code and message.
 */
using System.Threading.Tasks;
using FluentResults;
using valtara.Business;
using valtara.DataAccess.WebService.UserAPI.Request;
using Newtonsoft.Json;

internal sealed class UserTokenService
{
    private readonly IUserApiClient _apiClient = ServiceLocator.GetUserService();

    public async Task<Result<string>> RequestTokenAsync(UserGetTokenWebRequest request)
    {
        try
        {
            var response = await _apiClient.Send(request);
            if (response.Status.success)
            {
                return Result.Ok(response.Data.Token);
            }
            return Result.Fail<string>(new Failure(response.Status.code, response.Status.message));
        }
        catch (JsonException)
        {
            // A JSON parse error becomes a failure that names this class, while any other
            // exception propagates to the caller.
            return Result.Fail<string>(new JsonParseFailure(GetType().Name));
        }
    }
}
