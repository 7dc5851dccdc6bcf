/*
 * Reads the reply's toc field as one unparsed string.
 */
using Newtonsoft.Json;

namespace valtara.DataAccess.WebService.MyBookAPI.Response
{
    internal class UserGetBookTocResponse
    {
        [JsonProperty("toc")]
        public string Toc { get; set; }
    }
}
