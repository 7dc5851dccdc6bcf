/*
 * Request body for logout, holding only the session token, which Newtonsoft.Json sends under the
 * token key.
 */
using Newtonsoft.Json;
using valtara.DataAccess.WebService.Base;

namespace valtara.DataAccess.WebService.UserAPI.Request
{
    /// <summary>
    /// ร้องขอคำเพื่อออกจากระบบ
    /// </summary>
    internal class UserLogoutRequest : BaseRequest
    {
        public UserLogoutRequest(string token)
        {
            Token = token;
        }

        [JsonProperty("token")]
        public string Token
        {
            get;
            set;
        }
    }
}
