/*
 * Tests the schema migrator and the user repository on the program's SQLite file in a per-test
 * temporary folder. The constructor passes migrate: false, so each test decides when
 * SchemaMigrator runs. Tests can therefore start from an empty file, a file with a foreign table,
 * or a file that is already migrated. Tables reads sqlite_master so that the set of tables can be
 * compared before and after a migration.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using valtara.DataAccess.Database.UserDB;
using Xunit;

/// <summary>
/// The program's SQLite file, in a temporary data folder.
/// </summary>
[Collection("LocalDatabase")]
public class LocalDatabaseTests : TemporaryDataFolder
{
    public LocalDatabaseTests()
        : base(migrate: false)
    {
    }

    private static List<string> Tables()
    {
        using (var connection = BaseRepository.CreateConnection())
        {
            // Names come back sorted, so expected lists can be compared in order.
            return connection.Query<string>("SELECT name FROM sqlite_master WHERE type = 'table' ORDER BY name").ToList();
        }
    }

    [Fact]
    public async Task LoggedInUserIsStoredReadBackAndLoggedOut()
    {
        await new SchemaMigrator().MigrateAsync();
        var repository = new UserDBRepository();
        // The first user has a token and the second has none; the lookup below finds the one with
        // the token as logged in.
        repository.SaveUser(new UserDBTable { user_name = "ann", enc_token = "token" });
        repository.SaveUser(new UserDBTable { user_name = "bob" });

        Assert.Equal("ann", repository.GetCurrentLoggedInUser().user_name);
        // The MAC address goes onto the logged-in user's row, as the GetUser read at the end
        // shows.
        repository.SaveMacAddress("00-11");
        Assert.Equal("00-11", repository.GetCurrentUserMacAddress());
        Assert.Equal(2, repository.GetAllUser().Count);

        // Clearing the login keeps the row and its MAC address; only the logged-in lookup returns
        // null afterwards.
        repository.ClearCurrentLoggedInUser();
        Assert.Null(repository.GetCurrentLoggedInUser());
        Assert.Equal("00-11", repository.GetUser("ann").mac_address);
    }

    [Fact]
    public async Task DataFolderOfANewMachineIsCreatedWithTheSchema()
    {
        // A nested path that does not exist yet, so MigrateAsync must create the folders before it
        // creates the file.
        AppPaths.CachedDataFolder = System.IO.Path.Combine(folder, "new", "data");
        await new SchemaMigrator().MigrateAsync();

        new UserDBRepository().SaveUser(new UserDBTable { user_name = "ann", enc_token = "token" });
        Assert.Equal("ann", new UserDBRepository().GetCurrentLoggedInUser().user_name);
    }

    [Fact]
    public async Task MigrationFlagsAreSetForEveryStoredUser()
    {
        await new SchemaMigrator().MigrateAsync();
        var repository = new UserDBRepository();
        // The list overload saves both users in one call.
        repository.SaveUser(new List<UserDBTable> { new UserDBTable { user_name = "ann", enc_token = "token" }, new UserDBTable { user_name = "bob" } });

        // The flag is set for both users, including the one without a token.
        repository.SetAllUserNeedMigrate(true);
        Assert.True(repository.IsNeedMigrateOptkey());
        Assert.All(repository.GetAllUser(), user => Assert.Equal(1, user.migrate_optkey));
        repository.SetAllUserNeedMigrate(false);
        // Once the flag is cleared for all users, IsNeedMigrateOptkey reports false.
        Assert.False(repository.IsNeedMigrateOptkey());
    }

    [Fact]
    public async Task FreshDatabaseGetsTheSchemaButNoVersionStamp()
    {
        await new SchemaMigrator().MigrateAsync();

        // The version stamp is hidden SQL, which runs as its id text, fails and is swallowed:
        // only the schema's own tables are there.
        Assert.Equal(new[] { "appdata", "collection_book_name", "collection_book_tag", "collection_history", "collection_index",
            "collection_sequence", "collection_tagged", "collections", "mybooks", "user" }, Tables());
    }

    [Fact]
    public async Task FileWithoutTheSchemaIsDeletedAndBuiltAnew()
    {
        using (var connection = BaseRepository.CreateConnection())
        {
            // A table that is not part of the schema is written before migration so that the file
            // looks foreign.
            connection.Execute("CREATE TABLE old (id INTEGER)");
        }

        await new SchemaMigrator().MigrateAsync();

        // The old table is gone and the schema is present, so the file was replaced rather than
        // extended.
        Assert.DoesNotContain("old", Tables());
        Assert.Contains("user", Tables());
    }

    [Fact]
    public async Task ExistingDatabaseIsLeftAsItIs()
    {
        await new SchemaMigrator().MigrateAsync();
        new UserDBRepository().SaveUser(new UserDBTable { user_name = "ann" });
        // Snapshot of the tables after the first migration, to compare with the tables after the
        // second run.
        List<string> tables = Tables();

        // The stored version is read by hidden SQL, which fails here, so no upgrade step runs
        // whatever the version.
        await new SchemaMigrator().MigrateAsync();

        Assert.Equal(tables, Tables());
        // The stored user survives, so the second run did not rebuild the file.
        Assert.NotNull(new UserDBRepository().GetUser("ann"));
    }
}
