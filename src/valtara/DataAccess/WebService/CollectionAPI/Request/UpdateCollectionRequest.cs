using valtara.DataAccess.WebService.Base;
using valtara.Business.MyCollection.Model;
using Newtonsoft.Json;

namespace valtara.DataAccess.WebService.CollectionAPI.Request
{
    /// <summary>
    /// Sends the collection changes made here; the reply holds the user's collections as the service keeps them.
    /// </summary>
    internal class UpdateCollectionRequest : BaseRequest
    {
        public UpdateCollectionRequest(string token, UpdateCollectionsData updates)
        {
            Token = token;
            Updates = updates;
        }

        [JsonProperty("token")]
        public string Token { get; set; }

        [JsonProperty("updates")]
        public UpdateCollectionsData Updates { get; set; }
    }
}
