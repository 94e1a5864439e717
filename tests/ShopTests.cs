using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>Issue 9: the shop in Scenes/main, browsing and buying with kamas and gems, the tooltips.</summary>
public class ShopTests
{
    /// <summary>A signed-in player with a living pet, that much gold and gems, in Scenes/main at the next start.</summary>
    public static string Player(int gold, int gems, int tokens = 0)
    {
        string folder = HostRun.NewDataFolder();
        HostRun.Run(ServerSeed.GuestSignIn, folder);
        ServerSeed.Change(folder, (data, account) =>
        {
            ServerSeed.GiveLivingPet(data, account, "Mochi");
            account["Gold"] = gold;
            account["Gems"] = gems;
            account["Tokens"] = tokens;
            // The wish and trait tutorials are done: their bubbles would take the input.
            JArray tutorials = account["Tutorials"] as JArray ?? new JArray();
            tutorials.Add(5);
            tutorials.Add(9);
            account["Tutorials"] = tutorials;
        });
        return folder;
    }

    private static string[] Steps(string output)
    {
        return output.Split("\n> ");
    }

    [Fact]
    public void TheShopListsEveryTabWithPrices()
    {
        string folder = Player(100, 10);
        string[] steps = Steps(HostRun.Run("wait 1\nclick ShopButton\nls\n"
                                           + "click BtnFood\nls PanelArticles\nclick BtnTreatment\nls PanelArticles\n"
                                           + "click BtnCusto\nls PanelArticles\nclick BtnMask\nls PanelArticles\nclick BtnAccessory\nls PanelArticles\n"
                                           + "click BtnDeco\nls PanelArticles\nclick BtnBg\nls PanelArticles\n"
                                           + "click BtnMoney\nls PanelMoney\nclick BtnGems\nls PanelMoney\nkey Escape\nls\n", folder));
        // The packs tab comes first.
        Assert.Contains("Shop(Clone)", steps[3]);
        Assert.Contains("BtnPacks [button, not interactable]", steps[3]);
        Assert.Contains("PanelPacks", steps[3]);
        // Food: the cheapest first, selected in the header with its bonuses.
        Assert.Contains("ItemName \"Candy\"", steps[5]);
        Assert.Contains("ItemDesc \"A small sweet.\"", steps[5]);
        Assert.Contains("CaracHappy \"+15\"", steps[5]);
        Assert.Contains("CurrencyText \"60\"", steps[5]);
        Assert.Equal(10, Count(steps[5], "ArticlePrefab(Clone)"));
        Assert.Equal(17, Count(steps[7], "ArticlePrefab(Clone)"));
        Assert.Contains("ItemName \"Soap\"", steps[7]);
        // Hats, masks, accessories: level items, owned level shown.
        Assert.Contains("ItemName \"Straw hat\"", steps[9]);
        Assert.Contains("CurrencyText \"150\"", steps[9]);
        Assert.Contains("NextLevelText \"Level 1\"", steps[9]);
        Assert.Equal(3, Count(steps[9], "ArticlePrefab(Clone)"));
        Assert.Contains("ItemName \"Mustache\"", steps[11]);
        Assert.Contains("ItemName \"Bib\"", steps[13]);
        Assert.Contains("ItemName \"Flower pot\"", steps[15]);
        Assert.Equal(5, Count(steps[15], "ArticlePrefab(Clone)"));
        Assert.Contains("ItemName \"Garden\"", steps[17]);
        Assert.Equal(2, Count(steps[17], "ArticlePrefab(Clone)"));
        // Kamas packs for gems, gems packs for real money (the store's price) or kamas.
        Assert.Contains("MoneyQtyText \"500 K\"", steps[19]);
        Assert.Contains("MoneyQtyText \"8000 K\"", steps[19]);
        Assert.Contains("CurrencyText \"50\"", steps[19]);
        Assert.Contains("MoneyQtyText \"300 G\"", steps[21]);
        Assert.Contains("RealCurrencyLabel \"", steps[21]);
        Assert.Contains("CurrencyText \"2000\"", steps[21]);
        // Back closes the shop; the header previewed on a pet of its own: main's is drawn, wearing nothing shown.
        Assert.DoesNotContain("Shop(Clone)", steps[23]);
        Assert.Contains("ShopButton [button]", steps[23]);
        Assert.Matches("\nPet\n(  .*\n)*  PetAnimationHandler\n", steps[23]);
        Assert.DoesNotContain("hat_", steps[23]);
    }

