namespace valtara.Business.User.Model
{
    /// <summary>
    /// The reply to asking for a username or a new password; the answer itself goes by mail.
    /// </summary>
    internal class AskUsernameResponse
    {
    }
}
