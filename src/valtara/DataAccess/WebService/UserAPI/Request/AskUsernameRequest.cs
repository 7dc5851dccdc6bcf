/*
 * Request body for the username or password mail. It sends only the email address and carries no
 * session token.
 */
using valtara.DataAccess.WebService.Base;
using Newtonsoft.Json;

namespace valtara.DataAccess.WebService.UserAPI.Request
{
    internal class AskUsernameRequest : BaseRequest
    {
        public AskUsernameRequest(string email)
        {
            Email = email;
        }

        [JsonProperty("email")]
        public string Email { get; set; }
    }
}
