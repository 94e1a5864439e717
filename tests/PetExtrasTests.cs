using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>Issue 7: the daily gift in Scenes/main.</summary>
public class DailyGiftTests
{
    private static string Date(DateTime date)
    {
        return date.ToString("yyyy-MM-ddTHH:mm:ss.fffffffzzz");
    }

    private static int Money(string listing, string text)
    {
        Match m = Regex.Match(listing, text + " \"(\\d+)\"");
        Assert.True(m.Success, text + " not shown in:\n" + listing);
        return int.Parse(m.Groups[1].Value);
    }

    /// <summary>Moves the pet's last gift into the past, then drops the local saves so the store's copy loads.</summary>
    private static void LastGift(string folder, double hoursAgo, int streak)
    {
        JObject store = PetWorld.Store(folder);
        JObject pet = PetWorld.Pet(store);
        pet["Gift"] = Date(DateTime.Now.AddHours(-hoursAgo));
        pet["ConsecutivGift"] = streak;
        File.WriteAllText(Path.Combine(folder, "server.json"), store.ToString());
        File.Delete(Path.Combine(folder, "pet.sav"));
        File.Delete(Path.Combine(folder, "account.sav"));
    }

    [Fact]
    public void TheBoxGivesItsMoneyOnceADay()
    {
        string folder = PetWorld.With();
        LastGift(folder, 30, 0);
        JObject before = PetWorld.Account(PetWorld.Store(folder));
        string[] steps = PetWorld.Steps(HostRun.Run("wait 2\nls\nclick GiftGo(Clone)\nwait 5\nls\nquit\n", folder));
        Assert.Contains("\nGiftGo(Clone)", steps[2]);
        int gold = Money(steps[2], "KamaText");
        int gems = Money(steps[2], "GemsText");
        // The amounts are the box's own (Components/MainScene.json): 20 kamas, 1 gem, 1 token.
        Assert.Equal(gold + 20, Money(steps[5], "KamaText"));
        Assert.Equal(gems + 1, Money(steps[5], "GemsText"));
        Assert.DoesNotContain("GiftGo(Clone)", steps[5]);
        JObject after = PetWorld.Account(PetWorld.Store(folder));
        Assert.Equal((int) before["Gold"] + 20, (int) after["Gold"]);
        Assert.Equal((int) before["Gems"] + 1, (int) after["Gems"]);
        Assert.Equal((int) before["Tokens"] + 1, (int) after["Tokens"]);
        Assert.True(DateTime.Parse((string) PetWorld.Pet(PetWorld.Store(folder))["Gift"]) > DateTime.Now.AddMinutes(-5));

        // A new start the same day: no box.
        string again = HostRun.Run("wait 2\nls\n", folder);
        Assert.Contains("scene: Scenes/main", again);
        Assert.DoesNotContain("GiftGo(Clone)", again);
    }

    [Fact]
    public void TheStreakGrowsDayAfterDayAndIsLostAfterTwo()
    {
        string folder = PetWorld.With();
        LastGift(folder, 36, 4);
        HostRun.Run("wait 2\nclick GiftGo(Clone)\nwait 5\n", folder);
        Assert.Equal(5, (int) PetWorld.Pet(PetWorld.Store(folder))["ConsecutivGift"]);

        LastGift(folder, 72, 5);
        string output = HostRun.Run("wait 2\nclick GiftGo(Clone)\nwait 5\n", folder);
        Assert.Contains("ResetGift count", output);
        Assert.Equal(1, (int) PetWorld.Pet(PetWorld.Store(folder))["ConsecutivGift"]);
    }
}

/// <summary>Issue 36: the gift's tutorial, in the game of this test process (the gift dates set by the test).</summary>
[Collection("InProcessGame")]
public class DailyGiftTutorialTests
{
    /// <summary>A wish's tutorial that is due shows: no other tutorial is left running.</summary>
    private static void AWishShowsItsTutorial()
    {
        User.Instance.Tutorials.Remove(5);
        PetDesireManager.Instance.OpenDesireManager(new PetDesire(PetDesireManager.DesireType.Eat));
        Assert.Contains("BubbleText \"Mochi has a wish!", InProcess.Run("wait 1\nls Tutos\nclick Bubble\nwait 1\nclick Bubble"));
    }

    [Fact]
    public void TheFirstGiftShowsItsTutorialOnceAndLeavesTheBubblesFree()
    {
        lock (InProcess.Lock)
        {
            InProcess.Start();
            User.Instance.Tutorials.Remove(8);
            GameHandler.Instance.PetDataController.LastGiftDate = DateTime.Now.AddHours(-30);
            string first = InProcess.Run("pause\nresume\nwait 1\nclick GiftGo(Clone)\nwait 5\nls Tutos\nclick Bubble\nwait 1\nls Tutos\nclick Bubble");
            Assert.Contains("BubbleText \"Mochi is glad you came back and gave you a gift!\"", first);
            Assert.Contains("BubbleText \"A new gift waits every day: come back tomorrow!\"", first);

            // A wish's tutorial that is due shows after it.
            AWishShowsItsTutorial();

            GameHandler.Instance.PetDataController.LastGiftDate = DateTime.Now.AddHours(-30);
            // One gift a scene: the next is offered when main opens again.
            string later = InProcess.Run("click ToEvolutionScene\nwait 3\nkey Escape\nwait 4\nclick GiftGo(Clone)\nwait 5\nls Tutos");
            Assert.DoesNotContain("no object", later);
            Assert.DoesNotContain("BubbleText", later);
        }
    }

