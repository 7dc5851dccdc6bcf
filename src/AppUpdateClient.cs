/*
 * Asks the store service for the newest auto-update version of the app, sending the request
 * through the base class's SendAsync against the base URL given at construction.
 */
using System.Threading.Tasks;
using valtara.DataAccess.WebService;
using valtara.DataAccess.WebService.StoreAPI.Request;
using valtara.DataAccess.WebService.StoreAPI.Response;

internal sealed class AppUpdateClient : WebServiceCaller2, IAppUpdateClient
{
    public AppUpdateClient(string baseUrl) : base(baseUrl)
    {
    }

    public async Task<ServerResponse<GetLatestAutoUpdateAppVerResponse>> GetLatestVersion(GetLatestAutoUpdateAppVerRequest request)
    {
        return await SendAsync<GetLatestAutoUpdateAppVerResponse>("StoreLogic", "GetLatestAutoUpdateAppVer", request, null);
    }
}
