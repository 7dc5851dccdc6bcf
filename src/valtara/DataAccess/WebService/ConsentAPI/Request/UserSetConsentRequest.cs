/*
 * Request body that sends the user's consent choices: the token, and the list under consent_list.
 * The constructor keeps the caller's list itself, so later changes to that list are what gets
 * serialized.
 */
using valtara.DataAccess.WebService.Base;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace valtara.DataAccess.WebService.ConsentAPI.Request
{
    internal class UserSetConsentRequest : BaseRequest
    {
        public UserSetConsentRequest(string token, List<ConsentStatusModel> consentList)
        {
            Token = token;
            ConsentList = consentList;
        }

        [JsonProperty("token")]
        public string Token { get; set; }

        [JsonProperty("consent_list")]
        public List<ConsentStatusModel> ConsentList { get; set; }
    }
}
