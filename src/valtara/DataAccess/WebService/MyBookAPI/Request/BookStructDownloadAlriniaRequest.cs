/*
 * Request body for the structure download of one book. It names the book by book_code rather than
 * book_id, alongside the session token.
 */
using valtara.DataAccess.WebService.Base;
using Newtonsoft.Json;

namespace valtara.DataAccess.WebService.MyBookAPI.Request
{
    internal class BookStructDownloadAlriniaRequest : BaseRequest
    {
        public BookStructDownloadAlriniaRequest(string token, string bookCode)
        {
            Token = token;
            BookCode = bookCode;
        }

        [JsonProperty("token")]
        public string Token { get; set; }

        [JsonProperty("book_code")]
        public string BookCode { get; set; }
    }
}
