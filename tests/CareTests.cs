/*
 * Checks pet care in the main scene. Each test seeds a pet and an account through PetWorld.With,
 * runs commands with HostRun.Run and reads steps[n] as the output of the nth command. It then
 * reads the saved store through PetWorld.Store, Pet and Account. The seeded folder is the state
 * shared between a run and its checks, and a second run on the same folder starts from what the
 * first one saved. The last two classes instead drive the game inside the test process under
 * InProcess.Lock and call the game's singletons directly.
 */
using System.IO;
using com.evlefen.LocalSave;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>Issue 6: caring for the pet from the main scene's HUD and by gestures.</summary>
public class CareTests
{
    /// <summary>
    /// Sets each listed item's count to 1, overwriting any count already there.
    /// </summary>
    private static void Give(JObject account, params int[] itemIds)
    {
        foreach (int id in itemIds)
        {
            account["Inventory"][id.ToString()] = 1;
        }
    }

    [Fact]
    public void FoodFromTheMenuFeedsThePet()
    {
        string folder = PetWorld.With((pet, account) =>
        {
            Give(account, 100);
            // Overrides the count Give set, so the menu shows x2 and, after one meal, x1.
            account["Inventory"]["100"] = 2;
            pet["Meters"]["Satiety"] = 50;
        });
        string[] steps = PetWorld.Steps(HostRun.Run("wait 1\nclick FoodTab\nls Menu\nclick item_100\nls InGameUIController\n", folder));
        Assert.Contains("item_100 [button]", steps[3]);
        Assert.Contains("Text \"Apple x2\"", steps[3]);
        Assert.Contains("Text \"Apple x1\"", steps[5]);
        // Starting from the seeded 50, a reading above 55 shows the meal raised the gauge.
        Assert.True(PetWorld.Gauge(steps[5], "Hungriness") > 55f);
        JObject store = PetWorld.Store(folder);
        Assert.Equal(1, (int) PetWorld.Account(store)["Inventory"]["100"]);
        Assert.True((float) PetWorld.Pet(store)["Meters"]["Satiety"] > 55f);
    }

    [Fact]
    public void TreatmentsHealGrowAndFreeze()
    {
        string folder = PetWorld.With((pet, account) =>
        {
            Give(account, 203, 214, 212, 216);
            pet["Meters"]["Joy"] = 40;
        });
        // By position, the ls of happiness is step 4, the box after the refused item_212 is step
        // 7, and the box after tapping the frozen pet is step 11. The final wait 11 leaves time
        // for the state to be saved before the store is read.
        string[] steps = PetWorld.Steps(HostRun.Run(
            "wait 1\nclick TreatmentTab\nclick item_203\nls InGameUIController/HappinessText\nclick item_214\nclick item_212\nls MessageBox\n" +
            "click OK\nclick item_216\nclick PetGestures\nls MessageBox\nclick YES\nwait 11\n", folder));
        // Joy was seeded at 40, so 100.0 shows that item_203 filled happiness.
        Assert.Contains("HappinessText \"100.0\"", steps[4]);
        Assert.Contains("Your pet cannot take more growth potions for now.", steps[7]);
        Assert.Contains("Mochi is frozen. Thaw it?", steps[11]);
        JObject store = PetWorld.Store(folder);
        JObject inventory = (JObject) PetWorld.Account(store)["Inventory"];
        Assert.Equal(0, (int) inventory["203"]);
        Assert.Equal(0, (int) inventory["214"]);
        // The refused item_212 is not spent and keeps its count of 1.
        Assert.Equal(1, (int) inventory["212"]);
        Assert.Equal(0, (int) inventory["216"]);
        // Growth 30 % (state 8) stays; the thaw removed the frost (state 9).
        JArray states = (JArray) PetWorld.Pet(store)["Meters"]["States"];
        Assert.Contains(8, states.Values<int>());
        Assert.DoesNotContain(9, states.Values<int>());
    }

