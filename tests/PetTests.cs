using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>
/// A signed-in player with a new pet, made once through the game's own flow (guest sign-in, egg
/// creation, hatching); each test starts from a copy, with its own changes to the pet and the
/// account in the servers' store. The local saves are dropped so that the store's copy is loaded.
/// </summary>
public static class PetWorld
{
    private const string NewPetCommands =
        "click CreateGuestButton\nclick AcceptButton\nclick OK\nclick Bubble\nclick TofuButton\ntype PetName Mochi\n" +
        "click ValidateButton\nclick Bubble\ntap 540 960\nwait 3\ntap 540 960\nwait 3\ntap 540 960\nwait 3\ntap 540 960\n" +
        "wait 5\nclick Bubble\n";

    private static readonly Lazy<string> Template = new Lazy<string>(() =>
    {
        string folder = HostRun.NewDataFolder();
        HostRun.Run(NewPetCommands, folder);
        return folder;
    });

    public static string With(Action<JObject, JObject> setting = null)
    {
        string folder = HostRun.NewDataFolder();
        foreach (string file in Directory.GetFiles(Template.Value))
        {
            File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
        }
        if (setting != null)
        {
            JObject store = Store(folder);
            setting(Pet(store), Account(store));
            File.WriteAllText(Path.Combine(folder, "server.json"), store.ToString());
            File.Delete(Path.Combine(folder, "pet.sav"));
            File.Delete(Path.Combine(folder, "account.sav"));
        }
        return folder;
    }

    public static JObject Store(string folder)
    {
        return JObject.Parse(File.ReadAllText(Path.Combine(folder, "server.json")));
    }

    public static JObject Pet(JObject store)
    {
        return (JObject) ((JObject) store["Pets"]).Properties().Select(p => p.Value).FirstOrDefault();
    }

    public static JObject Account(JObject store)
    {
        return (JObject) ((JObject) store["Accounts"]).Properties().First().Value;
    }

    /// <summary>The output of each command, by its position in the commands (0: the start).</summary>
    public static string[] Steps(string output)
    {
        return output.Split("\n> ");
    }

    public static float Gauge(string listing, string name)
    {
        Match m = Regex.Match(listing, name + "Text \"([0-9.]+)\"");
        Assert.True(m.Success, name + " not shown in:\n" + listing);
        return float.Parse(m.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
    }
}

/// <summary>Issue 5: the pet's life in the main scene.</summary>
public class PetLifeTests
{
    [Fact]
    public void MainSceneShowsThePetWhoseNeedsMoveOverTime()
    {
        string folder = PetWorld.With();
        float evolution = (float) PetWorld.Pet(PetWorld.Store(folder))["Meters"]["Evolution"];
        string[] steps = PetWorld.Steps(HostRun.Run("wait 1\nls\nwait 60\nls InGameUIController\n", folder));
        Assert.Contains("scene: Scenes/main", steps[2]);
        Assert.Contains("PetNameText \"Mochi\"", steps[2]);
        Assert.Contains("tofu_baby(Clone)", steps[2]);
        foreach (string corner in new[] { "TopLeftDecoration", "TopRightDecoration", "BottomLeftDecoration", "BottomRightDecoration" })
        {
            Assert.Contains(corner, steps[2]);
        }
        Assert.Equal(100f, PetWorld.Gauge(steps[2], "Health"));
        float happiness = PetWorld.Gauge(steps[2], "Happiness");
        float energy = PetWorld.Gauge(steps[2], "Energy");
        Assert.True(PetWorld.Gauge(steps[4], "Happiness") < happiness);
        Assert.True(PetWorld.Gauge(steps[4], "Energy") < energy);
        PetWorld.Gauge(steps[4], "Evolution");
        // Each tick saves the pet. (A minute fills a baby's evolution gauge by 0.035: too little
        // for the one-decimal display, so it is read from the save.)
        JObject meters = (JObject) PetWorld.Pet(PetWorld.Store(folder))["Meters"];
        Assert.True((float) meters["Joy"] < happiness);
        Assert.True((float) meters["Evolution"] > evolution + 0.02f, evolution + " -> " + meters["Evolution"]);
    }

