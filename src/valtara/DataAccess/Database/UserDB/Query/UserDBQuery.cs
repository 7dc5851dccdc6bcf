/*
 * Holds the SQL text for the local user table: one statement that creates it and one that logs
 * everyone out. The create statement can run at every start, because IF NOT EXISTS leaves an
 * existing table and its columns unchanged. A column added to this text therefore never reaches a
 * table that already exists. The logout statement has no WHERE clause, so it empties enc_token on
 * every row.
 */
namespace valtara.DataAccess.Database.UserDB.Query
{
    /// <summary>
    /// SQL of the "user" table; the columns are the properties of UserDBTable.
    /// </summary>
    static class UserDBQuery
    {
        /// <summary>
        /// user_name is the primary key, so there is at most one row per user name. The columns
        /// hold profile data, account links, reader settings, sort choices, sync versions and
        /// agreement state.
        /// </summary>
        public const string CREATE_TABLE = "CREATE TABLE IF NOT EXISTS user (" +
            "user_name TEXT PRIMARY KEY, user_id TEXT, enc_token TEXT, firstname TEXT, " +
            "lastname TEXT, gender INTEGER, userType INTEGER, birthday TEXT, email TEXT, " +
            "display_name TEXT, facebook_id INTEGER, is_line_matched INTEGER, " +
            "is_facebook_matched INTEGER, is_apple_matched INTEGER, " +
            "is_google_matched INTEGER, dalteren_email TEXT, customer_mobile_id TEXT, " +
            "language_mode INTEGER, mybooks_version INTEGER, mycollection_version INTEGER, " +
            "doublePageMode INTEGER, useRightHand INTEGER, orientLock INTEGER, " +
            "rate_app_shown INTEGER, is_firsttime_login INTEGER, fontSize INTEGER, " +
            "sharp_mode INTEGER, bundleType INTEGER, showFilter INTEGER, " +
            "is_sync_reading_page INTEGER, is_sync_across_device INTEGER, " +
            "sort_my_cloud TEXT, sort_book_by TEXT, sort_series_by TEXT, shelf_mode TEXT, " +
            "colorMode TEXT, fontFamily TEXT, time_stamp TEXT, time_diff TEXT, " +
            "isVerticalScroll INTEGER, invert_backgroud_color INTEGER, " +
            "preferred_reading_format INTEGER, agreement_version_list TEXT, " +
            "last_sync_agreement_date TEXT, status_agreement_list TEXT, " +
            "pdf_fit_width_mode INTEGER, last_sync_consent_timestamp TEXT, " +
            "is_full_screen_mode INTEGER, migrate_uuid INTEGER, " +
            "enable_reader_transition INTEGER, timestamp_diff INTEGER, mac_address TEXT, " +
            "system_theme TEXT, anonymous_review INTEGER, ip_address TEXT, " +
            "migrate_optkey INTEGER)";

        /// <summary>
        /// The logged-in user is the one whose row holds a token; logging out clears it and keeps
        /// the row.
        /// </summary>
        public const string CLEAR_CURRENT_LOGGED_IN_USER = "UPDATE user SET enc_token = NULL";
    }
}
