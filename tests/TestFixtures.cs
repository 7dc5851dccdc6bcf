using System;
using System.IO;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;
using valtara.DataAccess.Database.UserDB;

/// <summary>
/// Starts the stand-in web service once for the test run and points the program at it through
/// ALVATIX_SERVER, before AppPaths reads it.
/// </summary>
static class LocalService
{
    internal static readonly WebServiceStub Stub = WebServiceStub.StartAsync(new StubData { LinkKey = "link-key" }).GetAwaiter().GetResult();

    [ModuleInitializer]
    internal static void PointTheProgramAtTheStub() => Environment.SetEnvironmentVariable("ALVATIX_SERVER", Stub.Url);
}

/// <summary>
/// The users the tests sign in with, on the stand-in service and in the program's database.
/// </summary>
static class TestFixtures
{
    internal static StubData Data => LocalService.Stub.Data;

    /// <summary>
    /// LoginState keeps its file under the local application data folder; on Linux that follows
    /// XDG_DATA_HOME, so the test run keeps it in a temporary folder.
    /// </summary>
    [ModuleInitializer]
    internal static void KeepTheLoginStateInATemporaryFolder() =>
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName);

    /// <summary>
    /// Adds a user with a new name (the prefix and eight random letters) to the stand-in service.
    /// </summary>
    internal static string AddStubUser(string prefix, string password = "pw")
    {
        string name = prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
        lock (Data)
        {
            Data.Users.Add(new JObject { ["username"] = name, ["email"] = name + "@mail.test", ["password"] = password, ["user_id"] = name });
        }
        return name;
    }

    /// <summary>
    /// Signs the user in as the account service keeps a sign-in: a stored row holding a token that
    /// the stand-in service knows; returns the token.
    /// </summary>
    internal static string SignInStoredUser(string name)
    {
        string token = Guid.NewGuid().ToString("N");
        lock (Data)
        {
            Data.Tokens[token] = name;
        }
        new UserDBRepository().ClearCurrentLoggedInUser();
        new UserDBRepository().SaveUser(new UserDBTable { user_name = name, enc_token = token });
        ServiceLocator2.GetLogger().InitializeAsync().Wait();
        return token;
    }
}

/// <summary>
/// A test class whose program data folder is a new temporary folder, deleted after each test, with
/// the program's database migrated unless the class asks otherwise.
/// </summary>
public abstract class TemporaryDataFolder : IDisposable
{
    protected readonly string folder = Directory.CreateTempSubdirectory().FullName;

    protected TemporaryDataFolder(bool migrate = true)
    {
        AppPaths.CachedDataFolder = folder;
        if (migrate)
        {
            new SchemaMigrator().MigrateAsync().Wait();
        }
    }

    public void Dispose()
    {
        Directory.Delete(folder, true);
    }
}
