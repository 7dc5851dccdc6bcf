/*
 * Request body that posts a rating and a review for one book, under token, book_id, rating and
 * review. The constructor stores the rating as given, with no range check here.
 */
using valtara.DataAccess.WebService.Base;
using Newtonsoft.Json;

namespace valtara.DataAccess.WebService.MyBookAPI.Request
{
    internal class AddBookReviewRequest : BaseRequest
    {
        public AddBookReviewRequest(string token, string bookId, int rating, string review)
        {
            Token = token;
            BookId = bookId;
            Rating = rating;
            Review = review;
        }

        [JsonProperty("token")]
        public string Token { get; set; }

        [JsonProperty("book_id")]
        public string BookId { get; set; }

        [JsonProperty("rating")]
        public int Rating { get; set; }

        [JsonProperty("review")]
        public string Review { get; set; }
    }
}
