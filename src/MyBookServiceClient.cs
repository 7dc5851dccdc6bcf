/*
 * Wraps the book service endpoints behind IMyBookApi. Each method hands a request object, a path
 * and an operation name to the base class's send helpers and returns the reply as it comes back.
 * Most calls pass no progress link; StartBookDownload, FetchTuple and GetMultipleOptKeys pass the
 * caller's. FetchTuple is the one method that batches several operations into one round trip and
 * then splits the combined reply by operation name.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using valtara.Business.MyCloud.Model;
using valtara.DataAccess.WebService;
using valtara.DataAccess.WebService.BundleAPI.Request;
using valtara.DataAccess.WebService.CollectionAPI.Request;
using valtara.DataAccess.WebService.MyBookAPI.Request;
using valtara.DataAccess.WebService.MyBookAPI.Response;

internal sealed class MyBookServiceClient : WebServiceCaller2, IMyBookApi {
    public MyBookServiceClient(string serverUri) : base(serverUri) {
    }

    public async Task<ServerResponse<UserOpenBookResponse>> OpenBook(UserOpenBookRequest request) {
        return await this.SendAsync<UserOpenBookResponse>("/Logic/", "UserOpenBook", request, null);
    }

    /// <summary>
    /// Unlike the other calls, this one uses SendAndDeserializeAsync and returns the response type
    /// itself rather than wrapping it in a ServerResponse.
    /// </summary>
    public async Task<BookDownloadStartResponse> StartBookDownload(BookDownloadStartRequest request, ServiceLink progress) {
        BookDownloadStartResponse bookDownloadStartResponse = await this.SendAndDeserializeAsync<BookDownloadStartResponse>("/Logic/", "BookDownloadStart", request, progress);
        return bookDownloadStartResponse;
    }

    /// <summary>
    /// Batches three sync operations into one SendMultipleAsync call. The version numbers become
    /// page names, so a syncVersion of 3 is sent as "page3". The books request also carries two
    /// fixed field names.
    /// </summary>
    public async Task<(ResponseStatus, ServerResponse<T1>, ServerResponse<T2>, ServerResponse<T3>)> FetchTuple<T1, T2, T3>(string userKey, int syncVersion, int collectionSyncVersion, ServiceLink progress) {
        MultipleRequestServerResponse response2 = await this.SendMultipleAsync(new List<ServerRequest>{new ServerRequest("BookLogic", "SyncMyBooks", new SyncMyBooksRequest(userKey, string.Format("page{0}", syncVersion), new string[]{"ScholarshipCode", "MaliBarCode"}), null),new ServerRequest("BundleLogic", "UserGetBundleInformation", new UserGetBundleInformationRequest(userKey), null),new ServerRequest("CollectionLogic", "UserSyncMyCollection", new UserSyncMyCollectionRequest(userKey, string.Format("page{0}", collectionSyncVersion)), null),
        }, progress);
        // Each slot stays null unless a reply with its operation name comes back, so callers must
        // check all three even when a status is returned.
        ServerResponse<T1> item = null;
        ServerResponse<T2> item2 = null;
        ServerResponse<T3> item3 = null;
        if (response2.RequestList != null) {
            foreach (MultipleRequestOutputResponse request in response2.RequestList) {
                // Each output arrives untyped, so it is written back to JSON and then read into
                // the caller's type. If two replies share a name, the later one wins.
                string value = JsonConvert.SerializeObject(request.RequestOutputData);
                if (request.RequestName.Equals("SyncMyBooks")) {
                    item = JsonConvert.DeserializeObject<ServerResponse<T1>>(value);
                } else if (request.RequestName.Equals("UserGetBundleInformation")) {
                    item2 = JsonConvert.DeserializeObject<ServerResponse<T2>>(value);
                } else if (request.RequestName.Equals("UserSyncMyCollection")) {
                    item3 = JsonConvert.DeserializeObject<ServerResponse<T3>>(value);
                }
            }
        }
        return (response2.Status, item, item2, item3);
    }

    /// <summary>
    /// Sends the book key and the file names as a two-entry dictionary body rather than a request
    /// class. The endpoint is taken from ADD_BROWSED_FILE_TO_BOOK_CLOUD_LOCATION.
    /// </summary>
    public async Task<ServerResponse<object>> RemoveBooks(string command, string[] arguments) {
        ServerResponse<object> serverResponse = await this.SendAsync<object>(ApiClientConstants.LOGIC_PATH, ApiClientConstants.ADD_BROWSED_FILE_TO_BOOK_CLOUD_LOCATION, new Dictionary<string, object>
        {
            ["bookKey"] = command,
            ["browsedFiles"] = arguments
        }, null);
        return serverResponse;
    }

    public async Task<ServerResponse<CloudResult>> SearchMyCloud(UserSearchMyCloudRequest request) {
        ServerResponse<CloudResult> serverResponse = await this.SendAsync<CloudResult>(ApiClientConstants.LOGIC_PATH, ApiClientConstants.USER_SEARCH_MY_CLOUD, request, null);
        return serverResponse;
    }

    public async Task<ServerResponse<object>> ArchiveMyCloudBook(UserMoveBookFromMyCloudToArchiveRequest request) {
        ServerResponse<object> response = await this.SendAsync<object>(ApiClientConstants.LOGIC_PATH, ApiClientConstants.USER_MOVE_BOOK_FROM_MYCLOUD_TO_ARCHIVE, request, null);
        return response;
    }

    public async Task<ServerResponse<object>> SetReadingPage(UserSetCurrentReadingPageRequest request) {
        ServerResponse<object> serverResponse = await this.SendAsync<object>("/Logic/", "UserSetCurrentReadingPage", request, null);
        return serverResponse;
    }

    public async Task<ServerResponse<UserGetBookTocResponse>> GetBookToc(UserGetBookTocRequest request) {
        ServerResponse<UserGetBookTocResponse> serverResponse = await this.SendAsync<UserGetBookTocResponse>("/Logic/", "UserGetBookToc", request, null);
        return serverResponse;
    }

    /// <summary>
    /// Uses the untyped SendAsync overload and the BookLogic path, and hands the reply back as a
    /// raw string for the caller to parse.
    /// </summary>
    public async Task<string> GetBookStructure(BookStructDownloadAlriniaRequest request) {
        string text = await this.SendAsync("BookLogic", "BookStructDownloadAlrinia", request, null);
        return text;
    }

    public async Task<ServerResponse<UserGetMultipleOptkeyResponse>> GetMultipleOptKeys(UserGetMultipleOptkeyRequest request, ServiceLink progress) {
        return await this.SendAsync<UserGetMultipleOptkeyResponse>(ApiClientConstants.LOGIC_PATH, ApiClientConstants.USER_GET_MULTIPLE_OPTKEY, request, progress);
    }

    public async Task<ServerResponse<object>> AddBookReview(AddBookReviewRequest request) {
        return await this.SendAsync<object>(ApiClientConstants.LOGIC_PATH, ApiClientConstants.ADD_BOOK_REVIEW, request, null);
    }
}
