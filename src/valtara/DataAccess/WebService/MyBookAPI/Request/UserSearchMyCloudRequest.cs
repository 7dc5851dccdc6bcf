using valtara.DataAccess.WebService.Base;
using Newtonsoft.Json;

namespace valtara.DataAccess.WebService.MyBookAPI.Request
{
    internal class UserSearchMyCloudRequest : BaseRequest
    {
        public UserSearchMyCloudRequest(string token)
        {
            Token = token;
        }

        [JsonProperty("token")]
        public string Token { get; set; }
    }
}
