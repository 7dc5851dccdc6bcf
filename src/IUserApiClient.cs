/*
 * Web-service contract for user account calls. The request type picks each overload, and each
 * returns its response wrapped in a ServerResponse. The login requests also take a ServiceLink.
 * The others cover user info, profile edits, password changes and strength rules, account
 * creation, username lookup, restoring deleted books, web tokens and logout.
 */
using System.Threading.Tasks;
using valtara.Business.User.Model;
using valtara.DataAccess.WebService;
using valtara.DataAccess.WebService.UserAPI.Request;
using valtara.DataAccess.WebService.UserAPI.Response;

internal interface IUserApiClient
{
    Task<ServerResponse<UserLoginModel>> Send(UserLoginStartAlriniaAndDALTERENRequest request, ServiceLink link);

    Task<ServerResponse<object>> Send(string token);

    Task<ServerResponse<UserModel>> Send(GetUserInfoRequest request);

    Task<ServerResponse<object>> Send(UserRestoreDeletedBookRequest request);

    Task<ServerResponse<UserLoginModel>> Send(UserLoginStartWithHashPasswordRequest request, ServiceLink link);

    Task<ServerResponse<UserLoginModel>> Send(UserRemoteLoginStartRequest request, ServiceLink link);

    Task<ServerResponse<object>> Send(SetUserInfoAlriniaRequest request);

    Task<ServerResponse<object>> Send(ChangePasswordRequest request);

    Task<ServerResponse<object>> Send(UserEditProfilePictureRequest request);

    Task<ServerResponse<object>> Send(CreateUserWithVerifyRequest request);

    /// <summary>
    /// SendVerify takes the same CreateUserWithVerifyRequest as one Send overload, so it needs its
    /// own name to be told apart.
    /// </summary>
    Task<ServerResponse<object>> SendVerify(CreateUserWithVerifyRequest request);

    Task<ServerResponse<AskUsernameResponse>> Send(AskUsernameRequest request);

    Task<ServerResponse<AskUsernameResponse>> Send(RequestNewPasswordRequest request);

    Task<ServerResponse<object>> Send(string first, string second, string third);

    Task<ServerResponse<UserGetLibPasswordStrengthResponse>> Send(UserGetLibPasswordStrengthRequest request);

    Task<ServerResponse<UserGetTokenWebResponse>> Send(UserGetTokenWebRequest request);

    Task<ServerResponse<object>> Send(UserLogoutRequest request);
}
