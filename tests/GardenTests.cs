/*
 * Checks the garden of retired pets. Player signs in a guest in a fresh folder, then edits the
 * seeded server data through ServerSeed.Change to add a living pet and whatever the test needs, so
 * each HostRun.Run starts from that state. Steps cuts the output at each prompt, and the indices
 * used read steps[n] as the nth command, with ServerSeed.WaitForMain first. Account readings taken
 * before and after a run give the amounts granted or spent. The last class fills a GardenList
 * component directly in the in-process game.
 */
using System.Collections.Generic;
using System.Linq;
using Com.Pelnerix.Dofuspets.Swagger.Model;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>Issue 24: the garden of retired pets, their missions and gifts, the slots.</summary>
public class GardenTests
{
    /// <summary>A signed-in player with a living pet; change adds the rest of the state.</summary>
    private static string Player(System.Action<JObject, JObject> change)
    {
        string folder = HostRun.NewDataFolder();
        // The sign-in run comes first, giving the account that Change then edits.
        HostRun.Run(ServerSeed.GuestSignIn, folder);
        ServerSeed.Change(folder, (data, account) =>
        {
            ServerSeed.GiveLivingPet(data, account, "Tofy");
            change(data, account);
        });
        return folder;
    }

    private static string[] Steps(string output)
    {
        return output.Split("\n> ");
    }

    private static int Foods(JObject account)
    {
        // Sums the counts of every item whose numeric key is from 100 to 199.
        return ((JObject)account["Inventory"]).Properties()
            .Where(p => int.Parse(p.Name) >= 100 && int.Parse(p.Name) < 200).Sum(p => (int)p.Value);
    }

    [Fact]
    public void MainOpensTheGardenOnceAPetIsThere()
    {
        string folder = Player((data, account) => { });
        string[] steps = Steps(HostRun.Run(ServerSeed.WaitForMain + "ls InGameUIController\n", folder));
        Assert.Contains("scene: Scenes/main", steps[2]);
        // With no retired pet, the garden button is not listed at all.
        Assert.DoesNotContain("GardenButton", steps[2]);

        // Retiring G1 before the second run is what makes the button appear.
        ServerSeed.Change(folder, (data, account) => ServerSeed.Retire(data, account, "G1", "Oldie", 40));
        steps = Steps(HostRun.Run(ServerSeed.WaitForMain + "ls InGameUIController\nclick GardenButton\nls GardenDialog\nkey Escape\nls\n", folder));
        Assert.Contains("GardenButton [button]", steps[2]);
        Assert.Contains("scene: Scenes/Garden", steps[4]);
        Assert.Contains("PetName \"Oldie\"", steps[4]);
        Assert.Contains("scene: Scenes/main", steps[6]);
    }

    [Fact]
    public void BrowsingShowsThePickedPet()
    {
        string folder = Player((data, account) =>
        {
            ServerSeed.Retire(data, account, "G1", "Elder", 40);
            ServerSeed.Retire(data, account, "G2", "Young", 10);
        });
        string output = HostRun.Run(ServerSeed.WaitForMain + "click GardenButton\nls GardenDialog/Pet\nls GardenDialog/List/List\n"
                                    + "click ItemPrefab(Clone)#1\nwait 2\nls GardenDialog/Pet\nclick ArrowRight\nclick ArrowLeft\n", folder);
        string[] steps = Steps(output);
        // The youngest comes first and is shown at once; the other is shown once the planet has turned.
        Assert.Contains("PetName \"Young\"", steps[3]);
        // The number of splits minus one is the number of list items, so both retired pets are
        // listed.
        Assert.Equal(2, steps[4].Split("ItemPrefab(Clone)").Length - 1);
        // #1 picks the second list item, Elder, and the wait 2 lets the turn end before step 7
        // lists it.
        Assert.Contains("PetName \"Elder\"", steps[7]);
        Assert.DoesNotContain("Exception", output);
    }

    [Fact]
    public void AMissionEndsInAGiftThatIsCollected()
    {
        string folder = Player((data, account) => ServerSeed.Retire(data, account, "G1", "Oldie", 40));
        string[] steps = Steps(HostRun.Run(ServerSeed.WaitForMain + "click GardenButton\nclick BtnActions\nclick MissionH2\nls GardenDialog/Pet\n", folder));
        // A fresh two-hour mission shows just under 2:00:00 left.
        Assert.Contains("TimeText \"01:59:", steps[5]);

        ServerSeed.Change(folder, (data, account) => ServerSeed.EndMissions(data));
        // Takes a snapshot of the account before the gift is collected, for the differences below.
        JObject before = ServerSeed.Account(folder);
        steps = Steps(HostRun.Run(ServerSeed.WaitForMain + "click GardenButton\nclick BtnActions\nls GardenDialog/Pet\nclick GardenDialog/Pet/Mru/Gift\nls GiftList(Clone)\n"
                                  + "click CollectButton\nls GardenDialog/Pet\n", folder));
        // Once ended, the mission shows its gift instead of a timer.
        Assert.Contains("Gift", steps[4]);
        Assert.DoesNotContain("TimeText", steps[4]);
        Assert.Contains("\"1 kama\"", steps[6]);
        Assert.Contains("MissionH2 [button]", steps[8]);

        // Loot of a 2 h mission: 15 to 25 kamas, one food, a gem at most; all granted and saved.
        JObject account = ServerSeed.Account(folder);
        int gold = (int)account["Gold"] - (int)before["Gold"];
        Assert.InRange(gold, 15, 25);
        Assert.InRange((int)account["Gems"] - (int)before["Gems"], 0, 1);
        Assert.Equal(1, Foods(account) - Foods(before));
        // The gift list shows x followed by the same gold amount that was saved.
        Assert.Contains("\"x" + gold + "\"", steps[6]);
    }

