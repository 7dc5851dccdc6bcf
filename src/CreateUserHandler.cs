/*
 * Sends a create-user-with-verification request through the user service and maps the reply to a
 * FluentResults result. Success yields the response data, and an unsuccessful status yields the
 * server's code and message. A JSON error yields a parse failure naming this class.
 */
using valtara.Business;
using System;
using System.Threading.Tasks;
using FluentResults;
using valtara.DataAccess.WebService;
using valtara.DataAccess.WebService.UserAPI.Request;
using Newtonsoft.Json;


internal sealed class CreateUserHandler
{
    private readonly IUserApiClient userApiClient = ServiceLocator.GetUserService();

    public CreateUserHandler() { }

    public async System.Threading.Tasks.Task<FluentResults.Result<Object>> CreateUserWithVerifyAsync(valtara.DataAccess.WebService.UserAPI.Request.CreateUserWithVerifyRequest request)
    {
        try
        {
            var response = await userApiClient.SendVerify(request);
            if (response.Status.success)
            {
                return Result.Ok(response.Data);
            }
            return (FluentResults.Result<Object>)Result.Fail(new valtara.Business.Failure(response.Status.code, response.Status.message));
        }
        catch (JsonException)
        {
            // The failure records only the class name, not the exception's message.
            return (FluentResults.Result<Object>)Result.Fail(new JsonParseFailure(GetType().Name));
        }
    }
}
