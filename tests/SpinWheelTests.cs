using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using com.evlefen.LocalSave;
using Xunit;

/// <summary>Issue 12: the spin wheel, reached from the main HUD with a token.</summary>
public class SpinWheelTests
{
    private const string ToTheWheel = "wait 1\nclick SpinWheelButton\nwait 2\n";
    private const string SpinAndOpen = "wait 8\nls SpinWheel\ntap 540 960\nwait 4\nls SpinWheel\ntap 540 960\nwait 1\nls SpinWheelRelaunchPrefab(Clone)\n";

    /// <summary>The reward a wheel listing shows: its type, and the amount or the item ids.</summary>
    private class Reward
    {
        public string Type;
        public int Amount;
        public List<int> Items = new List<int>();
    }

    private static Reward Shown(string ls)
    {
        var reward = new Reward();
        Match money = Regex.Match(ls, "MoneyText \"\\+ (\\d+)\"");
        if (ls.Contains("ChestImage image \"KamasPurse\"") || ls.Contains("ChestImage image \"GemsPurse\""))
        {
            reward.Type = ls.Contains("KamasPurse") ? "Kamas" : "Gems";
            reward.Amount = int.Parse(money.Groups[1].Value);
            return reward;
        }
        reward.Items = Regex.Matches(ls, "img_rewardIcon image \"(\\d+)\"").Select(m => int.Parse(m.Groups[1].Value)).ToList();
        int kind = reward.Items.Count > 0 ? reward.Items[0] / 100 : 0;
        reward.Type = kind == 1 ? "Food" : kind == 2 ? "Treatment" : kind == 3 ? "Custom" : kind >= 4 ? "Decoration" : "none";
        return reward;
    }

    private static string[] Steps(string output)
    {
        return output.Split("\n> ");
    }

    private static int Owned(PbLocalSave.Types.PbAccount account, int id)
    {
        return account.Items.Where(i => i.ItemId == id).Sum(i => i.Quantity);
    }

    private static void AssertHeld(PbLocalSave.Types.PbAccount account, Reward reward, int gold, int gems)
    {
        Assert.Equal(gold + (reward.Type == "Kamas" ? reward.Amount : 0), account.Gold);
        Assert.Equal(gems + (reward.Type == "Gems" ? reward.Amount : 0), account.Gems);
        foreach (int id in reward.Items)
        {
            Assert.Equal(1, Owned(account, id));
        }
    }

    [Fact]
    public void ASpinSpendsTheTokenAndGrantsItsReward()
    {
        string folder = ShopTests.Player(200, 20, 1);
        string[] steps = Steps(HostRun.Run(ToTheWheel + "ls SpinWheel\nclick GoButton\n" + SpinAndOpen
                                           + "click QuitButton\nls SpinWheel\nclick BackButton\nwait 2\nls InGameUIController\n", folder));
        Assert.Contains("scene: Scenes/spinWheel", steps[4]);
        Assert.Contains("TokenLabel \"1\"", steps[4]);
        Assert.Contains("GoButton [button]", steps[4]);

        Reward reward = Shown(steps[7]);
        Assert.Contains("TokenLabel \"0\"", steps[7]);
        Assert.Contains("RewardPanel", steps[7]);
        Assert.Contains(reward.Type, new[] { "Kamas", "Gems", "Food", "Treatment", "Custom", "Decoration" });
        Assert.Equal(reward.Type == "Food" ? 5 : reward.Type == "Treatment" ? 3 : reward.Type == "Custom" || reward.Type == "Decoration" ? 1 : 0, reward.Items.Count);
        Assert.Equal(reward.Items.Count, reward.Items.Distinct().Count());
        if (reward.Type == "Kamas")
        {
            Assert.InRange(reward.Amount, 100, 200);
            Assert.Contains("KamaText \"200\"", steps[7]);
        }
        if (reward.Type == "Gems")
        {
            Assert.InRange(reward.Amount, 5, 10);
            Assert.Contains("GemsText \"20\"", steps[7]);
        }
        // First tap: the chest opens (a purse stays a purse); second tap: the relaunch offer.
        if (reward.Items.Count > 0)
        {
            Assert.Contains("ChestImage image \"OpenChestTexture\"", steps[10]);
        }
        Assert.Contains("GemsButton [button]", steps[13]);
        Assert.Contains("AdButton [button]", steps[13]);
        // Quitting keeps the reward; Back returns to main.
        Assert.Contains("BackButton [button]", steps[15]);
        Assert.Contains("GoButton [button, not interactable]", steps[15]);
        Assert.Contains("scene: Scenes/main", steps[18]);

        PbLocalSave.Types.PbAccount account = SigninTests.LocalAccount(folder);
        Assert.Equal(0, account.Tokens);
        AssertHeld(account, reward, 200, 20);
    }

