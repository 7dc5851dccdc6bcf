/*
 * Request body that links an account to a social sign-in. It carries the session token,
 * FacebookToken and app id, each copied from the constructor and sent under token, facebook_token
 * and app_id.
 */
using valtara.DataAccess.WebService.Base;
using Newtonsoft.Json;

namespace valtara.DataAccess.WebService.UserAPI.Request
{
    class UserMatchUserToFacebookRequest
    {
        public UserMatchUserToFacebookRequest(string token, string facebookToken, string appId)
        {
            Token = token;
            FacebookToken = facebookToken;
            AppId = appId;
        }

        [JsonProperty("token")]
        public string Token
        {
            get; set;
        }
        [JsonProperty("facebook_token")]
        public string FacebookToken
        {
            get; set;
        }
        [JsonProperty("app_id")]
        public string AppId
        {
            get; set;
        }
    }
}
