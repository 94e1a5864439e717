/*
 * Drives the game host through scripted commands and checks the app's services from what each
 * command prints and from the files left in the data folder. Most tests build a folder holding a
 * pet and an account with PetWorld.With, run one script with HostRun.Run, and split the output
 * with PetWorld.Steps. In that split, index 0 holds what the start printed and index n holds what
 * the n-th command printed. The kiosk, export and chat tests pass start options or a bare folder
 * instead. Some tests run the host twice on one folder to check what a restart keeps.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>Issue 26: the app services (notifications, news, analytics, ads, demo kiosk, data export, test screens).</summary>
public class ServicesTests
{
    /// <summary>
    /// Sound is turned off in the saved preferences before the run. Every notification that pause
    /// schedules must then report sound off while vibration stays on, and resume must cancel
    /// exactly as many as pause scheduled.
    /// </summary>
    [Fact]
    public void PauseSchedulesThePetsNotificationsWithTheSoundSettingAndResumeCancelsThem()
    {
        string folder = PetWorld.With();
        // The ints section of playerprefs.json is edited and written back before the host starts,
        // so the run begins with sound.enabled at 0.
        string prefsPath = Path.Combine(folder, "playerprefs.json");
        JObject prefs = JObject.Parse(File.ReadAllText(prefsPath));
        prefs["ints"]["sound.enabled"] = 0;
        File.WriteAllText(prefsPath, prefs.ToString());

        string[] steps = PetWorld.Steps(HostRun.Run("pause\nresume\n", folder));
        // Groups: 1 is the notification id, 2 the delay in seconds, 3 the sound flag, 4 the
        // vibration flag and 5 the message text up to the end of the line.
        MatchCollection scheduled = Regex.Matches(steps[1], @"\[Notification\] #(\d+) in (\d+) s \(sound (on|off), vibration (on|off)\): ([^\n]*)");
        // At least three are needed because three distinct messages are looked for below.
        Assert.True(scheduled.Count >= 3, steps[1]);
        Assert.All(scheduled, m => Assert.Equal("off", m.Groups[3].Value));
        Assert.All(scheduled, m => Assert.Equal("on", m.Groups[4].Value));
        Assert.All(scheduled, m => Assert.True(long.Parse(m.Groups[2].Value) > 0));
        // Ids must run 0, 1, 2 and so on in printed order. With three matches the ids must read
        // "0", "1", "2", with no gap and no repeat.
        Assert.Equal(Enumerable.Range(0, scheduled.Count).Select(i => i.ToString()), scheduled.Select(m => m.Groups[1].Value));
        // The pet's own notifications carry its name; the weekly contest end is always there.
        Assert.Contains(scheduled, m => m.Groups[5].Value.StartsWith("Happy birthday Mochi"));
        Assert.Contains(scheduled, m => m.Groups[5].Value.StartsWith("Mochi is growing up"));
        Assert.Contains(scheduled, m => m.Groups[5].Value.StartsWith("Beauty contest"));
        // The cancel line must carry the same count, so three scheduled means "all 3 cancelled".
        Assert.Contains("[Notification] all " + scheduled.Count + " cancelled", steps[2]);
    }

    /// <summary>
    /// Step indices follow the script. Index 1 is the badge before opening, 3 is the list, and 5 is
    /// the list after reading the second row. Index 8 is the badge once the dialog has closed and a
    /// second has passed.
    /// </summary>
    [Fact]
    public void TheHudsNewsButtonListsTheArticlesAndReadingOneIsRemembered()
    {
        string folder = PetWorld.With();
        string[] steps = PetWorld.Steps(HostRun.Run(
            "ls InGameUIController/NewsButton\nclick NewsButton\nls News(Clone)\nclick ArticlePrefab(Clone)#1\nls News(Clone)\n" +
            "click CloseButton\nwait 1\nls InGameUIController/NewsButton\n", folder));
        // Both articles start unread, so the badge shows 2.
        Assert.Contains("CountText \"2\"", steps[1]);
        // Newest first, both unread.
        string list = steps[3];
        Assert.True(list.IndexOf("Title \"Beauty contest\"") < list.IndexOf("Title \"Welcome\""), list);
        Assert.Equal(2, Regex.Matches(list, "Unread").Count);
        Assert.Contains("ArticleText \"Hatch your egg and raise your pet.\"", steps[5]);
        // The "#1" suffix picks the second matching row counted from 0, here the Welcome article.
        // Reading it leaves one Unread mark.
        Assert.Single(Regex.Matches(steps[5], "Unread"));
        Assert.DoesNotContain("News(Clone)", steps[8]);
        Assert.Contains("CountText \"1\"", steps[8]);

        // The next start refreshes the news from the server and keeps the read flag.
        steps = PetWorld.Steps(HostRun.Run("wait 2\nls InGameUIController/NewsButton\n", folder));
        Assert.Contains("CountText \"1\"", steps[2]);
    }

    [Fact]
    public void TheServerKeepsThePlayersEventsWithTheirFields()
    {
        // Evolution full, weight 5 and dirtiness 80 give the event known meter values to check its
        // trend fields against.
        string folder = PetWorld.With((pet, account) =>
        {
            pet["Meters"]["Evolution"] = 100;
            pet["Meters"]["Weight"] = 5;
            pet["Meters"]["Dirtiness"] = 80;
        });
        // The script ends with quit before the server store is read back.
        HostRun.Run("wait 3\nclick PetGestures\nwait 2\nquit\n", folder);
        JArray events = (JArray) PetWorld.Store(folder)["Events"];
        // The first event with id 620 is taken; a missing one fails the NotNull check.
        JToken step = events.FirstOrDefault(e => (long) e["EventId"] == 620);
        Assert.NotNull(step);
        Assert.Equal(20L, (long) step["Game"]);
        // The event's Data field is itself a JSON string and is parsed a second time.
        JObject data = JObject.Parse((string) step["Data"]);
        Assert.Equal("Evolve", (string) data["pet_status"]);
        Assert.Equal((string) PetWorld.Pet(PetWorld.Store(folder))["Uid"], (string) data["pet_id"]);
        // Each trend carries its own meter.
        Assert.InRange((float) data["pet_trend_big"], 0f, 20f);
        Assert.InRange((float) data["pet_trend_dirty"], 60f, 100f);
    }

    [Fact]
    public void ARewardedAdIsWatchedToItsEndAndRewardsTheWheelsRelaunch()
    {
        string folder = PetWorld.With((pet, account) =>
        {
            // One token is enough for the single wheel spin the script makes.
            account["Tokens"] = 1;
            // The wish and trait tutorials are done: their bubbles would take the input.
            ((JArray) account["Tutorials"]).Add(5);
            ((JArray) account["Tutorials"]).Add(9);
        });
        // Step 10 is the listing of the relaunch prompt and step 11 is the ad click. The taps
        // before them play the wheel through.
        string[] steps = PetWorld.Steps(HostRun.Run(
            "wait 1\nclick SpinWheelButton\nwait 2\nclick GoButton\nwait 8\ntap 540 960\nwait 4\ntap 540 960\nwait 1\n" +
            "ls SpinWheelRelaunchPrefab(Clone)\nclick AdButton\n", folder));
        // The ad availability event is printed during start, before the first command.
        Assert.Contains("[IronSource] RewardedVideoAvailabilityChangedEvent True", steps[0]);
        Assert.Contains("AdButton [button]", steps[10]);
        string ad = steps[11];
        int opened = ad.IndexOf("RewardedVideoAdOpenedEvent");
        int rewarded = ad.IndexOf("RewardedVideoAdRewardedEvent with placement : DefaultRewardedVideo");
        int closed = ad.IndexOf("RewardedVideoAdClosedEvent");
        // Opened, rewarded and closed must appear in that order within the ad click's output. A
        // missing opened event gives -1 and fails the first test.
        Assert.True(opened >= 0 && opened < rewarded && rewarded < closed, ad);
        // The reward relaunches the wheel.
        Assert.Matches("WheelRelaunch[^\n]*\"action\":\"Ad\"", ad);
    }

    [Fact]
    public void TheDemoKioskEndsAfterTenMinutesTakesAMailAndStartsAgain()
    {
        // Without the kiosk option nothing counts down.
        string plain = HostRun.Run("wait 601\nwait 1\nls\n");
        Assert.Contains("scene: Scenes/Login", PetWorld.Steps(plain)[3]);

        string folder = HostRun.NewDataFolder();
        // Steps: 2 is the timer at 300 s, 5 the listing after 603 s, 8 the box for the malformed
        // address, 12 the box for the accepted one, 14 the relaunch click and 16 the listing after
        // it.
        string[] steps = PetWorld.Steps(HostRun.Run(
            "wait 300\nls DemoHandler\nwait 301\nwait 2\nls\ntype mailInput nope\nclick validMailButton\nls MessageBox\nclick OK\n" +
            "type mailInput kiosk@example.com\nclick validMailButton\nls MessageBox\nclick OK\nclick relaunchButton\nwait 2\nls\n",
            folder, null, "--demo"));
        // Halfway through the countdown, 5 minutes of the 10 are left.
        Assert.Contains("TimerText \"05 : 00\"", steps[2]);
        Assert.Contains("scene: Scenes/Demo", steps[5]);
        Assert.Contains("Email invalide : mauvais formatage.", steps[8]);
        Assert.Contains("L'email kiosk@example.com a été correctement enregistré.", steps[12]);
        // The file holds only the accepted address followed by ';'. The malformed entry is not
        // written.
        Assert.Equal("kiosk@example.com;", File.ReadAllText(Path.Combine(folder, "demoMails.dat")));
        // The relaunch starts the game again, with a new countdown.
        Assert.Contains("Loading scene : Start", steps[14]);
        Assert.Contains("scene: Scenes/Login", steps[16]);
        // After the relaunch and a 2 s wait, between 9:50 and 9:59 should remain on the new
        // countdown.
        Assert.Matches("TimerText \"09 : 5[0-9]\"", steps[16]);
    }

    [Fact]
    public void ExportWritesACataloguesDataMembersAndTheEnumBindings()
    {
        string folder = HostRun.NewDataFolder();
        // Exporting an unknown asset name only prints a message; the known one is written under
        // Data.
        string output = HostRun.Run("export ItemList\nexport NoSuchAsset\n", folder);
        Assert.Contains("exported ItemList", output);
        Assert.Contains("no asset NoSuchAsset", output);
        JObject items = JObject.Parse(File.ReadAllText(Path.Combine(folder, "Data", "ItemList.json")));
        JToken apple = items["ItemsInfosList"].First(i => (int) i["ItemId"] == 100);
        Assert.Equal("Apple", (string) apple["Name"]);
        Assert.Equal("Food", (string) apple["ItemType"]);
        // Only [JsonData] members: the icon sprite and the engine object's name stay out.
        Assert.Null(apple["Icon"]);
        Assert.Null(items["name"]);
        JArray ages = JArray.Parse(File.ReadAllText(Path.Combine(folder, "Data", "AgeTypes.json")));
        // Enum bindings are exported as an array of ordinal and text pairs. One pair is expected
        // to map 4 to GARDEN.
        Assert.Contains(ages, a => (int) a["AgeOrdinal"] == 4 && (string) a["AgeToString"] == "GARDEN");
        JArray evolutions = JArray.Parse(File.ReadAllText(Path.Combine(folder, "Data", "EvolutionTypes.json")));
        // The evolution enum exports exactly seven entries.
        Assert.Equal(7, evolutions.Count);
    }

    [Fact]
    public void TheChatTestScreenSendsALineThroughTheRelayAndTheMicrophoneRecordsAndPlays()
    {
        string folder = PetWorld.With();
        // Steps: 4 lists the chat view after network is switched on, 5 the input field, 7 the
        // scene after Play with nothing recorded, and 10 the scene after Record then Play.
        string[] steps = PetWorld.Steps(HostRun.Run(
            "type ChatInputField hello there\nclick ChatSendButton\nnetwork on\nls ChatTest/ChatViewContent\nls ChatTest/ChatInputField\n" +
            "click PlayButton\nls\nclick RecordButton\nclick PlayButton\nls\n",
            folder, null, "--chat-relay --scene Scenes/tests/chatTest"));
        Assert.Contains("scene: Scenes/tests/chatTest", steps[4]);
        // The bubble shows the sender's loopback address and port in brackets, then the pet's name
        // and the text.
        Assert.Matches(@"ChatBubblePrefab\(Clone\) ""\[127\.0\.0\.1:\d+\] Mochi : hello there""", steps[4]);
        // The input field is empty again after the line is sent.
        Assert.Contains("ChatInputField input \"\"", steps[5]);
        // Nothing recorded yet: nothing to play.
        Assert.DoesNotContain("One shot audio", steps[7]);
        Assert.Contains("One shot audio", steps[10]);
    }
}
