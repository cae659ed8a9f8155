using Android.App;
using BrimeRia.Example;
using CheckPoint;
using Newtonsoft.Json;

namespace BrimeRia.Tests;

/// <summary>
/// A Dalvilia store signs in on the Settings tab: master user or sub-user, then shop, then a
/// cashier with PIN; the app then holds the Dalvilia licence and the menu lists its modules.
/// </summary>
public class DalviliaSignInTests : AppTest
{
    static Task<string?> Setting(string key) => Ui(() => new SettingService().getSetting(key, null));

    static async Task Until(string text, bool shown = true)
    {
        for (int i = 0; i < 150 && (await ScreenText()).Contains(text) != shown; i++) await Task.Delay(100);
        await Screen.Settle();
    }

    /// <summary>Settings tab, "BrimeRia POS", then the master user's (or sub-user's) login.</summary>
    static async Task SignIn(string masterUser, string password, string? subUser = null)
    {
        await Tap("BrimeRia POS");
        await Tap("Dalvilia login master user");
        if (subUser != null)
        {
            await Tap("DalviliaLoginType");
            await Type("UserName", subUser);
        }
        await Type("MasterUser", masterUser);
        await Type("Password", password);
        await Tap("ValidateButton");
        await Until("Validating", shown: false);
    }

    /// <summary>Signed in as nordlys, back on the hub, shop Oslo picked: the user list is shown.</summary>
    static async Task SignInToOslo()
    {
        await SignIn("nordlys", "Nordlys-2024");
        await Do("back");
        await Tap("Dalvilia select your shop");
        await Tap("Nordlys Oslo Sentrum");
        await Until("Kari Nordmann");
    }

    [Fact]
    public async Task MasterUserSignsInAndTheShopsAndEntityTypesAreStored()
    {
        await SignIn("nordlys", "Nordlys-2024");

        var shops = JsonConvert.DeserializeObject<List<Store>>((await Setting("Shops"))!)!;
        Assert.Equal(new[] { "11", "12", "13" }, shops.Select(s => s.id));
        var types = JsonConvert.DeserializeObject<Dictionary<string, string>>((await Setting("EntityTypes"))!)!;
        Assert.Equal("102", types["StockEvent.StockEvent.CountStockEvent"]);
        await Do("back");
        string hub = await ScreenText();
        Assert.Contains("Dalvilia selected master user: nordlys", hub);
        Assert.Contains("[Dalvilia login cashier] (disabled)", hub);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public async Task WrongPasswordShowsTheRefusalAndStoresNothing()
    {
        await SignIn("nordlys", "Nordlys-2023");

        Assert.Contains("UnknownLicense - Username and password was not approved", await ScreenText());
        Assert.Null(await Setting("Shops"));
        Assert.Null(await Setting("EntityTypes"));
        await Do("back");
        Assert.Contains("[Dalvilia select your shop] (disabled)", await ScreenText());
    }

    [Fact]
    public async Task SubUserKeepsOnlyItsShops()
    {
        await SignIn("nordlys", "Lager-2024", subUser: "lager");

        var shops = JsonConvert.DeserializeObject<List<Store>>((await Setting("Shops"))!)!;
        Assert.Equal(new[] { "11", "13" }, shops.Select(s => s.id));
        Assert.Equal("Subuser", await Setting("DalviliaLoginType"));
        await Do("back");
        Assert.Contains("Dalvilia selected master user: nordlys / lager", await ScreenText());
    }

    [Fact]
    public async Task PickingAShopStoresItAndListsItsActiveCashiers()
    {
        await SignInToOslo();

        Assert.Equal("101", await Setting("ItemStockLocation"));
        Assert.Equal("11", await Setting("ItemStoreNumber"));
        Assert.Equal("Nordlys Oslo Sentrum", await Setting("StoreName"));
        Assert.Equal("Europe/Oslo", await Setting("ShopTimeZone"));
        // Per Sluttet is inactive, Lise Berg and Siri Sentral work in other shops, lager is no cashier.
        var users = await Ui(() => ((UserLoginPage)Screen.Current).Users.Select(u => u.name).ToList());
        Assert.Equal(new[] { "Kari Nordmann", "Ola Hansen" }, users);
    }

    [Fact]
    public async Task RightPinGivesTheLicenceAndTheMenuWrongPinDoesNotAndCanBeRetried()
    {
        await SignInToOslo();
        Host.Answers.Enqueue("4321");
        await Tap("Kari Nordmann");

        Assert.Contains("[alert] Dalvilia wrong PIN title", Host.Dialogs.Last());
        Assert.Equal("[]", await Setting("Modules"));   // the master user's sign-in holds no module

        Host.Answers.Enqueue("1234");
        await Tap("Kari Nordmann");   // the same cashier again
        await Until("*Menu*");

        Assert.Equal("Kari Nordmann", await Setting("DalviliaUserName"));
        var menu = await WaitFor<MenuPage>();
        var modules = await Ui(() => menu.Modules.Select(m => m.ModuleName).ToList());
        Assert.Contains("Module name item scan", modules);
        Assert.Contains("Module name ticket validation", modules);
        Assert.Contains("Module name full count", modules);

        // A licensed start goes on to the saved back office; Back from it reaches the selection.
        await Restart();
        await Tap("Settings");
        await WaitFor<DalviliaControllerPage>();
        await Do("back");
        Assert.IsType<BackofficeSelectionPage>(await Ui(() => Screen.Current));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public async Task SigningOutFromTheShopKeepsTheMasterUserAndFromTheMasterUserClearsTheLicence()
    {
        await SignInToOslo();
        Host.Answers.Enqueue("1234");
        await Tap("Kari Nordmann");
        await Until("*Menu*");

        await Tap("Settings");
        await WaitFor<DalviliaControllerPage>();
        Assert.Contains("Dalvilia selected cashier: Kari Nordmann", await ScreenText());
        Host.Answers.Enqueue("Logout from shop");
        await Tap("Logout");
        Assert.Null(await Setting("StoreName"));
        Assert.Null(await Setting("DalviliaUserName"));
        Assert.Null(await Setting("Modules"));   // the menu goes with the shop and cashier
        Assert.Null(await Setting("UseKPI"));    // and so do the sales figures
        Assert.Contains("Dalvilia selected master user: nordlys", await ScreenText());

        Host.Answers.Enqueue("Logout masteruser");
        await Tap("Logout");
        await WaitFor<BackofficeSelectionPage>();
        Assert.Null(await Setting("Modules"));
        Assert.Null(await Setting("Shops"));
        await Tap("Menu");
        Assert.Contains("Login to see menu", await ScreenText());
    }
}