    /// <summary>Issue 39: the settling-in tutorial of a pet over ten minutes old ends itself.</summary>
    [Fact]
    public void TheSettlingInTutorialLeavesTheBubblesFree()
    {
        lock (InProcess.Lock)
        {
            InProcess.Start();
            PetData pet = GameHandler.Instance.PetDataController.PetData;
            DateTime born = pet.StartDate;
            User.Instance.Tutorials.Remove(6);
            pet.StartDate = DateTime.Now.AddMinutes(-11);
            try
            {
                Assert.Contains("BubbleText \"Your pet is settling in.", InProcess.Run("wait 1\nls Tutos\nclick Bubble"));
            }
            finally
            {
                pet.StartDate = born;
            }
            AWishShowsItsTutorial();
        }
    }
}

/// <summary>Issue 8: the evolution screen.</summary>
public class EvolutionScreenTests
{
    [Fact]
    public void TheScreenShowsTheTimeLeftAndEachTypesPreviewThenBackReturnsToThePet()
    {
        string folder = PetWorld.With();
        string output = HostRun.Run(
            "wait 2\nclick ToEvolutionScene\nwait 4\nls EvolutionRoot\nclick Toggles[1]\nwait 2\nls EvolutionRoot\n" +
            "key Escape\nwait 1\nls EvolutionRoot\nkey Escape\nwait 4\nls Pet\n", folder);
        // Opening and leaving it reach the pet's gestures, which main's poos follow.
        Assert.DoesNotContain("[exception]", output);
        string[] steps = PetWorld.Steps(output);
        Assert.Contains("scene: Scenes/EvolutionScene", steps[4]);
        Assert.Contains("PersonalInformations", steps[4]);
        Assert.DoesNotContain("NextEvolutionInformation", steps[4]);
        Assert.Contains("IconImage image \"IconTofuCharming\"", steps[4]);
        // A new baby: nearly its whole stage (2 days) is left.
        Assert.Matches("EvolutionText \"1 d 23 h [0-9]+ min\"", steps[4]);

        Assert.Contains("TypeTitle \"Charming\"", steps[7]);
        Assert.Contains("TypeDescriptionLabel \"Beauty: ", steps[7]);
        Assert.Contains("NextPetImage image \"tofu_charmant_enfant\"", steps[7]);
        Assert.DoesNotContain("PersonalInformations", steps[7]);

        Assert.Contains("scene: Scenes/EvolutionScene", steps[10]);
        Assert.Contains("PersonalInformations", steps[10]);
        Assert.DoesNotContain("TypeTitle", steps[10]);

        Assert.Contains("scene: Scenes/main", steps[13]);
        Assert.Contains("tofu_baby(Clone)", steps[13]);

        // A mature pet has no next stage: the preview shows its own stage in the chosen type, and the
        // pet keeps its own (charming) look.
        string mature = PetWorld.With((pet, account) => pet["Evolution"] = new JObject { ["Age"] = 3, ["Type"] = 2 });
        steps = PetWorld.Steps(HostRun.Run(
            "wait 2\nclick ToEvolutionScene\nwait 4\nclick Toggles[2]\nwait 2\nls EvolutionRoot\nkey Escape\nkey Escape\nwait 4\nls Pet\n", mature));
        Assert.Contains("NextPetImage image \"tofu_brakmarien_mature\"", steps[6]);
        Assert.Contains("scene: Scenes/main", steps[10]);
        Assert.Contains("tofu_mature_charmant(Clone)", steps[10]);
    }
}

/// <summary>Issue 50: a decoration slot's preview fade, in the game of this test process.</summary>
[Collection("InProcessGame")]
public class DecorationTests
{
    [Fact]
    public void PlacingAfterTwoPreviewsStopsEveryFade()
    {
        lock (InProcess.Lock)
        {
            InProcess.Start();
            var slot = new UnityEngine.GameObject("DecorationSlot");
            slot.AddComponent<UnityEngine.BoxCollider2D>();
            Decoration decoration = slot.AddComponent<Decoration>();
            decoration.ForcePosition = true;
            DecorationItemInfo[] items = ItemManager.Instance.ItemsInfos.Values.OfType<DecorationItemInfo>().Take(2).ToArray();
            decoration.FadeDecoration(items[0]);
            InProcess.Run("wait 0.5");
            decoration.FadeDecoration(items[1]);
            decoration.InitWithItem(items[1].ItemId);
            InProcess.Run("wait 0.5");
            Assert.Equal(UnityEngine.Color.white, decoration.SpriteRenderer.color);
            UnityEngine.Object.Destroy(slot);
        }
    }
}
