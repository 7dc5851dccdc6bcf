/*
 * Request body for syncing the user's collections one page at a time. It sends the token and the
 * page as a string, on top of BaseRequest's common fields.
 */
using valtara.DataAccess.WebService.Base;
using Newtonsoft.Json;

namespace valtara.DataAccess.WebService.CollectionAPI.Request
{
    internal class UserSyncMyCollectionRequest : BaseRequest
    {
        public UserSyncMyCollectionRequest(string token, string page)
        {
            Token = token;
            Page = page;
        }

        [JsonProperty("token")]
        public string Token { get; set; }

        [JsonProperty("page")]
        public string Page { get; set; }
    }
}