    [Fact]
    public void SoapWashesAndATappedPooIsCleaned()
    {
        string folder = PetWorld.With((pet, account) =>
        {
            Give(account, 206);
            pet["Meters"]["Dirtiness"] = 80;
            // One poo is seeded at (0, -2.5), and the tap at 540 480 must hit it, since the saved
            // Poos list ends up empty.
            pet["Meters"]["Poos"] = new JArray(new JObject { ["X"] = 0f, ["Y"] = -2.5f });
        });
        string[] steps = PetWorld.Steps(HostRun.Run("wait 1\nclick TreatmentTab\nclick item_206\ntap 540 480\nwait 1\nls InGameUIController/DirtinessText\n", folder));
        // Dirtiness was seeded at 80, and steps[6] is the final ls after the soap and a one-second
        // wait.
        Assert.True(PetWorld.Gauge(steps[6], "Dirtiness") < 80f);
        JObject pet2 = PetWorld.Pet(PetWorld.Store(folder));
        Assert.Empty((JArray) pet2["Meters"]["Poos"]);
        Assert.True((float) pet2["Meters"]["Beauty"] > 0f);
    }

    [Fact]
    public void CaressAndSlapMoveHappiness()
    {
        string folder = PetWorld.With((pet, account) => pet["Meters"]["Joy"] = 50);
        string[] steps = PetWorld.Steps(HostRun.Run(
            "wait 1\nls InGameUIController/HappinessText\npress PetGestures 12\nls InGameUIController/HappinessText\n" +
            "flick PetGestures 400 0\nls InGameUIController/HappinessText\nflick PetGestures 0 400\npinch PetGestures 1.5\n", folder));
        // Steps 2, 4 and 6 are the ls after waiting, after the press and after the horizontal
        // flick.
        float before = PetWorld.Gauge(steps[2], "Happiness");
        float caressed = PetWorld.Gauge(steps[4], "Happiness");
        float slapped = PetWorld.Gauge(steps[6], "Happiness");
        Assert.True(caressed > before, before + " -> " + caressed);
        // The horizontal flick takes exactly 10 from happiness, and the 0.1 margin on each side
        // allows for float rounding.
        Assert.InRange(caressed - slapped, 9.9f, 10.1f);
        // The vertical flick and the pinch are only checked not to print an exception.
        Assert.DoesNotContain("[exception]", steps[7] + steps[8]);
    }

    [Fact]
    public void SleepAndWakeAskFirst()
    {
        string folder = PetWorld.With((pet, account) =>
        {
            Give(account, 100);
            pet["Meters"]["Energy"] = 50;
        });
        string[] steps = PetWorld.Steps(HostRun.Run(
            "wait 1\nclick SleepButton\nls MessageBox\nclick YES\nwait 1\nclick FoodTab\nclick item_100\nls MessageBox\nclick YES\nwait 1\n", folder));
        Assert.Contains("Put Mochi to bed?", steps[3]);
        // The event may print during the YES click or during the wait after it, so both pieces are
        // searched.
        Assert.Contains("[DATA EVENT] Sent : PetSleeping", steps[4] + steps[5]);
        Assert.Contains("Mochi is asleep. Wake it up?", steps[8]);
        Assert.Contains("[DATA EVENT] Sent : PetWakeUp", steps[9] + steps[10]);
        JObject store = PetWorld.Store(folder);
        Assert.DoesNotContain(5, ((JArray) PetWorld.Pet(store)["Meters"]["States"]).Values<int>());
        // The food was not eaten: waking took the action.
        Assert.Equal(1, (int) PetWorld.Account(store)["Inventory"]["100"]);
    }

    [Fact]
    public void PlayNeedsEnergy()
    {
        // Energy 10 is refused, while the default pet of PetWorld.With() plays and reaches the
        // mini game within three seconds.
        string tired = PetWorld.With((pet, account) => pet["Meters"]["Energy"] = 10);
        string[] steps = PetWorld.Steps(HostRun.Run("wait 1\nclick PlayButton\nls MessageBox\n", tired));
        Assert.Contains("Mochi is too tired to play.", steps[3]);

        string rested = PetWorld.With();
        steps = PetWorld.Steps(HostRun.Run("wait 1\nclick PlayButton\nwait 3\nls\n", rested));
        Assert.Contains("scene: Scenes/MiniGame", steps[4]);
    }

