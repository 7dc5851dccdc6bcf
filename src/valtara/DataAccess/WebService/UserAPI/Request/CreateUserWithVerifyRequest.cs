/*
 * Carries a username, an email and a password as a BaseRequest; the constructor sets all three,
 * and each is serialized under its lowercase JSON key: username, email or password.
 */
using valtara.DataAccess.WebService.Base;
using Newtonsoft.Json;

namespace valtara.DataAccess.WebService.UserAPI.Request
{
    internal class CreateUserWithVerifyRequest : BaseRequest
    {
        public CreateUserWithVerifyRequest(string username, string email, string password)
        {
            Username = username;
            Email = email;
            Password = password;
        }

        [JsonProperty("username")]
        public string Username { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("password")]
        public string Password { get; set; }
    }
}
