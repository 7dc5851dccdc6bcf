/*
 * Remote-login request body with the same four fields and JSON keys as the plain login request:
 * device id, device name, username and password.
 */
using valtara.DataAccess.WebService.Base;
using Newtonsoft.Json;

namespace valtara.DataAccess.WebService.UserAPI.Request
{
    internal class UserRemoteLoginStartRequest : BaseRequest
    {/// <summary>
     /// เริ่มต้น request เพื่อขอข้อมูลเข้าสี่ระบบ
     /// </summary>
     /// <param name="username"></param>
     /// <param name="password"></param>
        public UserRemoteLoginStartRequest(string deviceID, string deviceName, string username, string password)
        {
            // The device values are stored alongside the credentials, and the password is copied
            // unchanged, with no hashing.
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

        [JsonProperty("password")]
        public string Password
        {
            get; set;
        }
    }
}
