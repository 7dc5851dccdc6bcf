/*
 * Wraps the username request in a FluentResults result. Success yields the response data, a
 * server-reported failure carries the status code and message, and a JSON error becomes a
 * JsonParseFailure.
 */
using FluentResults;
using System.Threading.Tasks;

using valtara.Business;
using valtara.Business.User.Model;
using valtara.DataAccess.WebService;
using valtara.DataAccess.WebService.UserAPI.Request;

using Newtonsoft.Json;

internal sealed class UsernameService
{
    /// <summary>
    /// Resolved once per instance from the shared locator when the service is constructed.
    /// </summary>
    private readonly IUserApiClient dao = ServiceLocator.GetUserService();

    public async Task<Result<AskUsernameResponse>> AskUsernameAsync(AskUsernameRequest request)
    {
        try
        {
            ServerResponse<AskUsernameResponse> response = await this.dao.Send(request);

            if (response.Status.success)
            {
                return Result.Ok(response.Data);
            }
            else
            {
                return Result.Fail(new Failure(response.Status.code, response.Status.message));
            }
        }
        catch (JsonException)
        {
            // Only JsonException is caught; other exceptions reach the caller.
            return Result.Fail(new JsonParseFailure(GetType().Name));
        }
    }
}