    [Fact]
    public void ASlotCosts25GemsTimesTheNextSlot()
    {
        string folder = Player((data, account) =>
        {
            ServerSeed.Retire(data, account, "G1", "Elder", 40);
            ServerSeed.Retire(data, account, "G2", "Young", 10);
            account["Gems"] = 30;
        });
        // One slot, taken by Young's mission: Elder gets the offer of a second slot for 50 gems; with 30, the gems tab opens over the garden.
        string output = HostRun.Run(ServerSeed.WaitForMain + "click GardenButton\nclick BtnActions\nclick MissionH2\nclick ItemPrefab(Clone)#1\nwait 2\n"
                                    + "ls GardenDialog/Pet\nclick BtnBuy\nls\n", folder);
        string[] steps = Steps(output);
        // Step 7 is the ls after selecting Elder, and step 9, after BtnBuy, is still the garden
        // scene with the gems tab over it.
        Assert.Contains("TxtPrice \"50\"", steps[7]);
        Assert.Contains("scene: Scenes/Garden", steps[9]);
        Assert.Contains("BtnGems [button, not interactable]", steps[9]);
        Assert.DoesNotContain("Exception", output);
        // Nothing was spent when the gems fell short.
        Assert.Equal(30, (int)ServerSeed.Account(folder)["Gems"]);

        ServerSeed.Change(folder, (data, account) => account["Gems"] = 100);
        // The second run starts from the first run's saved state; buying the slot lets Elder start
        // a mission, so step 7 offers MissionH2.
        steps = Steps(HostRun.Run(ServerSeed.WaitForMain + "click GardenButton\nclick BtnActions\nclick ItemPrefab(Clone)#1\nwait 2\nclick BtnBuy\nls GardenDialog/Pet\n", folder));
        Assert.Contains("MissionH2 [button]", steps[7]);
        JObject saved = ServerSeed.Account(folder);
        // 100 − 50 = 50 gems are left, and a second slot is saved.
        Assert.Equal(50, (int)saved["Gems"]);
        Assert.Equal(2, (int)saved["Garden"]["Slots"]);
    }

    [Fact]
    public void TheSlotPriceShownAfterABuyIsTheNextOnes()
    {
        // One slot, two missions: after the second slot is bought, the third is offered for 75.
        string folder = Player((data, account) =>
        {
            foreach (string pet in new[] { "G1", "G2", "G3" })
            {
                // G3 is seeded at 5 and the two others at 40.
                ServerSeed.Retire(data, account, pet, "Pet" + pet, pet == "G3" ? 5 : 40);
            }
            // Seeds running H2 missions for G1 and G2, each ending two hours from now.
            foreach (string pet in new[] { "G1", "G2" })
            {
                ((JArray)data["Missions"]).Add(new JObject
                {
                    ["Uid"] = "M" + pet, ["Account"] = account["Uid"], ["Pet"] = pet, ["Type"] = "H2", ["Ads"] = 0,
                    ["Date"] = ServerSeed.Date(System.DateTime.Now), ["End"] = ServerSeed.Date(System.DateTime.Now.AddHours(2))
                });
            }
            account["Gems"] = 200;
        });
        string[] steps = Steps(HostRun.Run(ServerSeed.WaitForMain + "click GardenButton\nclick BtnActions\nclick ItemPrefab(Clone)#2\nwait 2\n"
                                           + "ls GardenDialog/Pet\nclick BtnBuy\nls GardenDialog/Pet\n", folder));
        Assert.Contains("PetName \"PetG3\"", steps[6]);
        // The second slot costs 25 × 2 = 50; after the buy, the third is offered for 25 × 3 = 75,
        // and 200 − 50 = 150 gems remain.
        Assert.Contains("TxtPrice \"50\"", steps[6]);
        Assert.Contains("TxtPrice \"75\"", steps[8]);
        Assert.Equal(150, (int)ServerSeed.Account(folder)["Gems"]);
    }
}

/// <summary>Issue 47: the garden's list filled again, in the game of this test process.</summary>
[Collection("InProcessGame")]
public class GardenListInProcessTests
{
    private static GardenPet Pet(string uid, int daysOld)
    {
        // Each pet is named after its uid and born daysOld days before now.
        return new GardenPet
        {
            Uid = uid, Creation = new Creation { Name = uid, Breed = 0, BirthDate = ServerSeed.Date(System.DateTime.Now.AddDays(-daysOld)) },
            Evolution = new Evolution { Age = 4, Type = 1 }, Customization = new Customization()
        };
    }

    [Fact]
    public void AListFilledAgainSelectsOneOfItsNewPets()
    {
        lock (InProcess.Lock)
        {
            InProcess.Start();
            GardenList list = new GameObject("GardenList").AddComponent<GardenList>();
            // Its own request finds no pet in this player's garden: the box that says so is closed.
            string box = "";
            // Polls one second at a time, at most five times, until the listing shows a message.
            for (int i = 0; i < 5 && !box.Contains("Message \""); i++)
                box = InProcess.Run("wait 1\nls MessageBox");
            InProcess.Run("click OK");
            GardenListItem picked = null;
            list.OnSelected = item => picked = item;
            list.FillWith(new List<GardenPet> { Pet("Young", 1) });
            // The second fill replaces the first, so OnSelected must report a pet of the latest
            // list, Elder.
            list.FillWith(new List<GardenPet> { Pet("Elder", 40) });
            Assert.Equal("Elder", picked.Pet.Uid);
            // Destroys the list and waits a second so the removal takes effect before the lock is
            // released.
            Object.Destroy(list.gameObject);
            InProcess.Run("wait 1");
        }
    }
}
