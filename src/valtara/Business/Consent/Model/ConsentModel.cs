/*
 * Holds the consent and agreement JSON payloads as parsed by Newtonsoft. ConsentModel carries a
 * description plus lists of ConsentData and AgreementData, and the response wrapper carries
 * agreements as an array. Only AcceptStatus raises a change notice, so it is the one field a bound
 * view sees update.
 */
#pragma warning disable
using Newtonsoft.Json;
using System.Collections.Generic;

namespace valtara.Business.Consent.Model
{
    // Agreement item data
    public class AgreementData : ObservableObject
    {
        /// <summary>
        /// Fields missing from the JSON keep -1 for IDs and empty strings for text rather than 0 or
        /// null.
        /// </summary>
        [JsonProperty("agreement_type_id")]
        public int agreement_type_id { get; set; } = -1;

        [JsonProperty("agreement_id")]
        public int agreement_id { get; set; } = -1;

        [JsonProperty("agreement_name")]
        public string agreement_name { get; set; } = string.Empty;

        [JsonProperty("agreement_description")]
        public string agreement_description { get; set; } = string.Empty;

        [JsonProperty("agreement_info_path")]
        public string agreement_info_path { get; set; } = string.Empty;
    }

    // Consent data
    public class ConsentData : ObservableObject
    {
        private int _acceptStatus;

        public ConsentData()
        {
        }

        [JsonProperty("consent_id")]
        public int ConsentID { get; set; }

        [JsonProperty("consent_name")]
        public string ConsentName { get; set; }

        [JsonProperty("consent_html_body")]
        public string ConsentHtmlBody { get; set; }

        [JsonProperty("accept_status")]
        public int AcceptStatus
        {
            get => _acceptStatus;
            set
            {
                _acceptStatus = value;
                // The notice is raised on every set, even when the value is unchanged.
                RaisePropertyChanged(StringTable.bti(-2033469118));
            }
        }

        [JsonProperty("warning_message")]
        public string WarningMessage { get; set; }
    }

    // Consent model - contains consent list and agreement list
    public class ConsentModel
    {
        public ConsentModel()
        {
        }

        [JsonProperty("consent_description")]
        public string ConsentDescription { get; set; }

        /// <summary>
        /// Either list stays null when its key is absent from the JSON.
        /// </summary>
        [JsonProperty("consent_list")]
        public List<ConsentData> ConsentList { get; set; }

        [JsonProperty("agreement_list")]
        public List<AgreementData> AgreementList { get; set; }
    }

    // Agreement API response wrapper
    internal class UserGetRegisterAgreementDescriptionResponse
    {
        public UserGetRegisterAgreementDescriptionResponse()
        {
        }

        [JsonProperty("agreement_list")]
        public AgreementData[] AgreementList { get; set; }
    }
}
