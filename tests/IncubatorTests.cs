/*
 * Checks the incubator. Player signs in a guest and seeds a living pet, Egg adds egg orders dated
 * some days back, and Incubators reads the orders back from server.json after a run. Open and
 * Tracking are the commands that open the incubator and its tracking tab, reused in each script.
 * As elsewhere, steps[n] is the output of the nth command, with WaitForMain first. The in-process
 * class drives the same screens in the shared game and checks the generated name and when the
 * incubator item is spent.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>Issue 25: the incubator: order eggs, follow them, send hatched pets to the garden.</summary>
public class IncubatorTests
{
    private const string Open = "click IncubatorButton\n";
    /// <summary>
    /// The path targets the button inside the open incubator, not the main scene's button of the
    /// same name.
    /// </summary>
    private const string Tracking = "click IncubatorPrefab(Clone)/IncubatorButton\n";

    /// <summary>A signed-in player with a living pet; change adds the rest of the state.</summary>
    private static string Player(Action<JObject, JObject> change)
    {
        string folder = HostRun.NewDataFolder();
        HostRun.Run(ServerSeed.GuestSignIn, folder);
        ServerSeed.Change(folder, (data, account) =>
        {
            ServerSeed.GiveLivingPet(data, account, "Tofy");
            change(data, account);
        });
        return folder;
    }

    /// <summary>An egg of the player, ordered that many days ago.</summary>
    private static void Egg(JObject data, JObject account, string name, int breed, int type, double daysAgo)
    {
        ((JArray)data["Incubators"]).Add(new JObject
        {
            ["Uid"] = "I" + name, ["Account"] = account["Uid"], ["Name"] = name, ["Breed"] = breed, ["Type"] = type,
            ["Date"] = ServerSeed.Date(DateTime.Now.AddDays(-daysAgo))
        });
    }

    private static JArray Incubators(string folder)
    {
        return (JArray)JObject.Parse(System.IO.File.ReadAllText(System.IO.Path.Combine(folder, "server.json")))["Incubators"];
    }

    [Fact]
    public void MainOpensTheIncubatorAndItsBadgeCountsHatchedEggs()
    {
        string folder = Player((data, account) =>
        {
            // Dating an order daysAgo back sets its progress: 15 days is past the fourteen-day
            // incubation the tracking test shows, and 1 day is not.
            Egg(data, account, "Eggy", 0, 1, 15);
            Egg(data, account, "Later", 0, 1, 1);
        });
        string[] steps = HostRun.Run(ServerSeed.WaitForMain + "wait 1\nls InGameUIController/IncubatorButton\n" + Open + "ls IncubatorPrefab(Clone)\nkey Escape\nls\n", folder)
            .Split("\n> ");
        // Counted from the sign-in on.
        Assert.Contains("CountText \"1\"", steps[3]);
        Assert.Contains("FirstIncubatorImage", steps[5]);
        Assert.Contains("SecondIncubatorImage", steps[5]);
        Assert.DoesNotContain("IncubatorPrefab(Clone)", steps[7]);
        // The badge still reads 1 after the incubator is closed, and the indentation shows
        // CountText under IncubatorRedCount.
        Assert.Contains("IncubatorRedCount\n      CountText \"1\"", steps[7]);
    }

    [Fact]
    public void AnEggIsOrderedWithAnIncubatorItemOnly()
    {
        string folder = Player((data, account) => account["Inventory"]["600"] = 1);
        const string buy = "ls IncubatorPrefab(Clone)/EditorParent/BuyButton\n";
        // Step 3 lists the buy button's price, step 8 the confirmation box and step 11 the
        // tracking tab. Step 13 is the buy button after EditorButton returns to the editor.
        string[] steps = HostRun.Run(ServerSeed.WaitForMain + Open + buy + "click ChachaPetButton\nclick EvolutionButtons[2]\ntype NameField Eggy\nclick BuyButton\nls MessageBox\nclick YES\n"
                                     + Tracking + "ls IncubatorPrefab(Clone)/IncubatorParent\nclick EditorButton\n" + buy, folder).Split("\n> ");
        // Holding one incubator item, the price reads x 1 instead of a store price.
        Assert.Contains("PriceText \"x 1\"", steps[3]);
        Assert.Contains("Chacha", steps[8]);
        Assert.Contains("Brakmarian", steps[8]);
        Assert.Contains("Eggy", steps[8]);
        Assert.Contains("IncubatorPetNameText \"Eggy\"", steps[11]);
        // A just-ordered egg shows just under 14 days left.
        Assert.Contains("IncubatorRemainingTimeText \"13d 23:59:", steps[11]);
        JObject egg = (JObject)Incubators(folder).Single();
        // Chacha is saved as breed 1, and EvolutionButtons[2] as type 3.
        Assert.Equal(1, (int)egg["Breed"]);
        Assert.Equal(3, (int)egg["Type"]);
        // The item is spent: the store product is offered now.
        Assert.Matches("PriceText \"[0-9.,]+[A-Z]{3}\"", steps[13]);

        // Without the item, the store product is offered; the store answers unpaid: no egg.
        folder = Player((data, account) => { });
        steps = HostRun.Run(ServerSeed.WaitForMain + Open + "ls IncubatorPrefab(Clone)/EditorParent/BuyButton\nclick BuyButton\nclick YES\n", folder).Split("\n> ");
        // A store price is digits with separators followed by a three-letter code.
        Assert.Matches("PriceText \"[0-9.,]+[A-Z]{3}\"", steps[3]);
        Assert.Empty(Incubators(folder));
    }

    [Fact]
    public void TheTrackingTabShowsEachEggsProgressAndAHatchedPet()
    {
        string folder = Player((data, account) =>
        {
            Egg(data, account, "Half", 0, 1, 7);
            Egg(data, account, "Done", 1, 2, 15);
        });
        string[] steps = HostRun.Run(ServerSeed.WaitForMain + Open + Tracking + "ls IncubatorPrefab(Clone)/IncubatorParent\nclick RightArrow\nls IncubatorPrefab(Clone)/IncubatorParent\n", folder)
            .Split("\n> ");
        // Seven of fourteen days: half way, seven days to go.
        Assert.Contains("IncubatorPetNameText \"Half\"", steps[4]);
        Assert.Contains("IncubatorProgressBar slider 0.500", steps[4]);
        // The remaining time may print as exactly 7 days or a second under, depending on when it
        // is read.
        Assert.Matches("IncubatorRemainingTimeText \"(7d 00:00:00|6d 23:59:\\d\\d)\"", steps[4]);
        Assert.DoesNotContain("PetParent", steps[4]);
        Assert.Contains("IncubatorPetNameText \"Done\"", steps[6]);
        // Step 6, after RightArrow, shows the 15-day egg hatched: a pet and the send button
        // instead of the slot.
        Assert.Contains("PetParent", steps[6]);
        Assert.Contains("SendToGardenButton [button]", steps[6]);
        Assert.DoesNotContain("IncubatorSlotParent", steps[6]);
    }

    [Fact]
    public void AHatchedPetGoesToTheGarden()
    {
        string folder = Player((data, account) => Egg(data, account, "Eggy", 1, 2, 15));
        string[] steps = HostRun.Run(ServerSeed.WaitForMain + Open + Tracking + "click SendToGardenButton\nls MessageBox\nclick OK\nls IncubatorPrefab(Clone)\n", folder).Split("\n> ");
        Assert.Contains("Your pet has gone to the garden.", steps[5]);
        Assert.DoesNotContain("Eggy", steps[7]);
        // With its only egg gone, the incubator's tracking button cannot be used.
        Assert.Contains("IncubatorButton [button, not interactable]", steps[7]);
        Assert.Empty(Incubators(folder));

        // A second run shows the sent pet in the garden.
        steps = HostRun.Run(ServerSeed.WaitForMain + "click GardenButton\nls GardenDialog/Pet\n", folder).Split("\n> ");
        Assert.Contains("PetName \"Eggy\"", steps[3]);
    }
}

/// <summary>The incubator's rules reached in the game of this test process.</summary>
[Collection("InProcessGame")]
public class IncubatorInProcessTests
{
    [Fact]
    public void AnEggOrderedWithNoNameGetsTheGeneratedNameTheConfirmationShowed()
    {
        lock (InProcess.Lock)
        {
            // Start returns the data folder whose server.json the checks read.
            string folder = InProcess.Start();
            // A box left by an earlier test (the rate prompt after a won round) goes first.
            for (int i = 0; i < 3 && InProcess.Run("ls MessageBox").Contains("Message \""); i++)
                InProcess.Run("key Escape");
            int itemId = PetSettingsHandler.Instance.PetSettings.IncubatorItemId;
            Inventory.Instance.AddItem(itemId, 1);
            // Saving first puts the added item in the saved account before the order.
            SaveManager.Instance.SaveAccount();
            // No name is typed, so the game generates one and shows it in the confirmation box.
            string box = InProcess.Run("click IncubatorButton\nclick BuyButton\nls MessageBox\nclick YES\nkey Escape");
            // The box's text prints its line break as the two characters \n, and the greedy .*
            // makes the group take the word after the last of them.
            string shown = System.Text.RegularExpressions.Regex.Match(box, "Message \"Order this egg\\?.*\\\\n(\\w+)\"").Groups[1].Value;
            // The order just made is the last one in Incubators.
            JObject egg = (JObject)JObject.Parse(System.IO.File.ReadAllText(System.IO.Path.Combine(folder, "server.json")))["Incubators"].Last;
            Assert.Equal(shown, (string)egg["Name"]);
            // The spent item is saved with the order.
            JToken saved = ServerSeed.Account(folder)["Inventory"]?[itemId.ToString()];
            Assert.Equal(Inventory.Instance.GetItemQuantity(itemId), saved == null ? 0 : (int)saved);
        }
    }

    [Fact]
    public void AnItemIsSpentOnlyWhenItsEggIsOrdered()
    {
        lock (InProcess.Lock)
        {
            InProcess.Start();
            for (int i = 0; i < 3 && InProcess.Run("ls MessageBox").Contains("Message \""); i++)
                InProcess.Run("key Escape");
            int itemId = PetSettingsHandler.Instance.PetSettings.IncubatorItemId;
            Inventory.Instance.AddItem(itemId, 1);
            int held = Inventory.Instance.GetItemQuantity(itemId);
            // The order fails (no network): the item stays.
            string box = InProcess.Run("click IncubatorButton\nnetwork off\nclick BuyButton\nclick YES\nls MessageBox\nnetwork on\nclick OK\nkey Escape");
            Assert.Contains("Message \"The egg could not be ordered.", box);
            Assert.Equal(held, Inventory.Instance.GetItemQuantity(itemId));
            // Takes back the added item, leaving the count as it was before the test.
            Inventory.Instance.RemoveItem(itemId, 1);
        }
    }
}
