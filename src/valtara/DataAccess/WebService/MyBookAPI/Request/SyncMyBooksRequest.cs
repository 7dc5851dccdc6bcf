using valtara.DataAccess.WebService.Base;
using Newtonsoft.Json;

namespace valtara.DataAccess.WebService.MyBookAPI.Request
{
    /// <summary>
    /// The page names the sync version, e.g. "page3"; fields lists extra book fields to send back.
    /// </summary>
    internal class SyncMyBooksRequest : BaseRequest
    {
        public SyncMyBooksRequest(string token, string page, string[] fields)
        {
            Token = token;
            Page = page;
            Fields = fields;
        }

        [JsonProperty("token")]
        public string Token { get; set; }

        [JsonProperty("page")]
        public string Page { get; set; }

        [JsonProperty("fields")]
        public string[] Fields { get; set; }
    }
}
