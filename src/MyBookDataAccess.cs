/*
 * Stores books in SQLite through Dapper.Contrib. Lookups by combined key open their own connection
 * and turn SQLite errors into a null result. Saves split the rows into updates and inserts by
 * looking each key up first. Deletes resolve keys to stored rows before removing them. Table
 * creation and clearing run SQL text from the string table through the base repository's NonQuery.
 */
using System.Collections.Generic;
using Dapper.Contrib.Extensions;
using valtara.DataAccess.Database.MyBookDB;

internal sealed class MyBookDataAccess : BaseRepository
{
    private IUserProfileService userProfileService = ServiceLocator2.GetLogger();

    public MyBookDataAccess()
    {
    }

    public MyBookDBTable GetBookByKey(string key)
    {
        MyBookDBTable result = null;
        using (System.Data.SQLite.SQLiteConnection sqliteConnection = CreateConnection())
        {
            try
            {
                sqliteConnection.Open();
                // Gets the row by its key; a missing row gives null, and a swallowed SQLite error
                // also leaves null, so callers cannot tell the two apart.
                result = sqliteConnection.Get<MyBookDBTable>(key, null, null);
            }
            catch (System.Data.SQLite.SQLiteException)
            {
            }
            finally
            {
                sqliteConnection.Close();
            }
        }

        return result;
    }

    public void CreateTables()
    {
        // Two statements run one after the other, each through NonQuery.
        string sqlStr = string.Format(StringTable.bti(-2033465532), new object[0]);
        this.NonQuery(sqlStr);
        sqlStr = string.Format(StringTable.bti(-2033465444), new object[0]);
        this.NonQuery(sqlStr);
    }

    public void SaveBook(MyBookDBTable book)
    {
        this.SaveBooks(new List<MyBookDBTable>
        {
            book
        });
    }

    public void SaveBooks(List<MyBookDBTable> books)
    {
        List<MyBookDBTable> list = new List<MyBookDBTable>();
        List<MyBookDBTable> list2 = new List<MyBookDBTable>();
        foreach (MyBookDBTable myBookDBTable in books)
        {
            // Each book gets its own lookup and connection. Existing keys go to the update list
            // and the rest go to one batch insert; a lookup that failed with an error counts as
            // missing.
            if (this.GetBookByKey(myBookDBTable.combined_primary_key) != null)
            {
                list.Add(myBookDBTable);
            }
            else
            {
                list2.Add(myBookDBTable);
            }
        }

        if (list.Count > 0)
        {
            this.UpdateMultipleRecords<MyBookDBTable>(list);
        }

        if (list2.Count > 0)
        {
            this.BatchInsert<MyBookDBTable>(list2);
        }
    }

    public void DeleteBooks(string prefix, List<string> keys)
    {
        List<MyBookDBTable> list = new List<MyBookDBTable>();
        foreach (string arg in keys)
        {
            // Each key is joined to the prefix with a separator string to form the combined key;
            // keys with no stored row are skipped.
            MyBookDBTable myBookDBTable = this.GetBookByKey(prefix + StringTable.bti(-2033477744) + arg);
            if (myBookDBTable != null)
            {
                list.Add(myBookDBTable);
            }
        }

        // When no row was found, no connection is opened at all.
        if (list.Count > 0)
        {
            using (System.Data.SQLite.SQLiteConnection sqliteConnection = CreateConnection())
            {
                try
                {
                    sqliteConnection.Open();
                    // The delete is waited for before the connection closes.
                    sqliteConnection.DeleteAsync(list, null, null).GetAwaiter().GetResult();
                }
                catch (System.Data.SQLite.SQLiteException)
                {
                }
                finally
                {
                    sqliteConnection.Close();
                }
            }
        }
    }

    public void ClearAll()
    {
        this.NonQuery(StringTable.bti(-2033467156), null);
    }
}
