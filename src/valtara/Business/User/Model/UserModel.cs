/*
 * Holds one user's profile and reading settings in memory. It is filled either from a web-service
 * JSON payload, through the JsonProperty names and converters, or from a stored user row, through
 * the second constructor. Properties without JsonProperty are local settings; under Json.NET's
 * defaults they use their C# names when serialized. UserDBTable's constructor turns an instance
 * back into a row, so the two mappings together decide what survives a save and reload.
 * UpdateFromUserInfo copies only the profile fields a server reply carries onto an existing
 * instance, and leaves the token, settings and migration flags as they were.
 */
using System;
using Newtonsoft.Json;

namespace valtara.Business.User.Model
{
    using valtara.DataAccess.Database.UserDB;

    internal class UserModel
    {
        /// <summary>
        /// Leaves every property at its initializer default, such as both sync flags and
        /// IsPdfFitWidthMode at 1 and the three migration flags true. Json.NET deserialization
        /// starts from this state.
        /// </summary>
        public UserModel()
        {
        }

        /// <summary>
        /// Copies each column of a stored row, and the row values replace the property defaults.
        /// NewsLetter, BorrowExpireDate, Email_available, IsActivateCoinAccout, IsMatchLine and
        /// migrateDeviceId have no column here, so they keep their defaults of null, false or true.
        /// </summary>
        public UserModel(UserDBTable userDBTable)
        {
            this.UserName = userDBTable.user_name;
            this.UserID = userDBTable.user_id;
            this.EncToken = userDBTable.enc_token;
            this.FirstName = userDBTable.firstname;
            this.LastName = userDBTable.lastname;
            this.Gender = userDBTable.gender;
            this.UserType = userDBTable.userType;
            this.Birthday = userDBTable.birthday;
            this.Email = userDBTable.email;
            this.DisplayName = userDBTable.display_name;
            // Only whether an id is present is kept. A stored 0 gives "0" and any other value,
            // such as 12345, gives "1", which UserDBTable stores back as 1.
            this.FacebookID = userDBTable.facebook_id == 0 ? "0" : "1";
            // Convert.ToBoolean treats any nonzero integer as true. The Line flag read from the
            // row goes to IsLineMatch, not to IsMatchLine.
            this.IsLineMatch = Convert.ToBoolean(userDBTable.is_line_matched);
            this.IsMatchFacebook = Convert.ToBoolean(userDBTable.is_facebook_matched);
            this.IsMatchApple = Convert.ToBoolean(userDBTable.is_apple_matched);
            this.IsMatchGoogle = Convert.ToBoolean(userDBTable.is_google_matched);
            this.DalterenEmail = userDBTable.dalteren_email;
            this.Phone = userDBTable.customer_mobile_id;
            this.LanguageMode = userDBTable.language_mode;
            this.MyBookVersion = userDBTable.mybooks_version;
            this.MyCollectionVersion = userDBTable.mycollection_version;
            this.IsPdfFitWidthMode = userDBTable.pdf_fit_width_mode;
            this.DoublePageMode = userDBTable.doublePageMode;
            this.UseRightHand = userDBTable.useRightHand;
            this.OrientLock = userDBTable.orientLock;
            this.RateAppShown = userDBTable.rate_app_shown;
            this.IsFirsttimeLogin = userDBTable.is_firsttime_login;
            this.FontSize = userDBTable.fontSize;
            this.SharpMode = userDBTable.sharp_mode;
            this.BundleType = userDBTable.bundleType;
            this.ShowFilter = userDBTable.showFilter;
            this.IsSyncReadingPage = userDBTable.is_sync_reading_page;
            this.IsSyncAcrossDevice = userDBTable.is_sync_across_device;
            this.SortMyCloud = userDBTable.sort_my_cloud;
            this.SortBookBy = userDBTable.sort_book_by;
            this.SortSeriesBy = userDBTable.sort_series_by;
            this.ShelfMode = userDBTable.shelf_mode;
            this.ColorMode = userDBTable.colorMode;
            this.FontFamily = userDBTable.fontFamily;
            this.TimeStamp = userDBTable.time_stamp;
            this.TimeDiff = userDBTable.time_diff;
            this.IsVerticalScroll = userDBTable.isVerticalScroll;
            this.InvertBackgroudColor = userDBTable.invert_backgroud_color;
            this.PreferredReadingFormat = userDBTable.preferred_reading_format;
            this.AgreementVersionList = userDBTable.agreement_version_list;
            this.LastSyncAgreementData = userDBTable.last_sync_agreement_date;
            this.StatusAgreementList = userDBTable.status_agreement_list;
            this.LastSyncConsentTimeStamp = userDBTable.last_sync_consent_timestamp;
            this.isFullScreenMode = userDBTable.is_full_screen_mode;
            // A migrate_optkey column equal to 1 gives true and any other value gives false;
            // migrateNewOptkey below is read from the same column.
            this.migrateOptkey = userDBTable.migrate_optkey == 1;
            this.EnableReaderTransition = userDBTable.enable_reader_transition;
            this.TimeStampDiff = userDBTable.timestamp_diff;
            this.MacAddress = userDBTable.mac_address;
            this.SystemTheme = userDBTable.system_theme;
            this.AnonyMousReview = userDBTable.anonymous_review;
            this.ipAddress = userDBTable.ip_address;
            this.migrateNewOptkey = userDBTable.migrate_optkey == 1;
        }