    [Fact]
    public void BuyingTakesThePriceAndAddsTheItem()
    {
        string folder = Player(200, 20);
        string[] steps = Steps(HostRun.Run("wait 1\nclick ShopButton\nclick BtnFood\n"
                                           + "click ArticlePrefab(Clone)\nclick ArticleScroll/ArticleSelectedPrefab(Clone)/BuyButton\n"
                                           + "ls ArticleScroll\nls ArticleList/ArticlePrefab(Clone)\nls pnl_money\n"
                                           + "click BtnMoney\nclick ArticlePrefab(Clone)\nclick ArticleScroll/ArticleSelectedPrefab(Clone)/BuyButton\n"
                                           + "ls pnl_money\nwait 3\nls ArticleScroll\nquit\n", folder));
        // Candy, 8 kamas: gold 200 -> 192, owned 1 on the article and its highlight, one buy animation.
        Assert.Contains("TxtQty \"1\"", steps[6]);
        Assert.Equal(1, Count(steps[6], "BuyAnimPrefab(Clone)"));
        Assert.Contains("CostText \"-8\"", steps[6]);
        Assert.Contains("TxtQty \"1\"", steps[7]);
        Assert.Contains("KamaText \"192\"", steps[8]);
        // 500 kamas for 5 gems: the pack becomes gold at once.
        Assert.Contains("KamaText \"692\"", steps[12]);
        Assert.Contains("GemsText \"15\"", steps[12]);
        Assert.DoesNotContain("BuyAnimPrefab", steps[14]);

        JObject account = ServerSeed.Account(folder);
        Assert.Equal(692, (int)account["Gold"]);
        Assert.Equal(15, (int)account["Gems"]);
        Assert.Equal(1, (int)account["Inventory"]["106"]);
        Assert.Equal(0, (int)account["Inventory"]["2000"]);
    }

    [Fact]
    public void TooDearOrFullItemsAreNotBought()
    {
        string folder = Player(200, 20);
        string[] steps = Steps(HostRun.Run("wait 1\nclick ShopButton\nclick BtnCusto\nclick BtnBg\n"
                                           // Garden, 300 kamas: too dear.
                                           + "click ArticlePrefab(Clone)\nclick ArticleScroll/ArticleSelectedPrefab(Clone)/BuyButton\n"
                                           + "ls MessageBox\nclick OK\nls pnl_money\n"
                                           // Beach, 15 gems, at most one: bought once, then no buy button.
                                           + "click ArticlePrefab(Clone)#1\nclick ArticleScroll/ArticleSelectedPrefab(Clone)/BuyButton\n"
                                           + "ls pnl_money\nls ArticleScroll\nclick ArticlePrefab(Clone)#1\nls ArticleScroll\nquit\n", folder));
        Assert.Contains("Message \"You do not have enough money for this item.\"", steps[7]);
        Assert.Contains("KamaText \"200\"", steps[9]);
        Assert.Contains("GemsText \"20\"", steps[9]);
        Assert.Contains("GemsText \"5\"", steps[12]);
        Assert.DoesNotContain("BuyButton", steps[13]);
        Assert.DoesNotContain("BuyButton", steps[15]);

        JObject account = ServerSeed.Account(folder);
        Assert.Equal(200, (int)account["Gold"]);
        Assert.Equal(5, (int)account["Gems"]);
        Assert.Equal(0, (int)account["Inventory"]["501"]);
        Assert.Equal(1, (int)account["Inventory"]["502"]);
    }

    [Fact]
    public void HoldingATabShowsItsTooltip()
    {
        string folder = Player(100, 10);
        string[] steps = Steps(HostRun.Run("wait 1\nclick ShopButton\npress BtnFood 1\nls\n", folder));
        // Shown while held, with the texts of that button's name; gone once released, and no click.
        Assert.Contains("held:", steps[3]);
        Assert.Contains("Tooltip(Clone)", steps[3]);
        Assert.Contains("ItemName \"Food\"", steps[3]);
        Assert.Contains("ItemDesc \"Meals and treats to feed your pet.\"", steps[3]);
        Assert.DoesNotContain("Tooltip(Clone)", steps[4]);
        Assert.Contains("BtnPacks [button, not interactable]", steps[4]);
        Assert.Contains("BtnFood [button]", steps[4]);
    }

    private static int Count(string text, string part)
    {
        int n = 0;
        for (int i = text.IndexOf(part); i >= 0; i = text.IndexOf(part, i + part.Length))
        {
            n++;
        }
        return n;
    }
}

/// <summary>Issue 50: the shop's article list and item tooltip, in the game of this test process.</summary>
[Collection("InProcessGame")]
public class ShopInProcessTests
{
    [Fact]
    public void TwoClicksWhileTheListMovesLeaveOneHighlight()
    {
        lock (InProcess.Lock)
        {
            InProcess.Start();
            InProcess.Run("click ShopButton\nclick BtnFood");
            UnityEngine.UI.ScrollRect scroll = Object.FindObjectOfType<ShopMenuController>().PanelArticles.ArticleScroll;
            scroll.velocity = new Vector2(0f, 100f);
            InProcess.Run("click ArticlePrefab(Clone)\nclick ArticlePrefab(Clone)#1\nwait 0.2");
            scroll.velocity = Vector2.zero;
            string output = InProcess.Run("wait 0.2\nls ArticleScroll\nkey Escape");
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(output, "ArticleSelectedPrefab\\(Clone\\)"));
        }
    }

    [Fact]
    public void AReusedTooltipShowsAStatThatTheItemBeforeLacked()
    {
        lock (InProcess.Lock)
        {
            InProcess.Start();
            UiItemTooltip tooltip = Object.Instantiate(GameHandler.Instance.TooltipPrefab);
            // Bread has no happiness, the apple has some.
            tooltip.InitTooltipWithItem(ItemManager.Instance.ItemsInfos[101]);
            tooltip.ResetUI();
            tooltip.InitTooltipWithItem(ItemManager.Instance.ItemsInfos[100]);
            Assert.True(tooltip.JoycePane.gameObject.activeInHierarchy);
            Object.Destroy(tooltip.gameObject);
        }
    }
}
