/*
 * Declares the business-level consent operations that wrap their outcomes in FluentResults Result
 * values.
 */
using FluentResults;
using valtara.Business.Consent.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

internal interface IConsentService
{
    Task<Result<AgreementData[]>> GetAgreements(string type);

    Task<Result<ConsentModel>> GetConsent(int consentId);

    Task<Result<object>> SubmitConsents(List<ConsentStatusModel> consents);
}
