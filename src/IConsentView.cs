/*
 * View contract holding a ConsentModel, with two Refresh overloads.
 */
using valtara.Business.Consent.Model;

internal interface IConsentView
{
    ConsentModel ConsentModel { get; set; }

    void Refresh(int value);

    void Refresh();
}
