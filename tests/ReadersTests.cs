using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>
/// The profile page's edit job (UserProfilePage → AccountService) as ServiceLocator2 wires it,
/// against the stand-in service, with the database in a temporary data folder.
/// </summary>
[Collection("LocalDatabase")]
public class ReadersTests : IDisposable
{
    private static StubData Data => LocalService.Stub.Data;
    private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
    private readonly string name = "r" + Guid.NewGuid().ToString("N").Substring(0, 8);

    public ReadersTests()
    {
        Directory.CreateDirectory(folder);
        AppPaths.CachedDataFolder = folder;
        new SchemaMigrator().MigrateAsync().Wait();
        lock (Data)
        {
            Data.Users.Add(new JObject { ["username"] = name, ["email"] = name + "@mail.test", ["password"] = "pw", ["user_id"] = name });
        }
    }

    public void Dispose()
    {
        Directory.Delete(folder, true);
    }

    [Fact]
    public async Task ProfileEditedOnThePageIsSentWithThePasswordAndReadBack()
    {
        string token = Guid.NewGuid().ToString("N");
        lock (Data)
        {
            Data.Tokens[token] = name;
        }
        IUserProfileService account = ServiceLocator2.GetLogger();
        Assert.True((await account.LoadUserAsync(token)).IsSuccess);
        account.GetCurrentUser().DisplayName = "Edited";
        account.GetCurrentUser().Phone = "0800";

        Assert.True((await new AccountService().Submit("nope")).IsFailed);
        Assert.True((await new AccountService().Submit("pw")).IsSuccess);
        JObject stored = Data.Users.Single(user => (string)user["username"] == name);
        Assert.Equal("Edited", account.GetCurrentUser().DisplayName);
        Assert.Contains("Edited", stored.ToString());
    }
}