        #region getter/setter

        [JsonProperty("username")]
        public string UserName { get; set; }
        [JsonProperty("user_id")]
        public string UserID { get; set; }
        /// <summary>
        /// Has no JsonProperty and is not copied by UpdateFromUserInfo, so a token read from the
        /// stored row stays in place when the profile fields are refreshed.
        /// </summary>
        public string EncToken { get; set; }
        [JsonProperty("user_firstname")]
        public string FirstName { get; set; }
        [JsonProperty("user_lastname")]
        public string LastName { get; set; }
        [JsonProperty("user_gender")]
        [JsonConverter(typeof(IntegerJsonConverter))]
        public int Gender { get; set; }
        [JsonProperty("user_type")]
        [JsonConverter(typeof(IntegerJsonConverter))]
        public int UserType { get; set; }
        [JsonProperty("user_birthday")]
        public string Birthday { get; set; }
        [JsonProperty("email")]
        public string Email { get; set; }
        [JsonProperty("display_name")]
        public string DisplayName { get; set; }
        [JsonProperty("facebook_id")]
        public string FacebookID { get; set; }
        [JsonProperty("is_line_match")]
        [JsonConverter(typeof(BoolIntConverter))]
        public bool IsLineMatch { get; set; }
        [JsonProperty("dalteren_email")]
        public string DalterenEmail { get; set; }
        [JsonProperty("phone")]
        public string Phone { get; set; }
        [JsonProperty("language_mode")]
        [JsonConverter(typeof(IntegerJsonConverter))]
        public int LanguageMode { get; set; }
        /// <summary>
        /// This and the next three properties come only from JSON. No stored column holds them, so
        /// they are lost on a save and reload unless they are set again.
        /// </summary>
        [JsonProperty("news_letter")]
        public string NewsLetter { get; set; }
        [JsonProperty("borrow_expire_date")]
        public string BorrowExpireDate { get; set; }
        [JsonProperty("email_available")]
        public string Email_available { get; set; }
        [JsonProperty("is_activate_coin_accout")]
        [JsonConverter(typeof(BoolIntConverter))]
        public bool IsActivateCoinAccout { get; set; }
        [JsonProperty("is_match_apple")]
        [JsonConverter(typeof(BoolIntConverter))]
        public bool IsMatchApple { get; set; }
        /// <summary>从後台接口获取是否还绑定了facebook</summary>
        [JsonProperty("is_match_facebook")]
        [JsonConverter(typeof(BoolIntConverter))]
        public bool IsMatchFacebook { get; set; }
        /// <summary>
        /// Distinct from IsLineMatch: the stored Line flag feeds only IsLineMatch, so this value
        /// exists only after a JSON read or UpdateFromUserInfo.
        /// </summary>
        [JsonProperty("is_match_line")]
        [JsonConverter(typeof(BoolIntConverter))]
        public bool IsMatchLine { get; set; }
        [JsonProperty("is_match_google")]
        [JsonConverter(typeof(BoolIntConverter))]
        public bool IsMatchGoogle { get; set; }
        /// <summary>
        /// From here on, the properties without JsonProperty travel through the stored row, except
        /// migrateDeviceId. Their initializers matter only for instances built without a row.
        /// </summary>
        public int MyBookVersion { get; set; }
        public int MyCollectionVersion { get; set; }
        public int DoublePageMode { get; set; }
        public int UseRightHand { get; set; }
        public int OrientLock { get; set; }
        public int RateAppShown { get; set; }
        public int IsFirsttimeLogin { get; set; }
        public int FontSize { get; set; }
        public int SharpMode { get; set; }
        public int BundleType { get; set; }
        public int ShowFilter { get; set; }
        public int IsSyncReadingPage { get; set; } = 1;
        public int IsSyncAcrossDevice { get; set; } = 1;
        public string ShelfMode { get; set; }
        public string ColorMode { get; set; }
        public string FontFamily { get; set; }
        public string TimeStamp { get; set; }
        public string TimeDiff { get; set; }
        public int IsVerticalScroll { get; set; }
        public int InvertBackgroudColor { get; set; }
        public int PreferredReadingFormat { get; set; }
        public string SortMyCloud { get; set; } = StringConstants.Setting1;
        public string SortBookBy { get; set; } = StringConstants.Setting1;
        public string SortSeriesBy { get; set; } = Theme.Resource.SortByNewFirst;
        public int IsPdfFitWidthMode { get; set; } = 1;
        public string AgreementVersionList { get; set; } = string.Empty;
        public string LastSyncAgreementData { get; set; } = string.Empty;
        public string StatusAgreementList { get; set; } = string.Empty;
        public string LastSyncConsentTimeStamp { get; set; } = string.Empty;

