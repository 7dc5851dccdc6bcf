/*
 * Request body that changes the user's password. It sends the session token plus the old and new
 * passwords as plain strings under old_password and new_password, passed through as given with no
 * checks here.
 */
using valtara.DataAccess.WebService.Base;
using Newtonsoft.Json;

namespace valtara.DataAccess.WebService.UserAPI.Request
{
    internal class ChangePasswordRequest : BaseRequest
    {
        public ChangePasswordRequest(string token, string oldPassword, string newPassword)
        {
            Token = token;
            OldPassword = oldPassword;
            NewPassword = newPassword;
        }

        [JsonProperty("token")]
        public string Token { get; set; }

        [JsonProperty("old_password")]
        public string OldPassword { get; set; }

        [JsonProperty("new_password")]
        public string NewPassword { get; set; }
    }
}
