/*
 * Declares the web calls for a user's book library: opening, downloading, removing and archiving
 * books, searching the cloud shelf, saving the reading page, reading the table of contents and
 * structure, fetching keys and posting reviews.
 */
using System.Net.Http;
using System.Threading.Tasks;
using valtara.Business.MyCloud.Model;
using valtara.DataAccess.WebService;
using valtara.DataAccess.WebService.MyBookAPI.Request;
using valtara.DataAccess.WebService.MyBookAPI.Response;
using FluentResults;

internal interface IMyBookApi
{
    /// <summary>
    /// The returned tuple holds a status plus three responses, one for each of the type arguments
    /// T1, T2 and T3.
    /// </summary>
    Task<(ResponseStatus, ServerResponse<T1>, ServerResponse<T2>, ServerResponse<T3>)> FetchTuple<T1, T2, T3>(string path, int first, int second, ServiceLink link);

    Task<ServerResponse<UserOpenBookResponse>> OpenBook(UserOpenBookRequest request);

    /// <summary>
    /// Unlike most members here, the response comes back directly rather than inside a
    /// ServerResponse.
    /// </summary>
    Task<BookDownloadStartResponse> StartBookDownload(BookDownloadStartRequest request, ServiceLink link);

    Task<ServerResponse<object>> RemoveBooks(string token, string[] bookIds);

    Task<ServerResponse<CloudResult>> SearchMyCloud(UserSearchMyCloudRequest request);

    Task<ServerResponse<object>> ArchiveMyCloudBook(UserMoveBookFromMyCloudToArchiveRequest request);

    Task<ServerResponse<object>> SetReadingPage(UserSetCurrentReadingPageRequest request);

    Task<ServerResponse<UserGetBookTocResponse>> GetBookToc(UserGetBookTocRequest request);

    /// <summary>
    /// The structure is returned as a raw string, not a wrapped response.
    /// </summary>
    Task<string> GetBookStructure(BookStructDownloadAlriniaRequest request);

    Task<ServerResponse<UserGetMultipleOptkeyResponse>> GetMultipleOptKeys(UserGetMultipleOptkeyRequest request, ServiceLink link);

    Task<ServerResponse<object>> AddBookReview(AddBookReviewRequest request);
}
