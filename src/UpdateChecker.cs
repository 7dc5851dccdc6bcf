using System.Threading.Tasks;
using FluentResults;
using valtara.DataAccess.WebService.StoreAPI.Request;
using valtara.DataAccess.WebService.StoreAPI.Response;

/// <summary>
/// The update check that ServiceLocator2 hands out: asks AppUpdateChecker for the newest version
/// each time; the callers compare it with the running one.
/// </summary>
internal sealed class UpdateChecker : IUpdateChecker
{
    private readonly AppUpdateChecker appUpdateChecker = new AppUpdateChecker();

    public Task<Result<GetLatestAutoUpdateAppVerResponse>> GetLatestAutoUpdateAppVerAsync(bool silent)
    {
        return appUpdateChecker.CheckLatestVersionAsync(new GetLatestAutoUpdateAppVerRequest());
    }
}
