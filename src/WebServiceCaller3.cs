/*
 * Asks the library API to remove the given book ids for a token; success gives Result.Ok, another
 * status a failure with code and message.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using FluentResults;
using Newtonsoft.Json;
using valtara.Business;
using valtara.DataAccess.WebService;

internal sealed class WebServiceCaller3
{
	private readonly IMyBookApi myBookApi = ServiceLocator.GetLibraryService();

	public WebServiceCaller3()
	{
	}

	public async Task<Result> SendRequestAsync(string token, string[] bookIds)
	{
		try
		{
			ServerResponse<object> response = await myBookApi.RemoveBooks(token, bookIds);
			if (response.Status.success)
			{
				return Result.Ok();
			}
			return Result.Fail(new Failure(response.Status.code, response.Status.message));
		}
		catch (JsonException)
		{
			// Only JSON errors are caught; other exceptions propagate.
			return Result.Fail(new JsonParseFailure(GetType().Name));
		}
	}
}
