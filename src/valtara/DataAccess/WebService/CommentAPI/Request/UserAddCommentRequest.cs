/*
 * Request body that adds a comment to one book, serialized by Json.NET as token, book_id and
 * comment. The constructor sets all three, and the comment text goes exactly as given.
 */
using valtara.DataAccess.WebService.Base;
using Newtonsoft.Json;

namespace valtara.DataAccess.WebService.CommentAPI.Request
{
    internal class UserAddCommentRequest : BaseRequest
    {
        public UserAddCommentRequest(string token, string bookId, string comment)
        {
            Token = token;
            BookId = bookId;
            Comment = comment;
        }

        [JsonProperty("token")]
        public string Token { get; set; }

        [JsonProperty("book_id")]
        public string BookId { get; set; }

        [JsonProperty("comment")]
        public string Comment { get; set; }
    }
}
