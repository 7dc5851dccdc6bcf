/*
 * A bundle-information request body: the inherited BaseRequest fields plus the caller's token,
 * serialized as "token".
 */
using Newtonsoft.Json;

namespace valtara.DataAccess.WebService.BundleAPI.Request
{
    using Base;

    class UserGetBundleInformationRequest : BaseRequest
    {
        public UserGetBundleInformationRequest(string token)
        {
            this.Token = token;
        }

        [JsonProperty("token")]
        public string Token { get; set; }
    }
}
