/*
 * Sends a login request through the user API client and turns the server response into a
 * FluentResults result: success carries the response data, and a reported failure carries the
 * status code, message and data.
 */
using valtara.Business.User.Model;
using valtara.DataAccess.WebService;
using valtara.DataAccess.WebService.UserAPI.Request;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;

internal sealed class UserLoginService
{
    private readonly IUserApiClient userApiClient = ServiceLocator.GetUserService();

    public UserLoginService()
    {
    }

    public async Task<FluentResults.Result<UserLoginModel>> LoginAsync(UserLoginStartAlriniaAndDALTERENRequest request, ServiceLink link)
    {
        FluentResults.Result<UserLoginModel> result;
        try
        {
            ServerResponse<UserLoginModel> response = await userApiClient.Send(request, link);
            if (response.Status.success)
            {
                result = FluentResults.Result.Ok(response.Data);
            }
            else
            {
                ServerResponse<UserLoginModel> serverResponse = response;
                UserLoginModel data = response.Data;
                result = FluentResults.Result.Fail(new FailureWithValue<UserLoginModel>(serverResponse.Status.code, serverResponse.Status.message, data));
            }
        }
        catch (JsonException)
        {
            // Only JSON errors become a failure, named after this class; any other exception from
            // Send reaches the caller.
            result = FluentResults.Result.Fail(new JsonParseFailure(this.GetType().Name));
        }
        return result;
    }
}
