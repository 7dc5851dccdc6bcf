/*
 * Reads and writes the "user" table through Dapper.Contrib on the base repository's connections.
 * Each read opens its own connection, swallows SQLiteException and returns null or nothing, so
 * callers see a failed read the same way as a missing row. The logged-in user is the first row
 * with a non-empty token, and the MAC address and migration helpers all go through that lookup.
 * SaveUser decides for each user whether to update or insert by looking the name up first.
 */
namespace valtara.DataAccess.Database.UserDB
{
    using Dapper.Contrib.Extensions;
    using System.Collections.Generic;
    using System.Data.SQLite;

    partial class UserDBRepository : BaseRepository
    {
        public UserDBRepository()
        {
        }

        /// <summary>
        /// Looks the row up by its user_name key. Returns null when there is no such row or when
        /// the query throws SQLiteException.
        /// </summary>
        public UserDBTable GetUser(string user_name)
        {
            UserDBTable result = null;

            using (var connection = CreateConnection())
            {
                try
                {
                    // The explicit Open, paired with Close in finally, presumes that
                    // CreateConnection returns a connection that is not yet open.
                    connection.Open();
                    result = connection.Get<UserDBTable>(user_name);
                }
                catch (SQLiteException)
                {
                    // Returning from catch still runs finally, so the connection is closed before
                    // the using block disposes it.
                    return result;
                }
                finally
                {
                    connection.Close();
                }
            }
            return result;
        }

        public void DeleteAllData()
        {
            using (var connection = CreateConnection())
            {
                try
                {
                    connection.Open();
                    connection.DeleteAll<UserDBTable>();
                }
                catch (SQLiteException)
                {
                    return;
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Returns null, not an empty list, when the query throws SQLiteException.
        /// </summary>
        public List<UserDBTable> GetAllUser()
        {
            List<UserDBTable> result = null;

            using (var connection = CreateConnection())
            {
                try
                {
                    connection.Open();
                    result = (List<UserDBTable>)connection.GetAll<UserDBTable>();
                }
                catch (SQLiteException)
                {
                    return result;
                }
                finally
                {
                    connection.Close();
                }
            }
            return result;
        }

        public void ClearCurrentLoggedInUser()
        {
            using (var connection = CreateConnection())
            {
                try
                {
                    connection.Open();
                    SQLiteCommand cmd = new SQLiteCommand(Query.UserDBQuery.CLEAR_CURRENT_LOGGED_IN_USER, connection);
                    cmd.ExecuteNonQuery();

                }
                catch (SQLiteException)
                {
                    return;
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// The user whose row holds a token (ClearCurrentLoggedInUser clears it); null when nobody
        /// is logged in or the read fails.
        /// </summary>
        public UserDBTable GetCurrentLoggedInUser()
        {
            // Find keeps table order, so when several rows hold a token the first one wins. A null
            // list from a failed read yields null.
            return GetAllUser()?.Find(user => !string.IsNullOrEmpty(user.enc_token));
        }

        public string GetCurrentUserMacAddress()
        {
            var user = GetCurrentLoggedInUser();
            if (user != null)
            {
                return user.mac_address;
            }
            return string.Empty;
        }

        public void SaveMacAddress(string macAddress)
        {
            var user = GetCurrentLoggedInUser();
            if (user != null)
            {
                user.mac_address = macAddress;
                this.SaveUser(user);
            }
        }

        public bool IsNeedMigrateOptkey()
        {
            var user = GetCurrentLoggedInUser();
            if (user != null)
            {
                // Either flag set to 1 means migration is needed; with no logged-in user the
                // answer is false.
                return user.migrate_uuid == 1 || user.migrate_optkey == 1;
            }
            return false;
        }

        public void SetAllUserNeedMigrate(bool needMigrate)
        {
            var users = GetAllUser();
            foreach (var user in users)
            {
                // Both columns take the same value for every row, and all rows are written back in
                // one UpdateMultipleRecords call.
                user.migrate_uuid = needMigrate ? 1 : 0;
                user.migrate_optkey = needMigrate ? 1 : 0;
            }
            this.UpdateMultipleRecords(users);
        }

        public void SaveUser(UserDBTable user)
        {
            List<UserDBTable> users = new List<UserDBTable>();
            users.Add(user);
            this.SaveUser(users);
        }

        public void SaveUser(List<UserDBTable> users)
        {
            List<UserDBTable> updateRecords = new List<UserDBTable>();
            List<UserDBTable> insertRecords = new List<UserDBTable>();
            foreach (var user in users)
            {
                // Each user costs one GetUser query and connection. A failed lookup returns null,
                // which sends that user to the insert list.
                if (GetUser(user.user_name) != null)
                {
                    updateRecords.Add(user);
                }
                else
                {
                    insertRecords.Add(user);
                }
            }
            // Updates run before inserts, and an empty list skips its call.
            if (updateRecords.Count > 0)
            {
                this.UpdateMultipleRecords(updateRecords);
            }
            if (insertRecords.Count > 0)
            {
                this.BatchInsert(insertRecords);
            }
        }

        public void CreateTable()
        {
            this.NonQuery(Query.UserDBQuery.CREATE_TABLE, null);
        }
    }
}
