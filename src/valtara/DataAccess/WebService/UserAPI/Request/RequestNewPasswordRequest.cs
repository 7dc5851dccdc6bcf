/*
 * A BaseRequest holding a single email address, set by the constructor and serialized under the
 * JSON key email.
 */
using valtara.DataAccess.WebService.Base;
using Newtonsoft.Json;

namespace valtara.DataAccess.WebService.UserAPI.Request
{
    internal class RequestNewPasswordRequest : BaseRequest
    {
        public RequestNewPasswordRequest(string email)
        {
            Email = email;
        }

        [JsonProperty("email")]
        public string Email { get; set; }
    }
}
