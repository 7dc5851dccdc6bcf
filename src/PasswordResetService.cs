/*
 * Sends a password reset request through the user service client and turns the server's reply into
 * a Result. The Result holds the reply data on success, or a Failure with the server's status code
 * and message otherwise. A JsonException becomes a JsonParseFailure naming this class.
 */
using FluentResults;
using Newtonsoft.Json;

using System;
using valtara.DataAccess.WebService.UserAPI.Request;
using valtara.DataAccess.WebService;
using valtara.Business;
using valtara.Business.User.Model;
using System.Threading.Tasks;

internal sealed class PasswordResetService
{
    private readonly IUserApiClient userApiClient = ServiceLocator.GetUserService();

    public async Task<Result<AskUsernameResponse>> RequestPasswordResetAsync(RequestNewPasswordRequest requestNewPasswordRequest)
    {
        try
        {
            ServerResponse<AskUsernameResponse> result = await userApiClient.Send(requestNewPasswordRequest);
            if (result.Status.success)
            {
                return Result.Ok(result.Data);
            }
            return Result.Fail(new Failure(result.Status.code, result.Status.message));
        }
        catch (JsonException)
        {
            return Result.Fail(new JsonParseFailure(GetType().Name));
        }
    }
}
