/*
 * Checks the beauty contest from two sides. BeautyContestTests seeds one server shared by two
 * guest players through ServerSeed, then runs scripted game sessions with HostRun and checks both
 * the printed UI tree and the server.json left behind. Each run's output is split at "\n> " and
 * the asserts pick the pieces by index, so adding or removing a command in a script shifts every
 * later index. BeautyContestPageTests drives the game inside this test process through InProcess
 * and sets User fields directly. Those tests hold InProcess.Lock and share one xUnit collection,
 * and each one returns to the main scene in a finally block so the next test starts from main.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Com.Pelnerix.Dofuspets.Swagger.Model;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>Issue 23: the beauty contest: enter, vote, leaderboards, the photo, the daily best pet.</summary>
public class BeautyContestTests
{
    /// <summary>
    /// A script is a string of commands, one per line; this command opens the contest from the main
    /// scene.
    /// </summary>
    private const string Contest = "click BeautyContestButton\n";
    /// <summary>
    /// The path prefix of the contest's UI objects, used by the ls and click commands below.
    /// </summary>
    private const string Ui = "BeautyContestSceneController/BeautyContestUIRoot/";

    /// <summary>
    /// Holds the folders of the server and the two game runs, plus the two account uids; TwoPlayers
    /// fills it.
    /// </summary>
    private class Players
    {
        public string Server, A, B, AccountA, AccountB;
    }

    /// <summary>Alpha's player (A) and Beta's (B) share a server; change(data, accountA, accountB) adds the rest.</summary>
    private static Players TwoPlayers(Action<JObject, JObject, JObject> change)
    {
        // Every folder is new, so no test sees another test's server or saves. The players sign in
        // one after the other, so each Change below can work on the account made just before it.
        var p = new Players { Server = HostRun.NewDataFolder(), A = HostRun.NewDataFolder(), B = HostRun.NewDataFolder() };
        HostRun.Run(ServerSeed.GuestSignIn, p.A, p.Server);
        JObject accountA = null;
        // The account handed to the first Change is kept as A's. Later it is read only for its
        // Uid.
        ServerSeed.Change(p.Server, (data, account) => { ServerSeed.GiveLivingPet(data, account, "Alpha"); accountA = account; });
        HostRun.Run(ServerSeed.GuestSignIn, p.B, p.Server);
        ServerSeed.Change(p.Server, (data, account) =>
        {
            ServerSeed.GiveLivingPet(data, account, "Beta");
            // accountA comes from the earlier Change. A is looked up again in this data so that
            // the edits change makes to it are part of what this Change works on.
            JObject a = (JObject)data["Accounts"][(string)accountA["Uid"]];
            change(data, a, account);
            a["SaveDate"] = ServerSeed.Date(DateTime.Now.AddSeconds(5));
            p.AccountA = (string)a["Uid"];
            p.AccountB = (string)account["Uid"];
        });
        return p;
    }

    /// <summary>
    /// The file is parsed again on every call, so each read sees server.json as the last game run
    /// left it.
    /// </summary>
    private static JObject Data(string server)
    {
        return JObject.Parse(File.ReadAllText(Path.Combine(server, "server.json")));
    }

    private static int Elo(string server, string account)
    {
        // First throws when the account has no entry among the candidates, which fails the test.
        return (int)Data(server)["Candidates"].First(c => (string)c["Account"] == account)["Elo"];
    }

    [Fact]
    public void EnteringNeedsAChildPetInTheCollection()
    {
        // A's evolution collection is emptied; B keeps whatever GiveLivingPet gave, which is the
        // case that may enter.
        Players p = TwoPlayers((data, a, b) => a["EvolutionCollection"] = new JObject());
        // steps[3] is the output of the command that follows the contest click, here the
        // MessageBox listing.
        string[] steps = HostRun.Run(ServerSeed.WaitForMain + Contest + "ls MessageBox\n", p.A, p.Server).Split("\n> ");
        Assert.Contains("scene: Scenes/main", steps[3]);
        Assert.Contains("Message \"Raise a pet past the baby age to unlock the beauty contest.\"", steps[3]);

        // The same click succeeds for B and opens the contest scene.
        steps = HostRun.Run(ServerSeed.WaitForMain + Contest + "ls " + Ui + "VotePage/VoteCountText\n", p.B, p.Server).Split("\n> ");
        Assert.Contains("scene: Scenes/beautyContest", steps[3]);
    }

    [Fact]
    public void APhotoEntersThePlayersPetWithItsPose()
    {
        Players p = TwoPlayers((data, a, b) => { });
        // Smiley2 picks the pose; the entry below records it as AnimationIndex 2. steps[7] is the
        // ls of Home, taken before SubmitButton is clicked.
        string[] steps = HostRun.Run(ServerSeed.WaitForMain + Contest + "click CameraModeButton\nclick Smiley2\nclick TakePictureButton\nwait 1\n"
                                     + "ls " + Ui + "Home\nclick SubmitButton\n", p.A, p.Server).Split("\n> ");
        Assert.Contains("PlayerPetname \"Alpha\"", steps[7]);
        Assert.Contains("SubmitButton [button]", steps[7]);
        // Single also proves that the submit made exactly one entry.
        JObject entry = (JObject)Data(p.Server)["Candidates"].Single();
        Assert.Equal(p.AccountA, (string)entry["Account"]);
        Assert.Equal(2, (int)entry["Pet"]["AnimationIndex"]);
        Assert.Equal("Alpha", (string)entry["Pet"]["Creation"]["Name"]);
    }

    [Fact]
    public void AVoteSpendsAVotePaysTheBetterPickAndMovesTheElo()
    {
        Players p = TwoPlayers((data, a, b) =>
        {
            ServerSeed.EnterContest(data, a, 1000);
            ServerSeed.EnterContest(data, b, 1100);
        });
        // The gold is read before the run because the vote pays the reward on the server.
        int goldBefore = (int)Data(p.Server)["Accounts"][p.AccountA]["Gold"];
        string[] steps = HostRun.Run(ServerSeed.WaitForMain + Contest + "ls " + Ui + "VotePage\nclick " + Ui + "VotePage/VoteLeft\nls " + Ui + "VotePage/VoteCountText\n",
                                     p.A, p.Server).Split("\n> ");
        Assert.Contains("VoteCountText \"Votes restants : 10\"", steps[3]);
        Assert.Contains("VoteCountText \"Votes restants : 9\"", steps[5]);
        // Left is the first pet of the pair shown; Beta has the higher Elo.
        string left = Regex.Match(steps[3], "BeautyContextPetViewLeft(?:\n .*)*?\n +PlayerPetname \"(\\w+)\"").Groups[1].Value;
        bool best = left == "Beta";
        Assert.True(left == "Alpha" || left == "Beta");
        // The +5 gold comes only from picking Beta, the entry with the higher Elo.
        Assert.Equal(goldBefore + (best ? 5 : 0), (int)Data(p.Server)["Accounts"][p.AccountA]["Gold"]);
        // Elo: the favourite gains 12 (expected 0.64), the outsider 20.
        Assert.Equal(best ? 1112 : 1080, Elo(p.Server, p.AccountB));
        Assert.Equal(best ? 988 : 1020, Elo(p.Server, p.AccountA));
    }

    [Fact]
    public void VotesRefillEachDayAndByKamasWhenOut()
    {
        Players p = TwoPlayers((data, a, b) =>
        {
            ServerSeed.EnterContest(data, a, 1000);
            ServerSeed.EnterContest(data, b, 1000);
            a["Gold"] = 1500;
            // A has no votes left today and no bonus used. B's votes and bonus mask date from
            // yesterday.
            a["BeautyContest"] = new JObject { ["VoteCount"] = 0, ["VoteStartDate"] = ServerSeed.Date(DateTime.Today), ["VoteBonusMask"] = 0 };
            b["BeautyContest"] = new JObject { ["VoteCount"] = 2, ["VoteStartDate"] = ServerSeed.Date(DateTime.Today.AddDays(-1)), ["VoteBonusMask"] = 6 };
        });
        string[] steps = HostRun.Run(ServerSeed.WaitForMain + Contest + "ls " + Ui + "VotePage\nclick VoteRefillKamas\nls " + Ui + "VotePage\n",
                                     p.A, p.Server).Split("\n> ");
        // With no votes, the vote button is shown but can't be used. The first paid refill costs
        // 1000.
        Assert.Contains("VoteLeft [button, not interactable]", steps[3]);
        Assert.Matches("VoteRefillKamas \\[button\\]\n +Text \"1000\"", steps[3]);
        Assert.Contains("VoteCountText \"Votes restants : 10\"", steps[5]);
        // After one refill the next one costs 2000, and its button is off because A has 500 gold
        // left.
        Assert.Matches("VoteRefillKamas \\[button, not interactable\\]\n +Text \"2000\"", steps[5]);
        // 1500 − 1000 = 500.
        Assert.Equal(500, (int)Data(p.Server)["Accounts"][p.AccountA]["Gold"]);

        // A new day: the time check passes, the votes are full again and the tiers free.
        steps = HostRun.Run(ServerSeed.WaitForMain + Contest + "ls " + Ui + "VotePage/VoteCountText\n", p.B, p.Server).Split("\n> ");
        Assert.Contains("VoteCountText \"Votes restants : 10\"", steps[3]);
        // The mask of 6 left from yesterday is cleared to 0.
        Assert.Equal(0, (int)Data(p.Server)["Accounts"][p.AccountB]["BeautyContest"]["VoteBonusMask"]);
    }

    [Fact]
    public void LeaderboardsRankTheEntriesByEloAndHomeShowsThePlayersOwn()
    {
        Players p = TwoPlayers((data, a, b) =>
        {
            ServerSeed.EnterContest(data, a, 500);
            ServerSeed.EnterContest(data, b, 1200);
            ServerSeed.MakeFriends(data, (string)a["Uid"], (string)b["Uid"]);
        });
        const string list = "ls " + Ui + "GlobalLeaderboard/LeaderBoardListParent\n";
        // Steps in order: 3 the global board, 4 the friends list, 6 the second league's list, 8
        // the MessageBox after the first league is picked, 9 that league's list, 10 Home.
        string[] steps = HostRun.Run(ServerSeed.WaitForMain + Contest + "ls " + Ui + "GlobalLeaderboard\nls " + Ui + "FriendsLeaderboard/LeaderBoardListParent\n"
                                     + "click LeagueButtons[1]\n" + list + "click LeagueButtons[0]\nls MessageBox\n" + list + "ls " + Ui + "Home\n", p.A, p.Server).Split("\n> ");
        string global = steps[3];
        Assert.Matches("RankText \"#1\"\n +NameText \"\\w+\"\n +EloText \"1200\"\n +PetNameText \"Beta\"", global);
        Assert.Matches("RankText \"#2\"\n +NameText \"\\w+\"\n +EloText \"500\"\n +PetNameText \"Alpha\"", global);
        // Exactly two rows, one for each entry.
        Assert.Equal(2, Regex.Matches(global, "CandidateViewPrefab\\(Clone\\)").Count);
        // The top one is shown.
        Assert.Matches("BeautyContestPetView(?:\n .*)*?\n +PlayerPetname \"Beta\"", global);
        // Among friends: Beta only.
        Assert.Contains("PetNameText \"Beta\"", steps[4]);
        Assert.DoesNotContain("Alpha", steps[4]);
        // The silver league (Elo up to 800 of a 0..2000 season): Alpha alone; the bronze one (up to 400): no one.
        Assert.Matches("RankText \"#1\"\n +NameText \"\\w+\"\n +EloText \"500\"\n +PetNameText \"Alpha\"", steps[6]);
        Assert.DoesNotContain("Beta", steps[6]);
        // An empty league gives the message box and no rows.
        Assert.Contains("Message \"Not enough pets in the contest yet.\"", steps[8]);
        Assert.DoesNotContain("CandidateViewPrefab", steps[9]);
        // The home page: the player's own entry.
        Assert.Contains("PlayerPetname \"Alpha\"", steps[10]);
        Assert.Contains("EloText \"500\"", steps[10]);
    }

    [Fact]
    public void MainShowsTheBestPetOnceADayAndBackLeadsHomeFromTheContest()
    {
        Players p = TwoPlayers((data, a, b) =>
        {
            ServerSeed.EnterContest(data, a, 1000);
            ServerSeed.EnterContest(data, b, 1200);
        });
        // The last best pet was shown a day ago.
        string prefs = Path.Combine(p.A, "playerprefs.json");
        JObject saved = JObject.Parse(File.ReadAllText(prefs));
        // BeautyContestBestDate is set to one minute before now.
        saved["strings"]["BeautyContestBestDate"] = ServerSeed.Date(DateTime.Now.AddMinutes(-1));
        File.WriteAllText(prefs, saved.ToString());
        // Steps in order: 3 the best-pet dialog, 5 the scene after GoButton, 8 the controller
        // after Escape in camera mode, 14 the scene after a photo, then Escape and a wait.
        string[] steps = HostRun.Run(ServerSeed.WaitForMain + "wait 3\nls BeautyContestBestDialogPrefab(Clone)\nclick GoButton\nls\n"
                                     + "click CameraModeButton\nkey Escape\nls BeautyContestSceneController\nclick CameraModeButton\nclick TakePictureButton\nwait 1\n"
                                     + "key Escape\nwait 3\nls\n", p.A, p.Server).Split("\n> ");
        Assert.Contains("PlayerPetname \"Beta\"", steps[3]);
        Assert.Contains("scene: Scenes/beautyContest", steps[5]);
        // Back leaves camera mode, as a photo does; then it leaves the contest.
        Assert.Contains("CameraModeButton [button]", steps[8]);
        Assert.DoesNotContain("CameraModeUIRoot", steps[8]);
        Assert.Contains("scene: Scenes/main", steps[14]);

        // The second run reuses A's folder and the prefs the first run saved, so on the same day
        // the dialog does not appear again.
        steps = HostRun.Run(ServerSeed.WaitForMain + "wait 3\nls\n", p.A, p.Server).Split("\n> ");
        Assert.Contains("scene: Scenes/main", steps[3]);
        Assert.DoesNotContain("BeautyContestBestDialogPrefab", steps[3]);
    }

    [Fact]
    public void LeaguesAreFifthsOfTheSeasonAndSubLeaguesFifthsOfALeague()
    {
        BeautyContestManager manager = BeautyContestManager.Instance;
        // The private season is set by reflection so the league bounds come from EloMin 0 and
        // EloMax 2000.
        typeof(BeautyContestManager).GetField("_currentSeason", BindingFlags.NonPublic | BindingFlags.Instance)
            .SetValue(manager, new Season { EloMin = 0, EloMax = 2000 });
        Assert.Equal(BeautyContestLeague.BRONZE, manager.GetLeagueFromElo(399));
        Assert.Equal(BeautyContestLeague.SILVER, manager.GetLeagueFromElo(450));
        Assert.Equal(BeautyContestLeague.DIAMOND, manager.GetLeagueFromElo(1999));
        Assert.Equal(800, manager.GetEloMaxFromLeague(BeautyContestLeague.SILVER));
        // SILVER runs 400..800 in five sub-leagues of 80, from 5 at its bottom to 1 at its top.
        Assert.Equal(5, manager.GetSubLeagueFromElo(450));
        // Traced: 600 − 400 = 200, and 200 / 80 = 2.5, which falls in the third band from the
        // bottom, so 5 − 2 = 3.
        Assert.Equal(3, manager.GetSubLeagueFromElo(600));
        Assert.Equal(1, manager.GetSubLeagueFromElo(799));
    }
}

/// <summary>The contest's vote page and camera, in the game of this test process: its player is the only entry, so no pair comes.</summary>
[Collection("InProcessGame")]
public class BeautyContestPageTests
{
    private const string Vote = "BeautyContestSceneController/BeautyContestUIRoot/VotePage/";

    /// <summary>From main, the contest with these votes left today (the box of the missing pair closed).</summary>
    private static void Open(int votes)
    {
        // Every test in this class holds the lock before calling Open, so only one of them uses
        // the running game at a time.
        InProcess.Start();
        User.Instance.BeautyContestVoteCount = votes;
        User.Instance.BeautyContestVoteStartDate = DateTime.Today;
        User.Instance.BeautyContestVoteBonusMask = 0;
        Assert.Contains("scene: Scenes/main", InProcess.Run("ls"));
        // With the player as the only entry, the contest opens with the "not enough pets" box,
        // which is then closed.
        Assert.Contains("Not enough pets in the contest yet.", InProcess.Run("click BeautyContestButton\nls MessageBox"));
        CloseBoxes();
    }

    private static void CloseBoxes()
    {
        // At most six boxes are closed, so a box that keeps coming back can't loop forever.
        for (int i = 0; i < 6 && InProcess.Run("ls MessageBox").Contains("Message \""); i++)
            InProcess.Run("click OK");
    }

    /// <summary>Back to main (each page shown again asks for a pair again: its box first).</summary>
    private static void Leave()
    {
        // At most six tries are made. Every step back shows a page that asks for a pair again, so
        // its box is closed before the next Escape.
        for (int i = 0; i < 6 && !InProcess.Run("ls").Contains("scene: Scenes/main"); i++)
        {
            CloseBoxes();
            InProcess.Run("key Escape\nwait 3");
        }
    }

    [Fact]
    public void AVoteTapWithNoPairDoesNothing()
    {
        lock (InProcess.Lock)
        {
            Open(10);
            try
            {
                // Both vote buttons are clicked with no pair on screen. The count must stay at 10
                // and no exception may appear.
                string output = InProcess.Run("ls " + Vote + "VoteLeft\nclick " + Vote + "VoteLeft\nclick " + Vote + "VoteRight\nls " + Vote + "VoteCountText");
                Assert.Contains("VoteLeft [button]", output);
                Assert.DoesNotContain("[exception]", output);
                Assert.Contains("VoteCountText \"Votes restants : 10\"", output);
            }
            finally
            {
                Leave();
            }
        }
    }

    [Fact]
    public void VotesRefillWhenTheDayEndsWithThePageOpen()
    {
        lock (InProcess.Lock)
        {
            Open(0);
            try
            {
                // With no votes left, the count text is not shown.
                Assert.DoesNotContain("Votes restants", InProcess.Run("ls " + Vote + "VoteCountText"));
                // Moving the start date to yesterday ends the day while the page stays open;
                // within the two-second wait the page shows the refilled count.
                User.Instance.BeautyContestVoteStartDate = DateTime.Today.AddDays(-1);
                Assert.Contains("VoteCountText \"Votes restants : 10\"", InProcess.Run("wait 2\nls " + Vote + "VoteCountText"));
            }
            finally
            {
                Leave();
            }
        }
    }

    [Fact]
    public void AFailedAdLeavesItsTierForTheNextAd()
    {
        lock (InProcess.Lock)
        {
            Open(0);
            // The agent's private _appKey is read by reflection so it can be cleared and then
            // restored.
            FieldInfo appKey = typeof(IronSource).GetField("_appKey", BindingFlags.NonPublic | BindingFlags.Instance);
            object key = appKey.GetValue(IronSource.Agent);
            try
            {
                // The first video fails to show; the second is watched.
                appKey.SetValue(IronSource.Agent, null);
                InProcess.Run("click " + Vote + "VoteRefillAd");
                appKey.SetValue(IronSource.Agent, key);
                Assert.Contains("VoteCountText \"Votes restants : 10\"", InProcess.Run("click " + Vote + "VoteRefillAd\nls " + Vote + "VoteCountText"));
                // 7 << 4 masks bits 4 to 6, and only bit 4 may be set after one failed ad and one
                // watched ad.
                Assert.Equal(1 << 4, User.Instance.BeautyContestVoteBonusMask & (7 << 4));
            }
            finally
            {
                // The key is restored again here, so a failed assert can't leave the agent without
                // it for later tests.
                appKey.SetValue(IronSource.Agent, key);
                Leave();
            }
        }
    }

    [Fact]
    public void TheCameraSmileyCircleTurns()
    {
        lock (InProcess.Lock)
        {
            Open(10);
            try
            {
                // The test waits three seconds in camera mode so the circle has time to turn.
                InProcess.Run("click CameraModeButton\nwait 3");
                float angle = UnityEngine.Object.FindObjectOfType<BeautyContestCameraDialogController>().SmileysCircle.transform.eulerAngles.z;
                // eulerAngles.z lies in 0..360, so the range 1..359 rules out a circle still near
                // zero from either side.
                Assert.InRange(angle, 1f, 359f);
            }
            finally
            {
                Leave();
            }
        }
    }
}
