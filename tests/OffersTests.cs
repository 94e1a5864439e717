using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json.Linq;
using UnityEngine.Purchasing;
using UnityEngine.StandIn;
using Xunit;

/// <summary>Issue 10: the real-money offers (packs, the day's gondola, money packs), buying them, the pack timer.</summary>
public class OffersTests
{
    private static string[] Steps(string output)
    {
        return output.Split("\n> ");
    }

    private static int Count(string text, string part)
    {
        return Regex.Matches(text, Regex.Escape(part)).Count;
    }

    private static string Timer(string text, string name)
    {
        return Regex.Match(text, name + " \"([^\"]*)\"").Groups[1].Value;
    }

    [Fact]
    public void ThePacksTabListsThePacksAndTheDaysGondola()
    {
        string folder = ShopTests.Player(100, 10);
        // An account 90.5 minutes old: the starter pack has 6d 22:29:30 left, less the seconds the start takes.
        ServerSeed.Change(folder, (data, account) => account["CreationDate"] = ServerSeed.Date(DateTime.Now.AddSeconds(-5430)));
        // (A pack's remaining time shows after its first second on screen.)
        string[] steps = Steps(HostRun.Run("wait 1\nclick ShopButton\nwait 0.5\nls PanelPacks\nclick PackPrefab(Clone)\nls Header\n"
                                           + "click Gondola02\nls Header\nwait 2\nls PanelPacks\n", folder));
        string packs = steps[4];
        // Every pack both the store and the studio sell, with the store's price; the starter pack first.
        Assert.Equal(10, Count(packs, "PackPrefab(Clone)"));
        Assert.Contains("Price \"$1.99\"", packs);
        Assert.Contains("Name \"Spooky pack\"", packs);
        Assert.Contains("Name \"Master pack II\"", packs);
        Assert.True(packs.IndexOf("Name \"Starter pack\"") < packs.IndexOf("Name \"Spooky pack\""));
        Assert.Matches("RemainingTime \"6d 22:29:", packs);
        // The day's three gondola offers with their goods, and the countdown to midnight.
        Assert.Contains("TxtPrice \"$0.99\"", packs);
        Assert.Contains("TxtPrice \"$1.99\"", packs);
        Assert.Contains("TxtPrice \"$4.99\"", packs);
        Assert.Equal(3, Count(packs, "item_2026 image \"2026\""));
        Assert.Contains("GondolaDayTitle \"Today's gondola: ", packs);
        TimeSpan timer = TimeSpan.Parse(Timer(steps[10], "GondolaTimer"));
        Assert.InRange(timer.TotalSeconds, (DateTime.Today.AddDays(1) - DateTime.Now).TotalSeconds - 1, (DateTime.Today.AddDays(1) - DateTime.Now).TotalSeconds + 60);
        // Selecting a row fills the header.
        Assert.Contains("Title \"Starter pack\"", steps[6]);
        Assert.Contains("Straw hat", steps[6]);
        Assert.Contains("Currency \"USD\"", steps[6]);
        Assert.Contains("Price \"1.99\"", steps[6]);
        Assert.Contains("Title \"Gondola offer ", steps[8]);
        Assert.Contains("Price \"1.99\"", steps[8]);
    }

    [Fact]
    public void MoneyPacksShowTheStoresPrice()
    {
        string folder = ShopTests.Player(100, 10);
        string[] steps = Steps(HostRun.Run("wait 1\nclick ShopButton\nclick BtnMoney\nclick BtnGems\nls PanelMoney\n"
                                           + "click ArticleList/ArticlePrefab(Clone)#1\nclick ArticleScroll/ArticleSelectedPrefab(Clone)/BuyButton\nls MessageBox\n", folder));
        Assert.Contains("RealCurrencyLabel \"0.99 USD\"", steps[5]);
        Assert.Contains("RealCurrencyLabel \"9.99 USD\"", steps[5]);
        // The gems bought with kamas keep their kamas price.
        Assert.Contains("CurrencyText \"2000\"", steps[5]);
        // The selected money pack buys through the store (which answers unpaid), not with kamas or gems.
        Assert.Contains("Message \"Something went wrong : UserCancelled", steps[8]);
    }

    [Fact]
    public void AnUnpaidPurchaseShowsTheStoresFailureAndChangesNothing()
    {
        string folder = ShopTests.Player(100, 10);
        string[] steps = Steps(HostRun.Run("wait 1\nclick ShopButton\nclick PackPrefab(Clone)\nclick PackPrefab(Clone)/BuyButton\nls MessageBox\nls pnl_money\n", folder));
        Assert.Contains("Message \"Something went wrong : UserCancelled", steps[5]);
        Assert.Contains("KamaText \"100\"", steps[6]);
        Assert.Contains("GemsText \"10\"", steps[6]);
        // The studio opened an order that stays unpaid, and holds no gift.
        JObject data = JObject.Parse(File.ReadAllText(Path.Combine(folder, "server.json")));
        Assert.Single(data["Orders"]);
        Assert.False((bool)data["Orders"][0]["Paid"]);
        Assert.Empty(data["Gifts"]);
    }

