using Newtonsoft.Json;

namespace valtara.Business.User.Model
{
    /// <summary>
    /// The login reply: the session token, and on some failures a temporary token or the server's
    /// clock (Unix seconds).
    /// </summary>
    internal class UserLoginModel
    {
        [JsonProperty("token")]
        public string Token { get; set; }

        public string TempToken { get; set; }

        public string ServerTimeStamp { get; set; }
    }
}
