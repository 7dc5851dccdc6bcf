using System;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using valtara.Business;
using Xunit;
using static TestFixtures;

/// <summary>
/// The profile page's edit job (UserProfilePage → AccountService) as ServiceLocator2 wires it,
/// against the stand-in service, with the database in a temporary data folder.
/// </summary>
[Collection("LocalDatabase")]
public class ReadersTests : TemporaryDataFolder
{
    private readonly string name;

    public ReadersTests()
    {
        name = AddStubUser("r");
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
        var edited = account.GetCurrentUser();
        (edited.FirstName, edited.LastName, edited.Gender, edited.DisplayName, edited.Phone, edited.AnonyMousReview) = ("Ann", "Lee", 2, "Edited", "0800", 1);

        Assert.Equal(6, ((Failure)(await new AccountService().Submit("nope")).Errors.Single()).Code);
        Assert.True((await new AccountService().Submit("pw")).IsSuccess);
        JObject stored = Data.Users.Single(user => (string)user["username"] == name);
        Assert.Equal("Edited", account.GetCurrentUser().DisplayName);
        Assert.Contains("Edited", stored.ToString());
        var user = new UserAuthClient().GetCurrentUser();
        Assert.Equal(new object[] { "Ann", "Lee", 2, "Edited", "0800", 1 }, new object[] { user.FirstName, user.LastName, user.Gender, user.DisplayName, user.Phone, user.AnonyMousReview });
    }
}
