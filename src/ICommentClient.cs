/*
 * Web-service contract for posting a user comment; the response has no typed payload.
 */
using System.Threading.Tasks;
using valtara.DataAccess.WebService;
using valtara.DataAccess.WebService.CommentAPI.Request;

internal interface ICommentClient
{
    Task<ServerResponse<object>> AddComment(UserAddCommentRequest request);
}
