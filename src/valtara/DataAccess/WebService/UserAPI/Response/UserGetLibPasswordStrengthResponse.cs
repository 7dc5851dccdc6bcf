/*
 * Has no base class and no members, so an instance carries no data.
 */
namespace valtara.DataAccess.WebService.UserAPI.Response
{
    internal class UserGetLibPasswordStrengthResponse
    {
    }
}
