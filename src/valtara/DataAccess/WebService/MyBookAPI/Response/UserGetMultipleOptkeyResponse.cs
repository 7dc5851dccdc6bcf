/*
 * Has no members, so any reply data is dropped when deserialized.
 */
namespace valtara.DataAccess.WebService.MyBookAPI.Response
{
    internal class UserGetMultipleOptkeyResponse
    {
    }
}