    [Fact]
    public void AnAngryPetRefusesAndTheAnswersCount()
    {
        // Unhappy and kind: it refuses a meal it does not need (a naughty wish).
        string folder = PetWorld.With((pet, account) =>
        {
            account["Inventory"]["100"] = 3;
            pet["Meters"]["Joy"] = 10;
            pet["Meters"]["Kindness"] = 50;
        });
        // Step 4 is the first refusal box and step 8 the second, after ACCEPT; the final wait 11
        // gives the tick that saves the changes.
        string[] steps = PetWorld.Steps(HostRun.Run(
            "wait 1\nclick FoodTab\nclick item_100\nls MessageBox\nclick ACCEPT\nwait 1\nclick item_100\nls MessageBox\nclick OBLIGE\nwait 11\n", folder));
        Assert.Contains("Mochi refuses to eat!", steps[4]);
        Assert.Contains("ACCEPT [button]", steps[4]);
        Assert.Contains("NEGOTIATE [button]", steps[4]);
        Assert.Contains("OBLIGE [button]", steps[4]);
        Assert.Contains("Mochi refuses to eat!", steps[8]);
        JObject store = PetWorld.Store(folder);
        JObject meters = (JObject) PetWorld.Pet(store)["Meters"];
        // Accepting a new refusal: kindness +10; obliging: malice +10, the meal eaten, the refusal gone
        // (saved with the next tick).
        Assert.Equal(60f, (float) meters["Kindness"]);
        Assert.Equal(10f, (float) meters["Malice"]);
        // Three apples less one shows that the accepted refusal ate nothing.
        Assert.Equal(2, (int) PetWorld.Account(store)["Inventory"]["100"]);
        Assert.Empty((JArray) PetWorld.Pet(store)["Refusals"]);
    }

    [Fact]
    public void SkinsDecorationsAndBackgroundsDressThePetAndItsRoom()
    {
        string folder = PetWorld.With((pet, account) => Give(account, 300, 400, 402, 501));
        HostRun.Run("wait 1\nclick SkinTab\nclick item_300\nclick DecorationTab\nclick item_400\nclick item_402\nclick BackgroundTab\nclick item_501\nwait 1\n", folder);
        JObject pet2 = PetWorld.Pet(PetWorld.Store(folder));
        Assert.Equal(300, (int) pet2["Customization"]["Hat"]);
        Assert.Equal(501, (int) pet2["Customization"]["Background"]);
        Assert.Equal(400, (int) pet2["Decoration"]["BottomLeft"]);
        Assert.Equal(402, (int) pet2["Decoration"]["TopLeft"]);
        // Taking the hat off again.
        HostRun.Run("wait 1\nclick SkinTab\nclick item_300\nwait 1\n", folder);
        Assert.True((int) PetWorld.Pet(PetWorld.Store(folder))["Customization"]["Hat"] <= 0);
    }

    [Fact]
    public void AnUnhappyNaughtyPetRefusesOnlyWhatItNeeds()
    {
        // Malice over kindness: it refuses a meal it needs (a good wish), accepting adds malice;
        // fed when full it eats.
        string hungry = PetWorld.With((pet, account) =>
        {
            account["Inventory"]["100"] = 3;
            pet["Meters"]["Joy"] = 10;
            pet["Meters"]["Malice"] = 50;
            pet["Meters"]["Satiety"] = 50;
        });
        string[] steps = PetWorld.Steps(HostRun.Run("wait 1\nclick FoodTab\nclick item_100\nls MessageBox\nclick ACCEPT\nwait 11\n", hungry));
        Assert.Contains("Mochi refuses to eat!", steps[4]);
        JObject store = PetWorld.Store(hungry);
        // Accepting added 10 to the seeded malice of 50, and no apple was eaten.
        Assert.Equal(60f, (float) PetWorld.Pet(store)["Meters"]["Malice"]);
        Assert.Equal(3, (int) PetWorld.Account(store)["Inventory"]["100"]);

        // Leaving Satiety at the world's default is what makes this pet full.
        string full = PetWorld.With((pet, account) =>
        {
            account["Inventory"]["100"] = 3;
            pet["Meters"]["Joy"] = 10;
            pet["Meters"]["Malice"] = 50;
        });
        steps = PetWorld.Steps(HostRun.Run("wait 1\nclick FoodTab\nclick item_100\nls MessageBox\n", full));
        Assert.DoesNotContain("refuses", steps[4]);
        Assert.Equal(2, (int) PetWorld.Account(PetWorld.Store(full))["Inventory"]["100"]);
    }

