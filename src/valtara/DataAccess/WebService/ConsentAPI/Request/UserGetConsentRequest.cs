/*
 * Request body asking for the user's consent state. Besides BaseRequest's common fields, it
 * carries only the session token.
 */
using valtara.DataAccess.WebService.Base;
using Newtonsoft.Json;

namespace valtara.DataAccess.WebService.ConsentAPI.Request
{
    internal class UserGetConsentRequest : BaseRequest
    {
        public UserGetConsentRequest(string token)
        {
            Token = token;
        }

        [JsonProperty("token")]
        public string Token { get; set; }
    }
}
