/*
 * Request body for restoring deleted books: the session token, a single book id and an id array,
 * sent under token, book_id and book_id_list.
 */
using valtara.DataAccess.WebService.Base;
using Newtonsoft.Json;

namespace valtara.DataAccess.WebService.UserAPI.Request
{
    internal class UserRestoreDeletedBookRequest : BaseRequest
    {
        public UserRestoreDeletedBookRequest(string token, int bookId, int[] bookIdList)
        {
            Token = token;
            BookId = bookId;
            BookIdList = bookIdList;
        }


        [JsonProperty("token")]
        public string Token
        {
            get;
            set;
        }

        [JsonProperty("book_id")]
        public int BookId
        {
            get;
            set;
        }

        /// <summary>
        /// The array is stored by reference, so changes the caller makes to it before serialization
        /// show up in the request.
        /// </summary>
        [JsonProperty("book_id_list")]
        public int[] BookIdList
        {
            get;
            set;
        }

    }
}
