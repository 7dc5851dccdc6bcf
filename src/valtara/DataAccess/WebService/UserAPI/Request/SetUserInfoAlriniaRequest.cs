/*
 * Request body for updating a user's account information, serialized by Newtonsoft.Json under the
 * JsonProperty names shown on each property. The constructor copies its fifteen arguments one to
 * one into the matching properties, and any of them can be reassigned through the public setters
 * before serialization.
 */
using valtara.DataAccess.WebService.Base;
using Newtonsoft.Json;

namespace valtara.DataAccess.WebService.UserAPI.Request
{
    internal class SetUserInfoAlriniaRequest : BaseRequest
    {
        /// <summary>
        /// Eleven of the fifteen parameters are strings, so two swapped string arguments at a call
        /// site compile without complaint and land in the wrong JSON keys.
        /// </summary>
        public SetUserInfoAlriniaRequest(string token,
            string email,
            string firstname,
            string lastname,
            int gender,
            string birthday,
            string password,
            string display_name,
            int is_hash_password,
            string facebook_token,
            string line_access_token,
            string id_token,
            string code,
            string phone,
            int anonymous_review)
        {
            Token = token;
            Email = email;
            FirstName = firstname;
            LastName = lastname;
            Gender = gender;
            // BirthDay is a free string; no format is checked here.
            BirthDay = birthday;
            // Password is stored as passed; nothing here hashes it, unlike
            // UserLoginStartWithHashPasswordRequest.
            Password = password;
            DisplayName = display_name;
            IsHastPassword = is_hash_password;
            FacebookToken = facebook_token;
            LineAccessToken = line_access_token;
            IdToken = id_token;
            Code = code;
            Phone = phone;
            AnonyMousReview = anonymous_review;
        }

        [JsonProperty("token")]
        public string Token { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("firstname")]
        public string FirstName { get; set; }

        [JsonProperty("lastname")]
        public string LastName { get; set; }

        /// <summary>
        /// Gender is sent as a plain integer code.
        /// </summary>
        [JsonProperty("gender")]
        public int Gender { get; set; }

        [JsonProperty("birthday")]
        public string BirthDay { get; set; }

        [JsonProperty("password")]
        public string Password { get; set; }

        [JsonProperty("display_name")]
        public string DisplayName { get; set; }

        /// <summary>
        /// The property is spelled IsHastPassword, but its JSON key is is_hash_password, an int
        /// rather than a bool.
        /// </summary>
        [JsonProperty("is_hash_password")]
        public int IsHastPassword { get; set; }
        
        [JsonProperty("facebook_token")]
        public string FacebookToken { get; set; }
        
        /// <summary>
        /// The properties below are declared in a different order from the constructor's
        /// assignments; only the JSON keys matter to the request body.
        /// </summary>
        [JsonProperty("line_access_token")]
        public string LineAccessToken { get; set; }
        [JsonProperty("phone")]
        public string Phone { get; set; }
        [JsonProperty("code")]
        public string Code { get; set; }
        [JsonProperty("id_token")]
        public string IdToken { get; set; }
        /// <summary>
        /// Sent as an int under anonymous_review.
        /// </summary>
        [JsonProperty("anonymous_review")]
        public int AnonyMousReview { get; set; }
    }
}
