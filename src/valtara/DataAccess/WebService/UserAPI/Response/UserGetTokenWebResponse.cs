/*
 * Response shape holding the web token read from the token JSON key.
 */
using valtara.DataAccess.WebService.Base;
using Newtonsoft.Json;

namespace valtara.DataAccess.WebService.UserAPI.Response
{
    class UserGetTokenWebResponse
    {
        [JsonProperty("token")]
        public string Token;
    }
}
