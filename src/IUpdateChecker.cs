using System.Threading.Tasks;
using FluentResults;
using valtara.DataAccess.WebService.StoreAPI.Response;

internal interface IUpdateChecker
{
    Task<Result<GetLatestAutoUpdateAppVerResponse>> CheckForUpdate(bool silent);
}
