/*
 * Request body carrying only the session token; ApiClientConstants lists its method name as
 * USER_GET_MULTIPLE_OPTKEY.
 */
using valtara.DataAccess.WebService.Base;
using Newtonsoft.Json;

namespace valtara.DataAccess.WebService.MyBookAPI.Request
{
    internal class UserGetMultipleOptkeyRequest : BaseRequest
    {
        public UserGetMultipleOptkeyRequest(string token)
        {
            Token = token;
        }

        [JsonProperty("token")]
        public string Token { get; set; }
    }
}
