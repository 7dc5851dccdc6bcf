using valtara.DataAccess.WebService.Base;

namespace valtara.DataAccess.WebService.StoreAPI.Request
{
    /// <summary>
    /// Asks for the newest app version; the running version goes in app_ver (BaseRequest).
    /// </summary>
    internal class GetLatestAutoUpdateAppVerRequest : BaseRequest
    {
    }
}
