/*
 * Contract for fetching the latest auto-update app version from the store web service, wrapped in
 * a ServerResponse.
 */
using System.Threading.Tasks;
using valtara.DataAccess.WebService;
using valtara.DataAccess.WebService.StoreAPI.Request;
using valtara.DataAccess.WebService.StoreAPI.Response;

internal interface IAppUpdateClient
{
    Task<ServerResponse<GetLatestAutoUpdateAppVerResponse>> GetLatestVersion(GetLatestAutoUpdateAppVerRequest request);
}
