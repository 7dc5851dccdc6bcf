/*
 * Checks for the latest auto-update app version; silent is passed per call.
 */
using System.Threading.Tasks;
using FluentResults;
using valtara.DataAccess.WebService.StoreAPI.Response;

internal interface IUpdateChecker
{
    Task<Result<GetLatestAutoUpdateAppVerResponse>> GetLatestAutoUpdateAppVerAsync(bool silent);
}
