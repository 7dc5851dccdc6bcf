using System.Threading.Tasks;
using FluentResults;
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
        return (await new AppUpdateChecker().CheckLatestVersionAsync(new GetLatestAutoUpdateAppVerRequest())).Map(response => response.UWPAutoUpdateAppUrl);
    }
}
