/*
 * Request body for searching the cloud library. The constructor sets only the token: page stays 0,
 * and keyword and sort_by stay null until the caller sets them.
 */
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

        [JsonProperty("page")]
        public int Page { get; set; }

        [JsonProperty("keyword")]
        public string Keyword { get; set; }

        [JsonProperty("sort_by")]
        public string SortBy { get; set; }
    }
}
