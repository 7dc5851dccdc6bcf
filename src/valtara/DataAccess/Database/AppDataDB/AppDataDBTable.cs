/*
 * Maps one row of the SQLite "appdata" table through Dapper.Contrib, keyed by the integer id. It
 * holds app-wide values such as the book folder path, update-check data, salt, uuid and MAC
 * address.
 */
namespace valtara.DataAccess.Database.AppDataDB
{
    using Dapper.Contrib.Extensions;

    [Table("appdata")]
    class AppDataDbTable
    {
        [Key]
        public int id { get; set; }
        public string book_folder_path { get; set; }
        public string last_check_update_app_version_timestamp { get; set; }
        public string win_latest_app_ver { get; set; }
        public string salt { get; set; }
        public string uuid { get; set; }
        public int migrate_device_id { get; set; }
        public string mac_address { get; set; }
    }
}
