/*
 * Sends a remote login start request through the user API client and wraps the reply in a
 * FluentResults Result.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using FluentResults;
using Newtonsoft.Json;
using valtara.Business;
using valtara.Business.User.Model;
using valtara.DataAccess.WebService;
using valtara.DataAccess.WebService.UserAPI.Request;

internal sealed class LoginService
{
	private readonly IUserApiClient userApi = ServiceLocator.GetUserService();

	public LoginService()
	{
	}

	public async Task<Result<UserLoginModel>> LoginAsync(UserRemoteLoginStartRequest request, ServiceLink link)
	{
		try
		{
			ServerResponse<UserLoginModel> response = await userApi.Send(request, link);
			if (response.Status.success)
			{
				return Result.Ok(response.Data);
			}
			// A non-success status becomes a failure carrying the status code, message and
			// response data.
			return Result.Fail(new FailureWithValue<UserLoginModel>(response.Status.code, response.Status.message, response.Data));
		}
		catch (JsonException)
		{
			// Only JSON errors become a failure named after this class; other exceptions reach the
			// caller.
			return Result.Fail(new JsonParseFailure(GetType().Name));
		}
	}
}
