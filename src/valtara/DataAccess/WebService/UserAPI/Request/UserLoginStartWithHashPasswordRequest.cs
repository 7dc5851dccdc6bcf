/*
 * Login request body like the plain-password one, except that the password is replaced by its MD5
 * hex digest before it is stored.
 */
using valtara.DataAccess.WebService.Base;
using Newtonsoft.Json;
using System.Security.Cryptography;

namespace valtara.DataAccess.WebService.UserAPI.Request
{
    internal class UserLoginStartWithHashPasswordRequest : BaseRequest
    {
        public UserLoginStartWithHashPasswordRequest(string deviceID, string deviceName, string username, string password)
        {
            this.DeviceId = deviceID;
            this.DeviceName = deviceName;
            this.Username = username;

            // Only the CryptoHelper.ComputeMd5Hex output is kept, so this object never holds the
            // plain password; the public setter can still overwrite it.
            this.Password = CryptoHelper.ComputeMd5Hex(password);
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
        /// The digest is serialized under hash_password, not password.
        /// </summary>
        [JsonProperty("hash_password")]
        public string Password
        {
            get; set;
        }
    }
}
