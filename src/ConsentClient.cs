/*
 * Each consent call goes to SendAsync under the ConsentLogic service with its own operation name
 * and a null last argument, and the typed ServerResponse comes back unchanged, so no request is
 * altered or checked here.
 */
using System.Threading.Tasks;
using valtara.Business.Consent.Model;
using valtara.DataAccess.WebService;
using valtara.DataAccess.WebService.ConsentAPI.Request;

/// <summary>
/// Sends the consent calls through its base; the base URL is passed through unchanged.
/// </summary>
internal sealed class ConsentClient : WebServiceCaller2, IConsentApi
{
    public ConsentClient(string baseUrl) : base(baseUrl)
    {
    }

    public async Task<ServerResponse<UserGetRegisterAgreementDescriptionResponse>> GetRegisterAgreementDescription(UserGetRegisterAgreementDescriptionRequest request)
    {
        return await SendAsync<UserGetRegisterAgreementDescriptionResponse>("ConsentLogic", "UserGetRegisterAgreementDescription", request, null);
    }

    public async Task<ServerResponse<ConsentModel>> GetConsent(UserGetConsentRequest request)
    {
        return await SendAsync<ConsentModel>("ConsentLogic", "UserGetConsent", request, null);
    }

    /// <summary>
    /// The response is typed as object, so callers of SetConsent get no typed payload, only the
    /// response status.
    /// </summary>
    public async Task<ServerResponse<object>> SetConsent(UserSetConsentRequest request)
    {
        return await SendAsync<object>("ConsentLogic", "UserSetConsent", request, null);
    }
}