        public int isFullScreenMode { get; set; }
        /// <summary>
        /// Defaults to true for a new instance; UserDBTable stores it in the migrate_uuid column.
        /// </summary>
        public bool migrateOptkey { get; set; } = true;
        public int EnableReaderTransition { get; set; } = 1;
        public int TimeStampDiff { get; set; }
        public string MacAddress { get; set; } = string.Empty;
        public string SystemTheme { get; set; } = Theme.Resource.systemThemeAuto;
        [JsonProperty("anonymous_review")]
        [JsonConverter(typeof(IntegerJsonConverter))]
        public int AnonyMousReview { get; set; }
        public string ipAddress { get; set; } = string.Empty;
        /// <summary>
        /// UserDBTable stores this flag in the migrate_optkey column.
        /// </summary>
        public bool migrateNewOptkey { get; set; } = true;
        /// <summary>
        /// No row mapping reads or writes this flag, so it stays true unless it is changed in
        /// memory.
        /// </summary>
        public bool migrateDeviceId { get; set; } = true;
        
        #endregion
        /// <summary>
        /// Copies the identity, contact and account-link fields. EncToken, reading settings,
        /// versions, agreement data, MAC and IP address and the migration flags are left untouched.
        /// A null argument throws NullReferenceException at the first read.
        /// </summary>
        public void UpdateFromUserInfo(UserModel userModel)
        {
            this.UserName = userModel.UserName;
            this.UserID = userModel.UserID;
            this.FirstName = userModel.FirstName;
            this.LastName = userModel.LastName;
            this.Gender = userModel.Gender;
            this.UserType = userModel.UserType;
            this.Birthday = userModel.Birthday;
            this.Email = userModel.Email;
            this.DisplayName = userModel.DisplayName;
            this.FacebookID = userModel.FacebookID;
            this.IsLineMatch = userModel.IsLineMatch;
            this.DalterenEmail = userModel.DalterenEmail;
            this.Phone = userModel.Phone;
            this.NewsLetter = userModel.NewsLetter;
            this.BorrowExpireDate = userModel.BorrowExpireDate;
            this.Email_available = userModel.Email_available;
            this.IsActivateCoinAccout = userModel.IsActivateCoinAccout;
            this.IsMatchApple = userModel.IsMatchApple;
            this.IsMatchFacebook = userModel.IsMatchFacebook;
            this.IsMatchLine = userModel.IsMatchLine;
            this.IsMatchGoogle = userModel.IsMatchGoogle;
            this.AnonyMousReview = userModel.AnonyMousReview;
        }
    }
}
