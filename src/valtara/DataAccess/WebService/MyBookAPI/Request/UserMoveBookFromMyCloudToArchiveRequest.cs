/*
 * Request body that moves books from the cloud library to the archive. The constructor fills only
 * token and book_id; book_ids stays null unless a caller sets it after construction.
 */
using valtara.DataAccess.WebService.Base;
using Newtonsoft.Json;

namespace valtara.DataAccess.WebService.MyBookAPI.Request
{
    internal class UserMoveBookFromMyCloudToArchiveRequest : BaseRequest
    {
        public UserMoveBookFromMyCloudToArchiveRequest(string token, string bookId)
        {
            Token = token;
            BookId = bookId;
        }

        [JsonProperty("token")]
        public string Token { get; set; }

        [JsonProperty("book_id")]
        public string BookId { get; set; }

        [JsonProperty("book_ids")]
        public int[] BookIds { get; set; }
    }
}