    [Fact]
    public void ANewPetHasTheDefaultBackgroundAndPoo()
    {
        // As the game's own flow made and saved it (PetWorld's hatching).
        JObject customization = (JObject) PetWorld.Pet(PetWorld.Store(PetWorld.With()))["Customization"];
        Assert.Equal(500, (int) customization["Background"]);
        Assert.Equal(410, (int) customization["PooItemId"]);
    }

    [Fact]
    public void TimeAwayIsReplayedOnceInDayAndNightSlices()
    {
        string folder = PetWorld.With((pet, account) =>
            pet["SaveDate"] = DateTime.Now.AddHours(-3).ToString("yyyy-MM-ddTHH:mm:ss.fffffffzzz"));
        string output = HostRun.Run("wait 1\nls InGameUIController\nquit\n", folder);
        int[] slices = Regex.Matches(output, @"Reload slice from [0-9: -]+ of (\d+) s \((day|night)\)").Select(m => int.Parse(m.Groups[1].Value)).ToArray();
        Assert.NotEmpty(slices);
        Assert.InRange(slices.Sum(), 10790, 10900);
        // 3 h of a baby: 16.7 points of happiness (one per 648 s), 25 of energy (one per 432 s).
        string listing = PetWorld.Steps(output)[2];
        Assert.InRange(PetWorld.Gauge(listing, "Happiness"), 82.5f, 83.6f);
        Assert.InRange(PetWorld.Gauge(listing, "Energy"), 74.5f, 75.1f);
        // The replay saved the pet with a new save date: the next start replays only the seconds since.
        string again = HostRun.Run("wait 1\n", folder);
        int[] nextSlices = Regex.Matches(again, @"Reload slice from [0-9: -]+ of (\d+) s").Select(m => int.Parse(m.Groups[1].Value)).ToArray();
        Assert.True(nextSlices.Sum() < 120, again);
    }

    [Fact]
    public void AnExhaustedPetSleepsOffTheRestOfItsTimeAway()
    {
        // 10 points of energy last a baby 4320 s awake; the other 6480 s of 3 h, asleep, give 4
        // points per 432 s: 60.
        string folder = PetWorld.With((pet, account) =>
        {
            pet["SaveDate"] = DateTime.Now.AddHours(-3).ToString("yyyy-MM-ddTHH:mm:ss.fffffffzzz");
            pet["Meters"]["Energy"] = 10;
        });
        string listing = PetWorld.Steps(HostRun.Run("wait 1\nls InGameUIController\n", folder))[2];
        Assert.InRange(PetWorld.Gauge(listing, "Energy"), 59.5f, 60.6f);
    }

    [Fact]
    public void AFullEvolutionGaugeEvolvesThePetOnATap()
    {
        string folder = PetWorld.With((pet, account) => pet["Meters"]["Evolution"] = 100);
        string[] steps = PetWorld.Steps(HostRun.Run("wait 3\nclick PetGestures\nwait 2\nls Pet\n", folder));
        Assert.Contains("Pet evolved to = CHILD/", steps[2]);
        Assert.Contains("tofu_child_", steps[4]);
        JObject pet = PetWorld.Pet(PetWorld.Store(folder));
        Assert.Equal(1, (int) pet["Evolution"]["Age"]);
        Assert.Equal(0f, (float) pet["Meters"]["Evolution"]);
    }

