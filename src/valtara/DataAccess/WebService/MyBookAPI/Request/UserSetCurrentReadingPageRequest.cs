/*
 * Request body that stores the reading position of one book on the service. It holds the token,
 * the book_id and a whole-number page, all set by the constructor and sent as given with no range
 * check.
 */
using valtara.DataAccess.WebService.Base;
using Newtonsoft.Json;

namespace valtara.DataAccess.WebService.MyBookAPI.Request
{
    internal class UserSetCurrentReadingPageRequest : BaseRequest
    {
        public UserSetCurrentReadingPageRequest(string token, string bookId, int page)
        {
            Token = token;
            BookId = bookId;
            Page = page;
        }

        [JsonProperty("token")]
        public string Token { get; set; }

        [JsonProperty("book_id")]
        public string BookId { get; set; }

        [JsonProperty("page")]
        public int Page { get; set; }
    }
}
