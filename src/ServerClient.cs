/*
 * Sends an email to the user API and maps the response status to a Result: Ok on success,
 * otherwise a Failure carrying the server's code and message.
 */
using FluentResults;
using valtara.Business;
using System;
using System.Threading.Tasks;

internal sealed class ServerClient
{
    private readonly IUserApiClient basicApi = ServiceLocator.GetUserService();

    public async Task<Result> SendRequestAsync(string email)
    {
        try
        {
            var serverResponse = await basicApi.Send(email);
            return serverResponse.Status.success
                ? Result.Ok()
                : Result.Fail(new Failure(serverResponse.Status.code, serverResponse.Status.message));
        }
        catch (Newtonsoft.Json.JsonException)
        {
            // JSON errors become a parse failure tagged with this class's name, and other
            // exceptions propagate.
            return Result.Fail(new JsonParseFailure(GetType().Name));
        }
    }
}
