/*
 * Login request body with device id, device name, username and password. The constructor copies
 * each into a property serialized under its JSON key.
 */
using valtara.DataAccess.WebService.Base;
using Newtonsoft.Json;

namespace valtara.DataAccess.WebService.UserAPI.Request
{
    internal class UserLoginStartAlriniaAndDALTERENRequest : BaseRequest
    {
        public UserLoginStartAlriniaAndDALTERENRequest(string deviceID, string deviceName, string username, string password)
        {
            DeviceId = deviceID;
            DeviceName = deviceName;
            Username = username;
            Password = password;
        }

        [JsonProperty("device_id")]
        public string DeviceId
        {
            get; set;
        }

        [JsonProperty("device_name")]
        public string DeviceName
        {
            get; set;
        }

        [JsonProperty("username")]
        public string Username
        {
            get; set;
        }

        /// <summary>
        /// Unlike UserLoginStartWithHashPasswordRequest, the password is kept as passed and sent
        /// under the password key.
        /// </summary>
        [JsonProperty("password")]
        public string Password
        {
            get; set;
        }
    }
}