    [Fact]
    public void MainShowsTheShortestPackTimer()
    {
        string folder = ShopTests.Player(100, 10);
        string[] steps = Steps(HostRun.Run("wait 6\nls ShopWarning\nwait 2\nls ShopWarning\n", folder));
        // The spooky pack ends two days after the studio's shop opened (the starter pack has seven).
        string first = Timer(steps[2], "TimerLabel");
        Assert.Matches("^1d 23:5\\d:\\d\\d$", first);
        Assert.NotEqual(first, Timer(steps[4], "TimerLabel"));
        // No pack with time left: no timer.
        ServerSeed.Change(folder, (data, account) =>
        {
            foreach (JObject article in data["ShopArticles"])
                article["Enddate"] = null;
            account["CreationDate"] = ServerSeed.Date(DateTime.Now.AddDays(-8));
        });
        string output = HostRun.Run("wait 6\nls MainScene\n", folder);
        Assert.Contains("pnl_money", output);
        Assert.DoesNotContain("TimerLabel", output);
    }
}

/// <summary>
/// Issue 10, the store's paid answers: these run the game in this test process, where a test's own call can make
/// the store pay (the host's process never gets such a call); alone, since the game's settling waits for idle
/// thread-pool threads.
/// </summary>
[Collection("InProcessGame")]
public class OffersPaidTests
{
    [Fact]
    public void APaidPurchaseIsValidatedAndHeldAsAGift()
    {
        lock (InProcess.Lock)
        {
            string folder = InProcess.Start();
            InProcess.Run("click ShopButton");
            FakeStore.ApprovePurchase("com.pelnerix.dofuspets.starterpack");
            string output = InProcess.Run("click PackPrefab(Clone)\nclick PackPrefab(Clone)/BuyButton\nls MessageBox\nclick OK\nkey Escape");
            Assert.Contains("Message \"Thank you! Your purchase waits for you as a gift.\"", output);
            JObject data = JObject.Parse(File.ReadAllText(Path.Combine(folder, "server.json")));
            Assert.True((bool)data["Orders"].Single()["Paid"]);
            JToken gift = data["Gifts"].Single();
            Assert.Contains(gift["Definition"]["Actions"], a => (long)a["ItemId"] == 300 && (long)a["Quantity"] == 1);
            Assert.Contains(com.adjust.sdk.Adjust.Tracked, e => e.EventToken == "ADJUST_TOKEN_STARTERPACK" && e.Revenue == 1.99 && e.Currency == "USD");
        }
    }

    [Fact]
    public void APurchaseReportedWithNoButtonOnScreenAddsThePacksItems()
    {
        lock (InProcess.Lock)
        {
            InProcess.Start();
            int candies = Inventory.Instance.GetItemQuantity(106);
            int cakes = Inventory.Instance.GetItemQuantity(103);
            FakeStore.ApprovePurchase("com.pelnerix.dofuspets.ballotinpack");
            Pelnerix.Purchasing.PelnerixIapButton.PelnerixIapButtonStoreManager.Instance.Purchase("com.pelnerix.dofuspets.ballotinpack");
            string output = InProcess.Run("ls MessageBox\nclick OK");
            Assert.Contains("Message \"Your purchase Sweets pack has been delivered.\"", output);
            Assert.Equal(candies + 10, Inventory.Instance.GetItemQuantity(106));
            Assert.Equal(cakes + 5, Inventory.Instance.GetItemQuantity(103));
        }
    }
}

/// <summary>Issue 50: the gondola offer of a given day.</summary>
[Collection("InProcessGame")]
public class GondolaDayTests
{
    [Fact]
    public void TheGondolaOfAnotherDayIsThatDays()
    {
        lock (InProcess.Lock)
        {
            InProcess.Start();
            ShopGondolaManager manager = new UnityEngine.GameObject("Gondola").AddComponent<ShopGondolaManager>();
            DayOfWeek tomorrow = (DayOfWeek)(((int)DateTime.Now.DayOfWeek + 1) % 7);
            ShopGondolaManager.GondolaDay day = manager.GetDay(tomorrow);
            Assert.Equal((EvolutionType)(int)tomorrow, day.Evolution);
            Assert.NotEqual(manager.GetDay(DateTime.Now.DayOfWeek).Keys[0], day.Keys[0]);
            UnityEngine.Object.Destroy(manager.gameObject);
        }
    }
}
