using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>Issue 11: achievements progress from gameplay, show their popup and are saved.</summary>
public class AchievementTests
{
    private static string PlayerWithApples(int apples, Action<JObject> change)
    {
        string folder = HostRun.NewDataFolder();
        HostRun.Run(ServerSeed.GuestSignIn, folder);
        ServerSeed.Change(folder, (data, account) =>
        {
            ServerSeed.GiveLivingPet(data, account, "Mochi");
            account["Inventory"]["100"] = apples;
            change(account);
        });
        return folder;
    }

    private static string[] Steps(string output)
    {
        return output.Split("\n> ");
    }

    /// <summary>The phone's save: two saves sent in one frame may reach the server in either order.</summary>
    private static int Saved(string folder, int id)
    {
        return SigninTests.LocalAccount(folder).Achievements.Where(a => a.Id == id).Select(a => a.Value).FirstOrDefault();
    }

    [Fact]
    public void FeedingFirstCompletesFeedAndStaysCompleted()
    {
        string folder = PlayerWithApples(2, account => { });
        string[] steps = Steps(HostRun.Run("wait 4\nls AchievementManager\nclick FoodTab\nclick item_100\nls AchievementManager\nwait 5\nls AchievementManager\n", folder));
        // (The first pet's own popup has come and gone.)
        Assert.DoesNotContain("AchievementView", steps[2]);
        // The popup of achievement 5001 (one feed), then gone.
        Assert.Contains("DescriptionText \"Feed your pet 1 time(s)\"", steps[5]);
        Assert.Contains("ProgressionText \"1 / 1\"", steps[5]);
        Assert.DoesNotContain("AchievementView", steps[7]);
        Assert.Equal(1, Saved(folder, 5001));
        Assert.Equal(1, Saved(folder, 5002));

        // A new start reads it back completed: feeding again shows no popup, the 50 feeds go on.
        steps = Steps(HostRun.Run("wait 4\nclick FoodTab\nclick item_100\nls AchievementManager\n", folder));
        Assert.DoesNotContain("AchievementView", steps[4]);
        Assert.Equal(1, Saved(folder, 5001));
        Assert.Equal(2, Saved(folder, 5002));
    }

    [Fact]
    public void ValuesAreCappedAndCompletedOnesStop()
    {
        // 70 of 50 feeds saved: read back as 50, complete; 49 of 50 heals stays below.
        string folder = PlayerWithApples(2, account =>
        {
            account["Achievements"] = new JObject { ["5002"] = 70, ["5004"] = 19 };
        });
        string[] steps = Steps(HostRun.Run("wait 4\nclick FoodTab\nclick item_100\nls AchievementManager\nwait 5\nls AchievementManager\n", folder));
        // Only the first-feed popup: the full one is not completed again.
        Assert.Contains("DescriptionText \"Feed your pet 1 time(s)\"", steps[4]);
        Assert.DoesNotContain("50 / 50", steps[4] + steps[6]);
        Assert.Equal(50, Saved(folder, 5002));
        Assert.Equal(19, Saved(folder, 5004));
    }
}