    [Fact]
    public void NegotiatingARefusalEndsInOneOfTheTwoAnswersAtDoubleWeight()
    {
        string folder = PetWorld.With((pet, account) =>
        {
            account["Inventory"]["100"] = 3;
            pet["Meters"]["Joy"] = 10;
            pet["Meters"]["Kindness"] = 50;
        });
        string[] steps = PetWorld.Steps(HostRun.Run("wait 1\nclick FoodTab\nclick item_100\nls MessageBox\nclick NEGOTIATE\nwait 11\n", folder));
        Assert.Contains("Mochi refuses to eat!", steps[4]);
        JObject store = PetWorld.Store(folder);
        JObject pet2 = PetWorld.Pet(store);
        int apples = (int) PetWorld.Account(store)["Inventory"]["100"];
        // The outcome is random, so the apple count tells which branch ran.
        if (apples == 3)
        {
            // Won: accepted as a new refusal, kindness +20; the refusal stays.
            Assert.Equal(70f, (float) pet2["Meters"]["Kindness"]);
            Assert.Single((JArray) pet2["Refusals"]);
        }
        else
        {
            // Lost: obliged, malice +20, the meal eaten, the refusal gone.
            Assert.Equal(2, apples);
            Assert.Equal(20f, (float) pet2["Meters"]["Malice"]);
            Assert.Empty((JArray) pet2["Refusals"]);
        }
    }

    [Fact]
    public void TappingTheBubbleJumpsToTheWishAndFulfillingItRewards()
    {
        // A coughing (state 0), otherwise content pet wishes for its cure (item 208), unless a
        // room or skin item comes up (weight 0.15 against 1): such a draw is run again.
        for (int attempt = 0; ; attempt++)
        {
            string folder = PetWorld.With((pet, account) =>
            {
                pet["Meters"]["States"] = new JArray(0);
                pet["Meters"]["Joy"] = 100;
                pet["Meters"]["Energy"] = 100;
                account["Tutorials"] = new JArray(0, 4, 5, 9);
                account["Inventory"]["208"] = 1;
            });
            // Step 2 is the ls after twelve seconds, when the bubble is up, and step 5 is the menu
            // after DesireButton. Steps 6 and 7 are the use of item 208 and the wait after it.
            string output = HostRun.Run("wait 12\nls PetDesireManager\nclick SkinTab\nclick DesireButton\nls Menu\nclick item_208\nwait 3\n", folder);
            string[] steps = PetWorld.Steps(output);
            Match wish = Regex.Match(steps[2], "DesireIcon image \"([0-9]+)\"");
            Assert.True(wish.Success, steps[2]);
            // At most four runs: a draw other than 208 is retried on attempts 0 to 2, and on
            // attempt 3 the Assert.Equal below fails the test instead of looping again.
            if (wish.Groups[1].Value != "208" && attempt < 3)
            {
                continue;
            }
            Assert.Equal("208", wish.Groups[1].Value);
            // The menu left the skins for the treatments, with the wished cure.
            Assert.Contains("item_208 [button]", steps[5]);
            Assert.Contains("\"category\":\"Heal\",\"article_id\":208,\"orientation\":\"Bontarian\",\"wish_realized\":true", steps[6] + steps[7]);
            // The phone's saves: the server's copy may take an older of two saves sent in one frame.
            var pet = PbLocalSave.Types.PbPet.Parser.ParseFrom(File.ReadAllBytes(Path.Combine(folder, "pet.sav")));
            Assert.Equal(5f, pet.Kindness);
            // State 0 is gone, so the cure was applied.
            Assert.DoesNotContain(0, pet.States);
            // The item may be absent or at 0, and either passes.
            var account = SigninTests.LocalAccount(folder);
            Assert.DoesNotContain(account.Items, i => i.ItemId == 208 && i.Quantity > 0);
            break;
        }
    }

