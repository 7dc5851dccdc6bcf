/*
 * Maps one row of the "user" table for Dapper.Contrib, keyed by user_name. The constructor that
 * takes an object builds a row from a UserModel, the reverse of UserModel's row constructor.
 * Booleans become 1 or 0, and FacebookID is reduced to a 0/1 flag. JSON-only model fields such as
 * NewsLetter or IsMatchLine have no column and are dropped. UserDBRepository reads and saves these
 * rows and treats a non-empty enc_token as the logged-in user.
 */
namespace valtara.DataAccess.Database.UserDB
{
    using Business.User.Model;
    using Dapper.Contrib.Extensions;

    [Table("user")]
    public class UserDBTable
    {
        /// <summary>
        /// Leaves the initializer defaults in place: both sync flags and enable_reader_transition
        /// at 1, system_theme at the auto theme resource and ip_address empty. All other columns
        /// are null or 0.
        /// </summary>
        public UserDBTable()
        {
        }

        public UserDBTable(object user)
        {
            // A direct cast, so anything but a UserModel throws InvalidCastException.
            UserModel userModel = (UserModel)user;
            this.user_name = userModel.UserName;
            this.user_id = userModel.UserID;
            this.enc_token = userModel.EncToken;
            this.firstname = userModel.FirstName;
            this.lastname = userModel.LastName;
            this.gender = userModel.Gender;
            this.userType = userModel.UserType;
            this.birthday = userModel.Birthday;
            this.email = userModel.Email;
            this.display_name = userModel.DisplayName;
            // Only "0" gives 0; any other text, including a real id, an empty string or null,
            // gives 1.
            this.facebook_id = userModel.FacebookID == "0" ? 0 : 1;
            // Each account-link flag becomes 1 for true and 0 for false, and UserModel turns any
            // nonzero value back into true.
            this.is_line_matched = userModel.IsLineMatch ? 1 : 0;
            this.is_facebook_matched = userModel.IsMatchFacebook ? 1 : 0;
            this.is_apple_matched = userModel.IsMatchApple ? 1 : 0;
            this.is_google_matched = userModel.IsMatchGoogle ? 1 : 0;
            this.dalteren_email = userModel.DalterenEmail;
            this.customer_mobile_id = userModel.Phone;
            this.language_mode = userModel.LanguageMode;
            this.mybooks_version = userModel.MyBookVersion;
            this.mycollection_version = userModel.MyCollectionVersion;
            this.doublePageMode = userModel.DoublePageMode;
            this.pdf_fit_width_mode = userModel.IsPdfFitWidthMode;
            this.useRightHand = userModel.UseRightHand;
            this.orientLock = userModel.OrientLock;
            this.rate_app_shown = userModel.RateAppShown;
            this.is_firsttime_login = userModel.IsFirsttimeLogin;
            this.fontSize = userModel.FontSize;
            this.sharp_mode = userModel.SharpMode;
            this.bundleType = userModel.BundleType;
            this.showFilter = userModel.ShowFilter;
            this.is_sync_reading_page = userModel.IsSyncReadingPage;
            this.is_sync_across_device = userModel.IsSyncAcrossDevice;
            this.sort_my_cloud = userModel.SortMyCloud;
            this.sort_book_by = userModel.SortBookBy;
            this.sort_series_by = userModel.SortSeriesBy;
            this.shelf_mode = userModel.ShelfMode;
            this.colorMode = userModel.ColorMode;
            this.fontFamily = userModel.FontFamily;
            this.time_stamp = userModel.TimeStamp;
            this.time_diff = userModel.TimeDiff;
            this.isVerticalScroll = userModel.IsVerticalScroll;
            this.invert_backgroud_color = userModel.InvertBackgroudColor;
            this.preferred_reading_format = userModel.PreferredReadingFormat;
            this.agreement_version_list = userModel.AgreementVersionList;
            this.last_sync_agreement_date = userModel.LastSyncAgreementData;
            this.status_agreement_list = userModel.StatusAgreementList;
            this.last_sync_consent_timestamp = userModel.LastSyncConsentTimeStamp;
            this.is_full_screen_mode = userModel.isFullScreenMode;
            // migrate_uuid takes migrateOptkey, and migrate_optkey below takes migrateNewOptkey.
            // UserDBRepository.IsNeedMigrateOptkey treats either column set to 1 as pending
            // migration.
            this.migrate_uuid = userModel.migrateOptkey ? 1 : 0;
            this.enable_reader_transition = userModel.EnableReaderTransition;
            this.timestamp_diff = userModel.TimeStampDiff;
            this.mac_address = userModel.MacAddress;
            this.system_theme = userModel.SystemTheme;
            this.anonymous_review = userModel.AnonyMousReview;
            this.ip_address = userModel.ipAddress;
            this.migrate_optkey = userModel.migrateNewOptkey ? 1 : 0;
        }

        /// <summary>
        /// GetUser looks rows up by this key, and SaveUser uses it to choose between update and
        /// insert.
        /// </summary>
        [ExplicitKey]
        public string user_name { get; set; }
        public string user_id { get; set; }
        /// <summary>
        /// A non-empty value marks this row as the logged-in user for
        /// UserDBRepository.GetCurrentLoggedInUser.
        /// </summary>
        public string enc_token { get; set; }
        public string firstname { get; set; }
        public string lastname { get; set; }
        public int gender { get; set; }
        public int userType { get; set; }
        public string birthday { get; set; }
        public string email { get; set; }
        public string display_name { get; set; }
        /// <summary>
        /// Holds only 0 or 1 when written through the model constructor, never the account id
        /// itself.
        /// </summary>
        public int facebook_id { get; set; }
        public int is_line_matched { get; set; }
        public int is_facebook_matched { get; set; }
        public int is_apple_matched { get; set; }
        public int is_google_matched { get; set; }
        public string dalteren_email { get; set; }
        public string customer_mobile_id { get; set; }
        public int language_mode { get; set; }
        public int mybooks_version { get; set; }
        public int mycollection_version { get; set; }
        public int doublePageMode { get; set; }
        public int useRightHand { get; set; }
        public int orientLock { get; set; }
        public int rate_app_shown { get; set; }
        public int is_firsttime_login { get; set; }
        public int fontSize { get; set; }
        public int sharp_mode { get; set; }
        public int bundleType { get; set; }
        public int showFilter { get; set; }
        public int is_sync_reading_page { get; set; } = 1;
        public int is_sync_across_device { get; set; } = 1;
        public string sort_my_cloud { get; set; }
        public string sort_book_by { get; set; }
        public string sort_series_by { get; set; }
        public string shelf_mode { get; set; }
        public string colorMode { get; set; }
        public string fontFamily { get; set; }
        public string time_stamp { get; set; }
        public string time_diff { get; set; }
        public int isVerticalScroll { get; set; }
        public int invert_backgroud_color { get; set; }
        public int preferred_reading_format { get; set; }
        public string agreement_version_list { get; set; }
        public string last_sync_agreement_date { get; set; }
        public string status_agreement_list { get; set; }
        public int pdf_fit_width_mode { get; set; }
        public string last_sync_consent_timestamp { get; set; }
        public int is_full_screen_mode { get; set; }
        public int migrate_uuid { get; set; }
        public int enable_reader_transition { get; set; } = 1;
        public int timestamp_diff { get; set; }
        public string mac_address { get; set; }
        public string system_theme { get; set; } = Theme.Resource.systemThemeAuto;
        public int anonymous_review { get; set; }
        public string ip_address { get; set; } = string.Empty;
        public int migrate_optkey { get; set; }
    }
}