    [Fact]
    public void RelaunchesTakeTheRewardBackAndDrawOtherTypes()
    {
        string folder = ShopTests.Player(200, 20, 1);
        string[] steps = Steps(HostRun.Run(ToTheWheel + "click GoButton\n" + SpinAndOpen
                                           + "click GemsButton\n" + SpinAndOpen + "click AdButton\n" + SpinAndOpen + "quit\n", folder));
        Reward first = Shown(steps[6]);
        Reward second = Shown(steps[15]);
        Reward third = Shown(steps[24]);
        // The draw leaves out every type already won with this token.
        Assert.Equal(3, new[] { first.Type, second.Type, third.Type }.Distinct().Count());
        // Gems relaunch: 5 gems spent, the first reward taken back; the second shows once its chest opens.
        Assert.Contains("GemsText \"15\"", steps[15]);
        Assert.Contains("KamaText \"200\"", steps[15]);
        // After the ad relaunch only the gems relaunch is spent; no relaunch is left.
        Assert.DoesNotContain("GemsButton", steps[30]);
        Assert.DoesNotContain("AdButton", steps[30]);

        PbLocalSave.Types.PbAccount account = SigninTests.LocalAccount(folder);
        AssertHeld(account, third, 200, 15);
        foreach (int id in first.Items.Concat(second.Items))
        {
            Assert.Equal(0, Owned(account, id));
        }
    }
}

/// <summary>Issue 29: the wheel's purse, in the game of this test process (where the wheel can be held to kamas).</summary>
[Collection("InProcessGame")]
public class SpinWheelPurseTests
{
    [Fact]
    public void AKamasRewardCountsUpOnceTheChestOpensToTheOwnedAmount()
    {
        lock (InProcess.Lock)
        {
            InProcess.Start();
            User.Instance.Tokens = 1;
            int gold = User.Instance.Gold;
            InProcess.Run("wait 1\nclick SpinWheelButton\nwait 2");
            var rewards = (List<SpinWheelReward>)typeof(SpinWheel).GetField("SpinWheelRewards", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(UnityEngine.Object.FindObjectOfType<SpinWheel>());
            rewards.RemoveAll(r => r.RewardType != SpinWheelRewardType.Kamas);
            // Until the chest opens the label keeps the balance from before the reward, then counts up once to what is owned.
            Assert.Contains("KamaText \"" + gold + "\"", InProcess.Run("click GoButton\nwait 8\nls SpinWheel"));
            Assert.True(User.Instance.Gold > gold);
            Assert.Contains("KamaText \"" + User.Instance.Gold + "\"", InProcess.Run("tap 540 960\nwait 7\nls SpinWheel"));
            Assert.Contains("scene: Scenes/main", InProcess.Run("tap 540 960\nwait 1\nclick QuitButton\nclick BackButton\nwait 2\nls"));
        }
    }
}

/// <summary>Issue 50: the wheel's analytics, in the game of this test process (where the wheel can be held to food).</summary>
[Collection("InProcessGame")]
public class SpinWheelEventTests
{
    [Fact]
    public void AnItemRewardKeptAtTheEndIsReportedItemByItem()
    {
        lock (InProcess.Lock)
        {
            InProcess.Start();
            User.Instance.Tokens = 1;
            InProcess.Run("wait 1\nclick SpinWheelButton\nwait 2");
            var rewards = (List<SpinWheelReward>)typeof(SpinWheel).GetField("SpinWheelRewards", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(UnityEngine.Object.FindObjectOfType<SpinWheel>());
            rewards.RemoveAll(r => r.RewardType != SpinWheelRewardType.Food);
            string output = InProcess.Run("click GoButton\nwait 8\ntap 540 960\nwait 4\ntap 540 960\nwait 1\nclick QuitButton\nclick BackButton\nwait 2\nls");
            Assert.Equal(5, Regex.Matches(output, "Sent : PlayWheel\\{[^}]*\"article_id\":1\\d\\d,").Count);
            Assert.Contains("scene: Scenes/main", output);
        }
    }
}

/// <summary>Issue 50: the gift wheel dialog, which nothing opens yet, in the game of this test process.</summary>
[Collection("InProcessGame")]
public class GiftWheelTests
{
    [Fact]
    public void StoppingDuringTheFirstTurnStopsTheWheel()
    {
        lock (InProcess.Lock)
        {
            InProcess.Start();
            GiftWheelDialog wheel = new UnityEngine.GameObject("GiftWheel").AddComponent<GiftWheelDialog>();
            InProcess.Run("wait 0.5");
            wheel.StopWheel();
            // Three more turns, the last slowing down; then the wheel stands still.
            InProcess.Run("wait 5");
            float angle = wheel.Panel.localEulerAngles.z;
            InProcess.Run("wait 0.5");
            Assert.Equal(angle, wheel.Panel.localEulerAngles.z, 1);
            UnityEngine.Object.Destroy(wheel.gameObject);
        }
    }
}