    [Fact]
    public void AMaturePetAtTheEndOfItsGaugeLeavesForTheGarden()
    {
        string folder = PetWorld.With((pet, account) =>
        {
            pet["Evolution"] = new JObject { ["Age"] = 3, ["Type"] = 1 };
            pet["Meters"]["Evolution"] = 100;
        });
        // The next pet, hatched in the same session, gets its wish's tutorial: the garden's has ended.
        string output = HostRun.Run("wait 3\nclick PetGestures\nwait 2\nls Tutos\nclick Bubble\nwait 1\nls Tutos\nclick Bubble\nwait 5\nls\n" +
            "click DragonButton\ntype PetName Tison\nclick ValidateButton\ntap 540 960\nwait 3\ntap 540 960\nwait 3\ntap 540 960\nwait 3\n" +
            "tap 540 960\nwait 15\nls Tutos\n", folder);
        // Main fades out with the pet already gone.
        Assert.DoesNotContain("[exception]", output);
        string[] steps = PetWorld.Steps(output);
        Assert.Contains("BubbleText \"Mochi has lived a full life and is ready to leave for the garden.\"", steps[4]);
        Assert.Contains("It will rest in the garden now", steps[7]);
        Assert.Matches("scene: Scenes/(EggCreation|Tutorial)", steps[10]);
        Assert.Contains("BubbleText \"Tison has a wish!", steps[22]);
        JObject store = PetWorld.Store(folder);
        Assert.Equal("Tison", (string) PetWorld.Pet(store)["Creation"]["Name"]);
        JObject retired = (JObject) ((JArray) store["Garden"]).Single();
        Assert.Equal("Mochi", (string) retired["Creation"]["Name"]);
        Assert.Equal(4, (int) retired["Evolution"]["Age"]);
        Assert.Contains(((JObject) PetWorld.Account(store)["EvolutionCollection"]["0"])["Evolutions"], e => (int) e["Age"] == 4);
    }

    [Fact]
    public void ADeadPetIsRevivedForGemsOrReplacedByANewEgg()
    {
        string revived = PetWorld.With((pet, account) =>
        {
            pet["Meters"]["Life"] = 0;
            account["Gems"] = 20;
        });
        string[] steps = PetWorld.Steps(HostRun.Run("wait 2\nls MessageBox\nclick YES\nwait 2\nls InGameUIController/HealthText\n", revived));
        Assert.Contains("Message \"Mochi is dead. Bring it back to life for 5 gems?\"", steps[2]);
        Assert.Contains("HealthText \"100.0\"", steps[5]);
        JObject store = PetWorld.Store(revived);
        Assert.Equal(15, (int) PetWorld.Account(store)["Gems"]);
        Assert.Equal(100f, (float) PetWorld.Pet(store)["Meters"]["Life"]);

        string lost = PetWorld.With((pet, account) =>
        {
            pet["Meters"]["Life"] = 0;
            account["Gems"] = 0;
        });
        string output = HostRun.Run("wait 2\nls MessageBox\nclick OK\nwait 5\nls\n", lost);
        Assert.DoesNotContain("[exception]", output);
        steps = PetWorld.Steps(output);
        Assert.Contains("You will have to start again with a new egg.", steps[2]);
        Assert.Matches("scene: Scenes/(EggCreation|Tutorial)", steps[5]);
        Assert.Null(PetWorld.Pet(PetWorld.Store(lost)));
    }

    [Fact]
    public void ASleepingPetDreamsAndATraitGainFliesToTheGauge()
    {
        string folder = PetWorld.With((pet, account) =>
        {
            pet["Meters"]["States"] = new JArray(5);
            pet["Meters"]["Energy"] = 50;
            pet["Meters"]["Poos"] = new JArray(new JObject { ["X"] = 0f, ["Y"] = -2.5f });
        });
        // The poo lies at world (0, -2.5): screen (540, 480). Cleaning it adds beauty, whose
        // feedback ends on the first tutorial about traits.
        string[] steps = PetWorld.Steps(HostRun.Run("wait 1\ntap 540 480\nwait 4\nls Tutos\nwait 30\n", folder));
        Assert.Contains("Bubble [button]", steps[4]);
        Assert.Contains("Pet is dreaming", steps[3] + steps[5]);
    }
}

/// <summary>Issue 47: the pet's data read again from the server, in the game of this test process.</summary>
[Collection("InProcessGame")]
public class PetDataInProcessTests
{
    [Fact]
    public void APetReadTwiceFromTheServerKeepsOneSkinASlotAndIsSentBack()
    {
        lock (InProcess.Lock)
        {
            InProcess.Start();
            var menkoi = GameHandler.Instance.PetDataController.PetData.ToNetwork();
            menkoi.Customization.Hat = 300;
            PetData pet = new PetData();
            pet.FromNetwork(menkoi);
            pet.FromNetwork(menkoi);
            Assert.Single(pet.Skins);
            Assert.Equal(300, pet.ToNetwork().Customization.Hat);
        }
    }
}
