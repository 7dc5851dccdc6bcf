/*
 * Common fields for web-service request bodies that derive from it. The initializers fill the app
 * id, platform and version, plus a type id formatted with the retry count.
 */
namespace valtara.DataAccess.WebService.Base
{
    using Newtonsoft.Json;

    class BaseRequest
    {
        public string app_id = Configs.APIConst.JSON_WS_VALUE_APP_ID;
        public string app_platform = Configs.APIConst.JSON_WS_VALUE_APP_PLATFORM;
        public string app_ver = AppPaths.VersionString;
        public string app_type_id = string.Format(Configs.APIConst.JSON_WS_VALUE_APP_TYPE_ID, AppPaths.GetRetryCount());
    }
}
