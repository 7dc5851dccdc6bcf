/*
 * Request body that pairs the session token with profile picture data, serialized under token and
 * user_logo_file_base64.
 */
using valtara.DataAccess.WebService.Base;
using Newtonsoft.Json;

namespace valtara.DataAccess.WebService.UserAPI.Request
{
    internal class UserEditProfilePictureRequest : BaseRequest
    {
        public UserEditProfilePictureRequest(string token, string userLogoFile)
        {
            Token = token;
            UserLogoFile = userLogoFile;
        }

        [JsonProperty("token")]
        public string Token { get; set; }

        /// <summary>
        /// The string is sent as given; this class does no encoding of its own.
        /// </summary>
        [JsonProperty("user_logo_file_base64")]
        public string UserLogoFile { get; set; }
    }
}
