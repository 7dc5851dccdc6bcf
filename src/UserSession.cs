using valtara.Business.User.Model;
using valtara.DataAccess.WebService;

/// <summary>
/// The reply of the last successful login, kept for the life of the process.
/// </summary>
internal static class UserSession
{
    public static ServerResponse<UserLoginModel> Current { get; private set; }

    public static void Save(ServerResponse<UserLoginModel> response)
    {
        Current = response;
    }
}
