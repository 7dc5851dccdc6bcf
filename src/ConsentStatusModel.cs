/*
 * Copies a consent ID and an acceptance status out of consent data into a model whose properties
 * Json.NET serializes as consent_id and accept_status.
 */
using Newtonsoft.Json;

public sealed class ConsentStatusModel : ObservableObject
{
    private int consentId;

    private int acceptStatus;

    public ConsentStatusModel(valtara.Business.Consent.Model.ConsentData data)
    {
        this.ConsentID = data.ConsentID;
        this.AcceptStatus = data.AcceptStatus;
    }

    [JsonProperty("consent_id")]
    public int ConsentID
    {
        get
        {
            return this.consentId;
        }
        set
        {
            this.consentId = value;
        }
    }

    [JsonProperty("accept_status")]
    public int AcceptStatus
    {
        get
        {
            return this.acceptStatus;
        }
        set
        {
            this.acceptStatus = value;
        }
    }
}
