using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FluentResults;
using valtara.Business.Consent.Model;
using valtara.DataAccess.WebService.ConsentAPI.Request;

/// <summary>
/// The consent service that ServiceLocator2 hands out: ConsentLoader reads the signed-in user's
/// consents, ConsentClient3 sets them and ConsentService describes the agreements.
/// </summary>
internal sealed class ConsentClient2 : IConsentService
{
    private readonly ConsentLoader consentLoader = new ConsentLoader();
    private readonly ConsentClient3 consentSetter = new ConsentClient3();
    private readonly ConsentService agreementService = new ConsentService();

    public async Task<Result<AgreementData[]>> GetAgreements(string type)
    {
        Result<UserGetRegisterAgreementDescriptionResponse> result = await agreementService.GetRegisterAgreementDescriptionAsync(new UserGetRegisterAgreementDescriptionRequest());
        return result.Map(description => description.AgreementList.Where(agreement => agreement.agreement_type_id.ToString() == type).ToArray());
    }

    /// <summary>
    /// The service sends all of the user's consents; the request names no single one.
    /// </summary>
    public Task<Result<ConsentModel>> GetConsent(int consentId)
    {
        return consentLoader.GetConsentAsync(new UserGetConsentRequest(ServiceLocator2.GetLogger().GetAccessToken()));
    }

    public Task<Result<object>> SubmitConsents(List<ConsentStatusModel> consents)
    {
        return consentSetter.SetUserConsentAsync(new UserSetConsentRequest(ServiceLocator2.GetLogger().GetAccessToken(), consents));
    }
}
