using System.Threading.Tasks;
using FluentResults;
using valtara.Business;
using valtara.DataAccess.WebService.StoreAPI.Request;

/// <summary>
/// Finds where the app update is downloaded: the address the update service gives with the newest
/// version (FileDownloader2).
/// </summary>
internal sealed class Activate
{
    public static Activate WhateverHelper()
    {
        return new Activate();
    }

    public async Task<Result<string>> GetAppUpdateEndpoint()
    {
        var response = await ServiceLocator.GetNotificationService().GetLatestVersion(new GetLatestAutoUpdateAppVerRequest());
        if (response.Status == null || !response.Status.success)
            return Result.Fail(new Failure(response.Status?.code ?? Failure.ErrorCodes.CodeMinus99, response.Status?.message));
        return Result.Ok(response.Data.UWPAutoUpdateAppUrl);
    }
}
