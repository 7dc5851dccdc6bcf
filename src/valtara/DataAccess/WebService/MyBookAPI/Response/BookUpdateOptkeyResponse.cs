/*
 * An empty reply type: deserializing into it keeps no data.
 */
namespace valtara.DataAccess.WebService.MyBookAPI.Response
{
    internal class BookUpdateOptkeyResponse
    {
    }
}
