/*
 * Adds no fields: only BaseRequest's common values go in the body.
 */
using valtara.DataAccess.WebService.Base;

namespace valtara.DataAccess.WebService.ConsentAPI.Request
{
    internal class UserGetRegisterAgreementDescriptionRequest : BaseRequest
    {
    }
}