    [Fact]
    public void ADesireBubbleOpensAndClosesUnrealizedWhenIgnored()
    {
        string folder = PetWorld.With();
        // Steps 2, 4 and 6 are the ls after 1, 13 and 38 seconds: no bubble yet, then the bubble
        // up, then closed again. Step 5, the 25-second wait, prints the unrealized wish event.
        string[] steps = PetWorld.Steps(HostRun.Run("wait 1\nls PetDesireManager\nwait 12\nls PetDesireManager\nwait 25\nls PetDesireManager\n", folder));
        Assert.Contains("no object PetDesireManager", steps[2]);
        Assert.Contains("DesireButton [button]", steps[4]);
        Assert.Contains("\"wish_realized\":false", steps[5]);
        Assert.Contains("no object PetDesireManager", steps[6]);
    }
}

/// <summary>Issue 31: a wish for a skin, in the game of this test process (the wish set by the test).</summary>
[Collection("InProcessGame")]
public class SkinWishTests
{
    [Fact]
    public void PuttingOnTheWishedSkinFulfilsTheWish()
    {
        // InProcess.Lock keeps the in-process tests from sending commands to the one shared game
        // at the same time, and Start is called inside it.
        lock (InProcess.Lock)
        {
            InProcess.Start();
            Inventory.Instance.AddItem(304, 1);
            // Opens a skin wish for 304 directly, instead of waiting for a random draw.
            PetDesireManager.Instance.OpenDesireManager(new PetDesire(PetDesireManager.DesireType.Skins) { LinkedItemId = 304 });
            // The second click on item_304 takes the worn skin off again, just as a second click
            // on a hat does in the host-run test.
            string output = InProcess.Run("wait 1\nls PetDesireManager\nclick SkinTab\nclick item_304\nwait 3\nclick item_304\nwait 1");
            Assert.Contains("DesireIcon image \"304\"", output);
            // [^}]* lets other fields sit between the item id and wish_realized within the same
            // event object.
            Assert.Matches("\"category\":\"Skins\",\"article_id\":304,[^}]*\"wish_realized\":true", output);
        }
    }
}

/// <summary>Issue 47: a wish fulfilled twice while its feedback plays, in the game of this test process.</summary>
[Collection("InProcessGame")]
public class WishRewardTests
{
    [Fact]
    public void AWishFulfilledTwiceRewardsOnce()
    {
        lock (InProcess.Lock)
        {
            InProcess.Start();
            PetDataController pet = GameHandler.Instance.PetDataController;
            PetDesireManager.Instance.OpenDesireManager(new PetDesire(PetDesireManager.DesireType.Eat) { LinkedItemId = 100 });
            float traits = pet.Kindness + pet.Malice;
            // The second meal comes while the first one's particles play.
            PetDesireManager.Instance.CheckDesire(pet, PetDesireManager.DesireType.Eat, 100);
            PetDesireManager.Instance.CheckDesire(pet, PetDesireManager.DesireType.Eat, 100);
            // The sum of kindness and malice rises by the desire bonus once, whichever trait gets
            // it, and the check is to three decimal places.
            Assert.Equal(traits + PetSettingsHandler.Instance.PetSettings.KINDNESS_AND_MALICE_DESIRE_BONUS, pet.Kindness + pet.Malice, 3);
            // Lets the feedback started by the wish finish before the lock is released.
            InProcess.Run("wait 3");
        }
    }
}
