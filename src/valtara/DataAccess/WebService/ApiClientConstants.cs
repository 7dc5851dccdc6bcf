/*
 * Holds the path segment and method names that book service calls are addressed with. Each value
 * is the exact text sent, so changing one changes the call the service receives.
 */
namespace valtara.DataAccess.WebService
{
    /// <summary>
    /// Action and method names of the book service calls.
    /// </summary>
    internal static class ApiClientConstants
    {
        public const string LOGIC_PATH = "/Logic/";
        public const string ADD_BOOK_REVIEW = "AddBookReview";
        public const string ADD_BROWSED_FILE_TO_BOOK_CLOUD_LOCATION = "AddBrowsedFileToBookCloudLocation";
        public const string USER_SEARCH_MY_CLOUD = "UserSearchMyCloud";
        public const string USER_MOVE_BOOK_FROM_MYCLOUD_TO_ARCHIVE = "UserMoveBookFromMyCloudToArchive";
        public const string USER_GET_MULTIPLE_OPTKEY = "UserGetMultipleOptkey";
    }
}
