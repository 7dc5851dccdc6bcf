/*
 * Asks the update service for the latest auto-update app version and turns its reply into a
 * FluentResults Result. A missing Status fails with a fixed message, and a success status carries
 * Data. Any other status becomes a Failure with its code and message, and a JsonException becomes
 * a JsonParseFailure named after this class. The nested abstract failures give their subclasses
 * code -1 and a fixed message.
 */
using System;
using System.Threading.Tasks;
using FluentResults;
using valtara.Business;
using valtara.DataAccess.WebService;
using valtara.DataAccess.WebService.StoreAPI.Request;
using valtara.DataAccess.WebService.StoreAPI.Response;
using Newtonsoft.Json;

internal sealed class AppUpdateChecker
{
	private readonly IAppUpdateClient updateClient = ServiceLocator.GetNotificationService();

	public async Task<Result<GetLatestAutoUpdateAppVerResponse>> CheckLatestVersionAsync(GetLatestAutoUpdateAppVerRequest request)
	{
		try
		{
			ServerResponse<GetLatestAutoUpdateAppVerResponse> response = await updateClient.GetLatestVersion(request);
			// This check comes before reading Status.success, which would otherwise throw
			// NullReferenceException on a reply without a status.
			if (response.Status == null)
			{
				return Result.Fail<GetLatestAutoUpdateAppVerResponse>(StringTable.bti(-2033474633));
			}
			if (response.Status.success)
			{
				return Result.Ok(response.Data);
			}
			Error error = new Failure(response.Status.code, response.Status.message);
			return Result.Fail<GetLatestAutoUpdateAppVerResponse>(error);
		}
		catch (JsonException)
		{
			Error error = new JsonParseFailure(GetType().Name);
			return Result.Fail<GetLatestAutoUpdateAppVerResponse>(error);
		}
	}

	public abstract class ServiceFailure : Failure
	{
		protected ServiceFailure()
			: base(-1, StringTable.bti(-2033474647))
		{
		}
	}

	public abstract class ProcessFailure : Failure
	{
		protected ProcessFailure()
			: base(-1, StringTable.bti(-2033474662))
		{
		}
	}
}
