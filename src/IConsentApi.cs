/*
 * Declares the consent web calls: fetching registration agreement text, reading one consent and
 * saving consents, each returning a ServerResponse.
 */
using FluentResults;
using valtara.Business.Consent.Model;
using valtara.Business.MyCloud.Model;
using valtara.DataAccess.WebService;
using valtara.DataAccess.WebService.ConsentAPI.Request;
using valtara.DataAccess.WebService.MyBookAPI.Request;
using valtara.DataAccess.WebService.MyBookAPI.Response;
using System.Threading.Tasks;

internal interface IConsentApi
{
    Task<ServerResponse<UserGetRegisterAgreementDescriptionResponse>> GetRegisterAgreementDescription(UserGetRegisterAgreementDescriptionRequest request);

    Task<ServerResponse<ConsentModel>> GetConsent(UserGetConsentRequest request);

    /// <summary>
    /// Saving has no typed payload, so callers see only the ServerResponse wrapper with an object
    /// body.
    /// </summary>
    Task<ServerResponse<object>> SetConsent(UserSetConsentRequest request);
}
