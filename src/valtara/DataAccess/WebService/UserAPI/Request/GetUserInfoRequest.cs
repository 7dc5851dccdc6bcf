/*
 * A BaseRequest holding a single token, set by the constructor and serialized under the JSON key
 * token.
 */
using valtara.DataAccess.WebService.Base;
using Newtonsoft.Json;

namespace valtara.DataAccess.WebService.UserAPI.Request
{
    internal class GetUserInfoRequest : BaseRequest
    {
        public GetUserInfoRequest(string token)
        {
            Token = token;
        }

        [JsonProperty("token")]
        public string Token { get; set; }
    }
}
