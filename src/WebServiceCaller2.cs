using valtara.DataAccess.WebService;
using System.Collections.Generic;
using System.Threading.Tasks;

/// <summary>
/// Base for service callers; every call goes through one WebServiceClient bound to the base address
/// given at construction.
/// </summary>
abstract class WebServiceCaller2
{
    private readonly WebServiceClient httpHelper;

    public WebServiceCaller2(string baseAddress)
    {
        httpHelper = new WebServiceClient(baseAddress);
    }

    private WebServiceClient webService()
    {
        return httpHelper;
    }

    public async Task<ServerResponse<T>> SendAsync<T>(string actionName, string relativePath,
            object data, ServiceLink link)
    {
        var req = new ServerRequest(actionName, relativePath, data, link);
        var res = await webService().SendAsync<T>(req);
        return res;
    }
    /// <summary>
    /// Returns only the payload; the response status is dropped, so a failed call is
    /// indistinguishable from a null or default payload.
    /// </summary>
    public async Task<T> SendAndUnwrapAsync<T>(string actionName, string relativePath,
            object data, ServiceLink link)
    {
        var req = new ServerRequest(actionName, relativePath, data, link);
        var res = await webService().SendAsync<T>(req);
        return res.Data;
    }

    /// <summary>
    /// Non-generic overload returns the raw string result instead of a typed ServerResponse.
    /// </summary>
    public async Task<string> SendAsync(string actionName, string relativePath,
            object data, ServiceLink link)
    {
        var req = new ServerRequest(actionName, relativePath, data, link);
        var res = await webService().SendAndDeserializeAsync(req);
        return res;
    }

    /// <summary>
    /// Passes false as the second argument for every batch sent through this base.
    /// </summary>
    public async Task<MultipleRequestServerResponse> SendMultipleAsync(
            List<ServerRequest> requestList, ServiceLink link)
    {
        var res = await webService().SendMultipleAsync(requestList, false, link);
        return res;
    }
}
