using System.Threading.Tasks;
using FluentResults;
using valtara.Business.User.Model;

/// <summary>
/// Sends the signed-in user's profile, as the profile page left it in the user model, to the
/// service; the user's password (secret) confirms the change.
/// </summary>
internal sealed class AccountService
{
    private readonly IUserProfileService userService = ServiceLocator2.GetLogger();

    public Task<Result> Submit(string secret)
    {
        UserModel user = userService.GetCurrentUser();
        return userService.UpdateProfileAsync(userService.GetAccessToken(), user.Email, user.FirstName, user.LastName, user.Gender, user.Birthday,
            secret, user.DisplayName, 0, string.Empty, string.Empty, string.Empty, string.Empty, user.Phone, user.AnonyMousReview);
    }
}
