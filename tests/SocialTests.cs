/*
 * Plays several players against one shared server folder, each with a data folder of its own, to
 * check the friends dialog, search and invitations, visits with likes and creeps, and versus
 * duels. Player runs a full guest sign-in and hatch for one new player and returns its folder.
 * MakeFriends runs an invite on one folder and an accept on the other. Tests read answers from the
 * printed output through Step and from the store through Store and StoredPet. Some tests seed duel
 * records into server.json with AddToStore before the next run reads them. Since each HostRun.Run
 * is its own start, the order of the Player calls sets the order of the accounts on the server.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>
/// Issues 20-22: friends, versus duels and visits. Each player has a data folder of their own; the
/// players of a test share one server folder.
/// </summary>
public class SocialTests
{
    /// <summary>A new guest hatches a tofu with that name and reaches the main scene.</summary>
    private static string Player(string server, string petName)
    {
        string folder = HostRun.NewDataFolder();
        // The waits give each scene time to load between clicks. The Bubble clicks step through
        // the tutorial before and after the hatch.
        string output = HostRun.Run(
            "wait 2\nclick CreateGuestButton\nwait 1\nclick AcceptButton\nwait 1\nclick OK\nwait 3\n" +
            "click Bubble\nclick TofuButton\ntype PetName " + petName + "\nclick ValidateButton\nclick Bubble\n" +
            "tap 540 960\nwait 3\ntap 540 960\nwait 3\ntap 540 960\nwait 3\ntap 540 960\nwait 5\nclick Bubble\nwait 1\n" +
            "ls InGameUIController/PetNameText\n", folder, server);
        // The pet's name on the HUD proves the hatch reached the main scene before the folder is
        // handed on.
        Assert.Contains("PetNameText \"" + petName + "\"", output);
        return folder;
    }

    /// <summary>What the n-th (from 0) command starting with that text printed.</summary>
    private static string Step(string output, string command, int n = 0)
    {
        // Every piece after the first starts with the text of the command that printed it.
        string[] steps = output.Split("\n> ");
        foreach (string step in steps)
        {
            // The text must be followed by a newline, so "ls" matches only a bare ls and never "ls
            // MessageBox". Because of "&&", n drops only on matching steps, so Step(output, "ls
            // X", 2) skips two matches and returns the third.
            if (step.StartsWith(command + "\n") && n-- == 0)
            {
                return step;
            }
        }
        // Asking for a step that was never run, or a higher n than there are matches, fails with
        // the whole output.
        throw new InvalidOperationException("no step " + command + " in:\n" + output);
    }

    /// <summary>
    /// Opens the friends dialog, waits for it, and switches to the search tab.
    /// </summary>
    private const string OpenSearch = "click FriendsButton\nwait 1\nclick BtnSearch\n";

    /// <summary>The only other player is invited by the first and accepts.</summary>
    private static void MakeFriends(string server, string inviter, string invited)
    {
        // Guest nicknames start with "Guest", so searching "guest" lists the other players. The
        // first row is taken, which is the invited player only when there is no one else.
        HostRun.Run(OpenSearch + "type SearchField guest\nclick SearchButton\nwait 2\n" +
            "click PelnerixFriendPrefab(Clone)\nclick InviteButton\nwait 2\n", inviter, server);
        string output = HostRun.Run("click FriendsButton\nwait 1\nclick BtnWaiting\nclick RequestPrefab(Clone)\n" +
            "click AcceptButton\nwait 2\nls MessageBox\n", invited, server);
        Assert.Contains("You are now friends.", Step(output, "ls MessageBox"));
    }

    private static JObject Store(string server)
    {
        return JObject.Parse(File.ReadAllText(Path.Combine(server, "server.json")));
    }

    /// <summary>The stored pet of that name.</summary>
    private static JObject StoredPet(string server, string name)
    {
        // Single throws when no pet or two pets share the name, so pet names must differ within a
        // test.
        return Store(server)["Pets"].Children<JProperty>().Select(p => (JObject)p.Value)
            .Single(p => (string)p["Creation"]["Name"] == name);
    }

    [Fact]
    public void FriendsDialogOpensFromTheHudSwitchesTabsAndClosesOnBack()
    {
        string server = HostRun.NewDataFolder();
        string a = Player(server, "Alpha");
        string output = HostRun.Run("click FriendsButton\nwait 1\nls Friends(Clone)\nclick BtnWaiting\nls Friends(Clone)\n" +
            "click BtnSearch\nls Friends(Clone)\nclick BtnFriends\nls Friends(Clone)\nkey Escape\nwait 1\nls\n", a, server);

        // The first listing is the dialog as opened, on the friends tab. The next three follow the
        // waiting, search and friends tab clicks.
        string friends = Step(output, "ls Friends(Clone)", 0);
        Assert.Contains("PanelFriends", friends);
        Assert.Contains("NoFriendPanel", friends);
        // The current tab's button is shown as not interactable; the other tabs' panels are
        // absent.
        Assert.Contains("BtnFriends [button, not interactable]", friends);
        Assert.DoesNotContain("PanelWaiting", friends);

        string waiting = Step(output, "ls Friends(Clone)", 1);
        Assert.Contains("PanelWaiting", waiting);
        Assert.Contains("NoRequestPanel", waiting);
        Assert.Contains("BtnWaiting [button, not interactable]", waiting);
        Assert.DoesNotContain("PanelFriends", waiting);

        string search = Step(output, "ls Friends(Clone)", 2);
        Assert.Contains("SearchField input \"\"", search);
        Assert.Contains("BtnSearch [button, not interactable]", search);
        Assert.DoesNotContain("PanelWaiting", search);

        Assert.Contains("PanelFriends", Step(output, "ls Friends(Clone)", 3));
        // The bare ls after Escape shows the dialog closed and the main scene back.
        string after = Step(output, "ls");
        Assert.Contains("scene: Scenes/main", after);
        Assert.DoesNotContain("Friends(Clone)", after);
    }

    [Fact]
    public void SearchListsPlayersByNicknameAndInvitesOnce()
    {
        string server = HostRun.NewDataFolder();
        Player(server, "Alpha");
        string b = Player(server, "Bravo");
        // Run as Bravo's owner, the only other account being Alpha's. The second invite to the
        // same player is sent on purpose.
        string output = HostRun.Run(OpenSearch +
            "type SearchField Nobody\nclick SearchButton\nwait 1\nls Friends(Clone)/PanelSearch\n" +
            "type SearchField guest\nclick SearchButton\nwait 2\nls Friends(Clone)/PanelSearch\n" +
            "click PelnerixFriendPrefab(Clone)\nclick InviteButton\nwait 2\nls MessageBox\nclick OK\n" +
            "click InviteButton\nwait 2\nls MessageBox\nclick OK\n" +
            "click DofusButton\nwait 1\nls Friends(Clone)/PanelSearch\n", b, server);

        // A name no player has gives the empty panel and no rows.
        string none = Step(output, "ls Friends(Clone)/PanelSearch", 0);
        Assert.Contains("NoFriendPanel", none);
        Assert.DoesNotContain("PelnerixFriendPrefab(Clone)", none);

        // The other player (not oneself), with their pet.
        string found = Step(output, "ls Friends(Clone)/PanelSearch", 1);
        Assert.Contains("PelnerixFriendPrefab(Clone) [button]", found);
        Assert.Contains("NickName \"Guest", found);
        Assert.Contains("PetName \"Alpha\"", found);
        Assert.DoesNotContain("Bravo", found);
        Assert.DoesNotContain("NoFriendPanel", found);

        Assert.Contains("Message \"Invitation sent.\"", Step(output, "ls MessageBox", 0));
        // The second invitation to the same player is refused by the server with that reason code.
        Assert.Contains("Message \"Invitation refused: ALREADY_INVITED\"", Step(output, "ls MessageBox", 1));

        // No partner-game friend links are made here.
        string partner = Step(output, "ls Friends(Clone)/PanelSearch", 2);
        Assert.Contains("NoFriendPanel", partner);
        Assert.DoesNotContain("FriendPrefab(Clone)", partner);
    }

    [Fact]
    public void FacebookSearchListsTheOtherFacebookPlayers()
    {
        string server = HostRun.NewDataFolder();
        string f = HostRun.NewDataFolder();
        // The Facebook player signs in and hatches Foxy in a folder of its own before Bravo's
        // owner exists.
        string signIn = HostRun.Run("wait 2\nclick ConnectFacebookButton\nwait 3\n" +
            "click Bubble\nclick TofuButton\ntype PetName Foxy\nclick ValidateButton\nclick Bubble\n" +
            "tap 540 960\nwait 3\ntap 540 960\nwait 3\ntap 540 960\nwait 3\ntap 540 960\nwait 5\nclick Bubble\nwait 1\n" +
            "ls InGameUIController/PetNameText\n", f, server);
        Assert.Contains("PetNameText \"Foxy\"", signIn);
        string b = Player(server, "Bravo");
        string output = HostRun.Run(OpenSearch + "click FacebookButton\nwait 2\nls Friends(Clone)/PanelSearch\n" +
            "click FacebookFriendPrefab(Clone)\nclick InviteButton\nwait 2\nls MessageBox\n", b, server);

        // The Facebook search lists only the other Facebook player, with that player's pet.
        string found = Step(output, "ls Friends(Clone)/PanelSearch");
        Assert.Contains("FacebookFriendPrefab(Clone) [button]", found);
        Assert.Contains("PetName \"Foxy\"", found);
        Assert.Contains("Message \"Invitation sent.\"", Step(output, "ls MessageBox"));
    }

    [Fact]
    public void InvitedPlayerSeesTheRequestAndAnswersIt()
    {
        string server = HostRun.NewDataFolder();
        string a = Player(server, "Alpha");
        string b = Player(server, "Bravo");
        // Bravo's owner invites first, while only Alpha's owner can be found.
        HostRun.Run(OpenSearch + "type SearchField guest\nclick SearchButton\nwait 2\n" +
            "click PelnerixFriendPrefab(Clone)\nclick InviteButton\nwait 2\n", b, server);
        // Charlie's owner is created after Bravo's invitation, so the search it runs lists both
        // Alpha's and Bravo's owners.
        string c = Player(server, "Charlie");
        // Charlie's search lists Alpha's owner first (the oldest account).
        string invited = HostRun.Run(OpenSearch + "type SearchField guest\nclick SearchButton\nwait 2\n" +
            "ls PelnerixFriendPrefab(Clone)\nclick PelnerixFriendPrefab(Clone)\nclick InviteButton\nwait 2\nls MessageBox\n", c, server);
        Assert.Contains("PetName \"Alpha\"", Step(invited, "ls PelnerixFriendPrefab(Clone)"));
        Assert.Contains("Invitation sent.", Step(invited, "ls MessageBox"));

        // Run as Alpha's owner with two requests waiting. "#1" refuses the second row, Charlie's,
        // and the remaining first row, Bravo's, is then accepted.
        string output = HostRun.Run("ls InGameUIController/FriendsButton\nclick FriendsButton\nwait 1\n" +
            "ls Friends(Clone)/BtnWaiting\nclick BtnWaiting\nls Friends(Clone)/PanelWaiting\n" +
            "click RequestPrefab(Clone)#1\nclick RefuseButton\nwait 2\nls MessageBox\nclick OK\nls Friends(Clone)/PanelWaiting\n" +
            "click RequestPrefab(Clone)\nclick AcceptButton\nwait 2\nls MessageBox\nclick OK\nls Friends(Clone)/PanelWaiting\n" +
            "click BtnFriends\nwait 2\nls Friends(Clone)/PanelFriends\n", a, server);

        // Both the HUD badge and the waiting tab count the two requests.
        Assert.Contains("CountText \"2\"", Step(output, "ls InGameUIController/FriendsButton"));
        Assert.Contains("CountText \"2\"", Step(output, "ls Friends(Clone)/BtnWaiting"));
        string waiting = Step(output, "ls Friends(Clone)/PanelWaiting", 0);
        Assert.Contains("PetName \"Bravo\"", waiting);
        Assert.Contains("PetName \"Charlie\"", waiting);

        Assert.Contains("Message \"Request refused.\"", Step(output, "ls MessageBox", 0));
        string refused = Step(output, "ls Friends(Clone)/PanelWaiting", 1);
        Assert.Contains("Bravo", refused);
        // Only the refused request leaves the list; Bravo's is still waiting.
        Assert.DoesNotContain("Charlie", refused);

        Assert.Contains("Message \"You are now friends.\"", Step(output, "ls MessageBox", 1));
        string accepted = Step(output, "ls Friends(Clone)/PanelWaiting", 2);
        Assert.DoesNotContain("RequestPrefab(Clone)", accepted);
        Assert.Contains("NoRequestPanel", accepted);

        string friendsOfA = Step(output, "ls Friends(Clone)/PanelFriends");
        Assert.Contains("PetName \"Bravo\"", friendsOfA);
        // The refused player never becomes a friend.
        Assert.DoesNotContain("Charlie", friendsOfA);

        // Bravo's owner sees Alpha's among friends and in the duel list; a new invitation is refused.
        string other = HostRun.Run("click FriendsButton\nwait 2\nls Friends(Clone)/PanelFriends\nkey Escape\nwait 1\n" +
            "click VersusButton\nwait 3\nls Versus(Clone)/PanelCreate/FriendPanel\nkey Escape\nwait 1\n" +
            OpenSearch + "type SearchField guest\nclick SearchButton\nwait 2\n" +
            "click PelnerixFriendPrefab(Clone)\nclick InviteButton\nwait 2\nls MessageBox\n", b, server);
        Assert.Contains("PetName \"Alpha\"", Step(other, "ls Friends(Clone)/PanelFriends"));
        Assert.Contains("PetName \"Alpha\"", Step(other, "ls Versus(Clone)/PanelCreate/FriendPanel"));
        Assert.Contains("Message \"Invitation refused: ALREADY_FRIENDS\"", Step(other, "ls MessageBox"));
    }

    [Fact]
    public void VisitsRankFriendsPetsAndTheLadderThenBackToMain()
    {
        string server = HostRun.NewDataFolder();
        string a = Player(server, "Alpha");
        string b = Player(server, "Bravo");
        // Bravo's owner invites and Alpha's owner accepts, so the visit run on Alpha's folder sees
        // Bravo as its one friend.
        MakeFriends(server, b, a);
        string output = HostRun.Run("click VisitButton\nwait 4\nls VisitMenuController\nclick BtnLadder\nwait 1\n" +
            "ls VisitMenuController\nkey Escape\nwait 4\nls\n", a, server);

        string friends = Step(output, "ls VisitMenuController", 0);
        Assert.Contains("scene: Scenes/FriendVisit1", friends);
        Assert.Contains("BtnFriends [button, not interactable]", friends);
        Assert.DoesNotContain("PanelLadder", friends);
        // Both pets with their likes and ranks (equal likes: by nickname, the older account first);
        // the one friend always gets creeps (2 to 4), the player's own row none.
        string[] rows = friends.Split("FriendPrefab(Clone)");
        Assert.Equal(3, rows.Length);
        Assert.Contains("PetName \"Alpha\"", rows[1]);
        Assert.Contains("RankTxt \"#1\"", rows[1]);
        Assert.DoesNotContain("CreepsTxt", rows[1]);
        Assert.Contains("PetName \"Bravo\"", rows[2]);
        Assert.Contains("RankTxt \"#2\"", rows[2]);
        Assert.Contains("LikesTxt \"0\"", rows[2]);
        // The creeps text is "+2", "+3" or "+4".
        Assert.Matches("CreepsTxt \"\\+[234]\"", rows[2]);
        Assert.Contains("MyPet [button]", friends);

        string ladder = Step(output, "ls VisitMenuController", 1);
        Assert.Contains("BtnLadder [button, not interactable]", ladder);
        Assert.DoesNotContain("PanelFriends", ladder);
        string[] ladderRows = ladder.Split("FriendPrefab(Clone)");
        Assert.Equal(3, ladderRows.Length);
        Assert.Contains("RankTxt \"#1\"", ladderRows[1]);
        Assert.Contains("RankTxt \"#2\"", ladderRows[2]);

        // Escape leaves the visit scene; the bare ls shows main again.
        Assert.Contains("scene: Scenes/main", Step(output, "ls"));
    }

    [Fact]
    public void VisitingAFriendsPetLikesItAndGrantsTheCreeps()
    {
        string server = HostRun.NewDataFolder();
        string a = Player(server, "Alpha");
        string b = Player(server, "Bravo");
        MakeFriends(server, b, a);
        // "#1" picks the second row, Bravo's pet, whose creeps offer is read before visiting. The
        // like is then given and NextButton returns to main.
        string output = HostRun.Run("click VisitButton\nwait 4\nls FriendPrefab(Clone)#1\nclick FriendPrefab(Clone)#1\n" +
            "click VisitButton\nwait 4\nls FriendVisitController\nclick LikeButton\nwait 2\nls FriendVisitController\n" +
            "click NextButton\nwait 4\nls\n", a, server);

        string row = Step(output, "ls FriendPrefab(Clone)#1");
        Assert.Contains("PetName \"Bravo\"", row);
        // The offered creeps are parsed from the row so they can be compared with what the server
        // credits.
        int creeps = int.Parse(System.Text.RegularExpressions.Regex.Match(row, "CreepsTxt \"\\+([0-9]+)\"").Groups[1].Value);

        string visit = Step(output, "ls FriendVisitController", 0);
        Assert.Contains("scene: Scenes/FriendVisit2", visit);
        Assert.Contains("PetName \"Bravo\"", visit);
        Assert.Contains("LikesTxt \"0\"", visit);
        Assert.Contains("LikeButton [button]", visit);
        string liked = Step(output, "ls FriendVisitController", 1);
        Assert.Contains("LikesTxt \"1\"", liked);
        Assert.Contains("LikeButton [button, not interactable]", liked);
        Assert.Contains("scene: Scenes/main", Step(output, "ls"));

        // On the server: the pet's likes, the visitor's creeps.
        Assert.Equal(1, (int)StoredPet(server, "Bravo")["Likes"]);
        string visitor = (string)StoredPet(server, "Alpha")["Account"];
        // Accounts are keyed by account id; the visitor's Visit block holds the credited creeps.
        Assert.Equal(creeps, (int)Store(server)["Accounts"][visitor]["Visit"]["Creeps"]);

        // A random visit shows the other pet, liked already today; the ladder now ranks it first.
        string again = HostRun.Run("click VisitButton\nwait 4\nclick BtnLadder\nwait 1\nls PanelLadder\n" +
            "click BtnTinder\nwait 4\nls FriendVisitController\n", a, server);
        string[] ladderRows = Step(again, "ls PanelLadder").Split("FriendPrefab(Clone)");
        Assert.Contains("PetName \"Bravo\"", ladderRows[1]);
        Assert.Contains("LikesTxt \"1\"", ladderRows[1]);
        Assert.Contains("PetName \"Alpha\"", ladderRows[2]);
        string random = Step(again, "ls FriendVisitController");
        Assert.Contains("PetName \"Bravo\"", random);
        Assert.Contains("LikesTxt \"1\"", random);
        Assert.Contains("LikeButton [button, not interactable]", random);
    }

    [Fact]
    public void NoCreepsAreHandedOutBeyondTheDailyTen()
    {
        string server = HostRun.NewDataFolder();
        string b = Player(server, "Bravo");
        string a = Player(server, "Alpha");
        // Bravo's owner is created first, so Alpha's owner is the later account; Alpha's owner
        // invites and Bravo's accepts.
        MakeFriends(server, a, b);
        // Alpha's owner (the last account) has 9 of the 10 creeps of the day: 1 left, less than the 2 a visit gives.
        ServerSeed.Change(server, (data, account) =>
            account["Visit"] = new JObject { ["Creeps"] = 9, ["CreepsDate"] = ServerSeed.Date(DateTime.Now) });
        string output = HostRun.Run("click VisitButton\nwait 4\nls VisitMenuController/PanelFriends\n", a, server);
        string friends = Step(output, "ls VisitMenuController/PanelFriends");
        Assert.Contains("PetName \"Bravo\"", friends);
        // One creep left is less than any offer, so the friend's row shows no creeps text at all.
        Assert.DoesNotContain("CreepsTxt", friends);
    }

    /// <summary>Adds duel records to the store, as the other player's round would have (list: "VersusRequests" or "VersusResults").</summary>
    private static void AddToStore(string server, string list, params JObject[] records)
    {
        // The whole store is read, extended and written back. The named list must already be an
        // array in it.
        JObject data = Store(server);
        foreach (JObject record in records)
        {
            ((JArray)data[list]).Add(record);
        }
        File.WriteAllText(Path.Combine(server, "server.json"), data.ToString());
    }

    [Fact]
    public void VersusDialogListsGamesAndFriendsAndStartsAVersusRound()
    {
        string server = HostRun.NewDataFolder();
        string a = Player(server, "Alpha");
        string b = Player(server, "Bravo");
        MakeFriends(server, b, a);
        // The first open is closed with Escape so the bare ls can check the dialog is gone. The
        // reopened dialog is then walked through its tabs and a round is started.
        string output = HostRun.Run("click VersusButton\nwait 3\nkey Escape\nwait 1\nls\nclick VersusButton\nwait 3\n" +
            "ls Versus(Clone)\nclick BtnWaiting\nwait 1\nls Versus(Clone)\nclick BtnResults\nwait 1\nls Versus(Clone)\n" +
            "click BtnCreate\nwait 3\nclick GameButtonPrefab(Clone)\nclick FriendPrefab(Clone)\nclick CreateVersusButton\nwait 5\nls WamGameHandler\n", a, server);

        Assert.DoesNotContain("Versus(Clone)", Step(output, "ls"));
        string create = Step(output, "ls Versus(Clone)", 0);
        Assert.Contains("BtnCreate [button, not interactable]", create);
        // Eight pieces means seven game buttons.
        Assert.Equal(8, create.Split("GameButtonPrefab(Clone) [button]").Length);
        Assert.Contains("Name \"Whac-a-mole\"", create);
        Assert.Contains("PetName \"Bravo\"", create);
        // "-" means no domination yet between the two players at that game.
        Assert.Contains("DominationScore \"-\"", create);
        Assert.Contains("PanelWaiting", Step(output, "ls Versus(Clone)", 1));
        Assert.Contains("PanelResults", Step(output, "ls Versus(Clone)", 2));
        // The chosen game starts in versus mode against the chosen friend.
        Assert.Contains("scene: Scenes/MiniGames/WhacAMole", Step(output, "ls WamGameHandler"));
        // No exception was printed anywhere in the run.
        Assert.DoesNotContain("[exception]", output);
    }

    [Fact]
    public void ReceivedChallengesAreListedRefusedOrPlayed()
    {
        string server = HostRun.NewDataFolder();
        string a = Player(server, "Alpha");
        string b = Player(server, "Bravo");
        MakeFriends(server, b, a);
        string alpha = (string)StoredPet(server, "Alpha")["Account"];
        string bravo = (string)StoredPet(server, "Bravo")["Account"];
        // Two challenges from Bravo's owner to Alpha's at game 0, R1 with score 42 listed before
        // R2 with 7.
        AddToStore(server, "VersusRequests",
            new JObject { ["Uid"] = "R1", ["AccountFrom"] = bravo, ["AccountTo"] = alpha, ["GameId"] = 0, ["Score"] = 42, ["Gold"] = 10 },
            new JObject { ["Uid"] = "R2", ["AccountFrom"] = bravo, ["AccountTo"] = alpha, ["GameId"] = 0, ["Score"] = 7, ["Gold"] = 3 });
        string output = HostRun.Run("ls InGameUIController/VersusButton\nclick VersusButton\nwait 3\nclick BtnWaiting\nwait 2\n" +
            "ls Versus(Clone)/PanelWaiting\nclick RequestPrefab(Clone)\nclick RefuseButton\nwait 2\nls Versus(Clone)/PanelWaiting\n" +
            "click RequestPrefab(Clone)\nclick RequestPrefab(Clone)/PlayButton\nwait 5\nls WamGameHandler\n", a, server);

        Assert.Contains("CountText \"2\"", Step(output, "ls InGameUIController/VersusButton"));
        string waiting = Step(output, "ls Versus(Clone)/PanelWaiting", 0);
        // Three pieces mean two request rows.
        Assert.Equal(3, waiting.Split("RequestPrefab(Clone) [button]").Length);
        Assert.Contains("PetName \"Bravo\"", waiting);
        Assert.Contains("Score \"42\"", waiting);
        Assert.Contains("Score \"7\"", waiting);
        // Refusing the first row removes R1, the 42.
        string refused = Step(output, "ls Versus(Clone)/PanelWaiting", 1);
        Assert.DoesNotContain("Score \"42\"", refused);
        Assert.Contains("Score \"7\"", refused);
        Assert.Contains("scene: Scenes/MiniGames/WhacAMole", Step(output, "ls WamGameHandler"));
        // Only R2 is left. It was opened and played but, with the round still running, not
        // answered.
        Assert.Equal(new[] { "R2" }, Store(server)["VersusRequests"].Select(r => (string)r["Uid"]).ToArray());
    }

    [Fact]
    public void OpeningADuelResultCreditsItsGoldOnce()
    {
        string server = HostRun.NewDataFolder();
        string a = Player(server, "Alpha");
        string b = Player(server, "Bravo");
        MakeFriends(server, b, a);
        string alpha = (string)StoredPet(server, "Alpha")["Account"];
        string bravo = (string)StoredPet(server, "Bravo")["Account"];
        // One result record per owner of the same duel, told apart by AccountFor: Alpha's owner
        // won 50 to 20 with a domination.
        foreach (string owner in new[] { alpha, bravo })
        {
            AddToStore(server, "VersusResults", new JObject
            {
                ["Uid"] = "V" + owner, ["AccountFor"] = owner, ["AccountFrom"] = alpha, ["AccountTo"] = bravo,
                ["ScoreFrom"] = 50, ["ScoreTo"] = 20, ["GameId"] = 0, ["Domination"] = true
            });
        }
        // Prints the money, opens the results, opens the result, lists again, returns to print the
        // money, then reopens the results.
        const string open = "ls pnl_money\nclick VersusButton\nwait 3\nclick BtnResults\nwait 2\nls Versus(Clone)/PanelResults\n" +
            "click ResultPrefab(Clone)\nclick ResultButton\nwait 3\nls Versus(Clone)/PanelResults\nkey Escape\nwait 1\nls pnl_money\n" +
            "click VersusButton\nwait 3\nclick BtnResults\nwait 2\nls Versus(Clone)/PanelResults\n";
        // Both players open their own copy of the same result.
        string winner = HostRun.Run(open, a, server);
        string loser = HostRun.Run(open, b, server);

        foreach (string output in new[] { winner, loser })
        {
            Assert.Contains("ResultPrefab(Clone) [button]", Step(output, "ls Versus(Clone)/PanelResults", 0));
            string gain = Step(output, "ls Versus(Clone)/PanelResults", 1);
            Assert.Contains("WinnerScore \"50\"", gain);
            Assert.Contains("LoserPetname \"Bravo\"", gain);
            Assert.Contains("LoserScore \"20\"", gain);
            Assert.Contains("DominationElements[0]", gain);
            // Opened once: gone from the list, and from the server.
            string again = Step(output, "ls Versus(Clone)/PanelResults", 2);
            Assert.DoesNotContain("ResultPrefab(Clone)", again);
            Assert.Contains("NoResultPanel", again);
        }
        Assert.Contains("KamaText \"100\"", Step(winner, "ls pnl_money", 0));
        // The winner goes from 100 to 200, 100 more for the win.
        Assert.Contains("KamaText \"200\"", Step(winner, "ls pnl_money", 1));
        Assert.Contains("KamaText \"100\"", Step(loser, "ls pnl_money", 0));
        // The loser goes from 100 to 125, 25 for taking part.
        Assert.Contains("KamaText \"125\"", Step(loser, "ls pnl_money", 1));
        // Both records were removed once opened.
        Assert.Empty(Store(server)["VersusResults"]);
    }

    [Fact]
    public void AChallengePlayedAgainstAFriendReachesTheirWaitingTabWithTheScore()
    {
        string server = HostRun.NewDataFolder();
        string a = Player(server, "Alpha");
        string b = Player(server, "Bravo");
        MakeFriends(server, b, a);
        // Starts a versus round against the friend, taps moles 30 times, then waits 40 s for the
        // round to end before closing the end dialog.
        string output = HostRun.Run("click VersusButton\nwait 3\nclick GameButtonPrefab(Clone)\nclick FriendPrefab(Clone)\n" +
            "click CreateVersusButton\nwait 5\ntap 540 960\nwait 1\n" + MiniGameTests.WhacAMoleTaps(30) +
            "wait 40\nls\nclick CloseButton\nwait 3\nls\n", a, server);

        // The round ends (no retry in a versus round) in the end dialog: the score, no gold for a challenge.
        string end = Step(output, "ls", 0);
        Assert.Contains("MiniGameEndDialog(Clone)", end);
        Assert.DoesNotContain("RelaunchPrefab(Clone)", end);
        Assert.Contains("KamasGainText \"0 K\"", end);
        // The score is taken from the end dialog and then checked against the stored request and
        // the friend's waiting tab.
        long score = long.Parse(System.Text.RegularExpressions.Regex.Match(end, "ScoreText \"(\\d+)\"").Groups[1].Value);
        Assert.True(score > 0, end);
        Assert.Contains("scene: Scenes/main", Step(output, "ls", 1));

        // The challenge is on the server, from Alpha's owner to Bravo's, at whac-a-mole with that score.
        JObject request = (JObject)Store(server)["VersusRequests"].Single();
        Assert.Equal((string)StoredPet(server, "Alpha")["Account"], (string)request["AccountFrom"]);
        Assert.Equal((string)StoredPet(server, "Bravo")["Account"], (string)request["AccountTo"]);
        Assert.Equal(0, (int)request["GameId"]);
        Assert.Equal(score, (long)request["Score"]);

        // Bravo's owner sees it: the badge, and the waiting tab with Alpha and the score to beat.
        string other = HostRun.Run("ls InGameUIController/VersusButton\nclick VersusButton\nwait 3\nclick BtnWaiting\nwait 2\n" +
            "ls Versus(Clone)/PanelWaiting\n", b, server);
        Assert.Contains("CountText \"1\"", Step(other, "ls InGameUIController/VersusButton"));
        string waiting = Step(other, "ls Versus(Clone)/PanelWaiting");
        Assert.Contains("RequestPrefab(Clone) [button]", waiting);
        Assert.Contains("PetName \"Alpha\"", waiting);
        Assert.Contains("Score \"" + score + "\"", waiting);
    }

    [Fact]
    public void AnsweringAChallengeGivesBothTheResultTheGoldOnceAndTheDomination()
    {
        string server = HostRun.NewDataFolder();
        string a = Player(server, "Alpha");
        string b = Player(server, "Bravo");
        MakeFriends(server, b, a);
        string alpha = (string)StoredPet(server, "Alpha")["Account"];
        string bravo = (string)StoredPet(server, "Bravo")["Account"];
        AddToStore(server, "VersusRequests",
            new JObject { ["Uid"] = "R1", ["AccountFrom"] = bravo, ["AccountTo"] = alpha, ["GameId"] = 0, ["Score"] = 10, ["Gold"] = 1 });
        // Alpha's owner plays it without hitting a mole: 0 does not beat 10.
        string output = HostRun.Run("click VersusButton\nwait 3\nclick BtnWaiting\nwait 2\nclick RequestPrefab(Clone)\n" +
            "click RequestPrefab(Clone)/PlayButton\nwait 5\ntap 540 960\nwait 40\nls\nclick CloseButton\nwait 3\n" +
            "click VersusButton\nwait 3\nclick BtnWaiting\nwait 2\nls Versus(Clone)/PanelWaiting\n" +
            "click BtnResults\nwait 2\nls Versus(Clone)/PanelResults\nclick ResultPrefab(Clone)\nclick ResultButton\nwait 3\n" +
            "ls Versus(Clone)/PanelResults\nkey Escape\nwait 1\nls pnl_money\n", a, server);

        string end = Step(output, "ls");
        Assert.Contains("MiniGameEndDialog(Clone)", end);
        Assert.Contains("DefeatPanel", end);
        Assert.DoesNotContain("VictoryPanel", end);
        // The score is printed as eight digits.
        Assert.Contains("ScoreText \"00000000\"", end);
        // The request is answered: gone from the tab.
        string waiting = Step(output, "ls Versus(Clone)/PanelWaiting");
        Assert.DoesNotContain("RequestPrefab(Clone)", waiting);
        Assert.Contains("NoRequestPanel", waiting);
        string results = Step(output, "ls Versus(Clone)/PanelResults", 0);
        Assert.Contains("PetName \"Bravo\"", results);
        Assert.DoesNotContain("MedalWin", results);
        string gain = Step(output, "ls Versus(Clone)/PanelResults", 1);
        Assert.Contains("WinnerScore \"10\"", gain);
        Assert.Contains("LoserPetname \"Alpha\"", gain);
        Assert.Contains("LoserScore \"0\"", gain);
        // Alpha's owner lost and goes from 100 to 125.
        Assert.Contains("KamaText \"125\"", Step(output, "ls pnl_money"));

        // The server: no request left, Bravo's owner dominates the pair at whac-a-mole with 10.
        JObject data = Store(server);
        Assert.Empty(data["VersusRequests"]);
        // Exactly one domination, held by Bravo's owner over Alpha's.
        JObject domination = (JObject)data["Dominations"].Single();
        Assert.Equal(bravo, (string)domination["AccountWin"]);
        Assert.Equal(alpha, (string)domination["AccountLose"]);

        // The challenger sees the win: the medal and score on the create tab, the result row, +100 once.
        string other = HostRun.Run("click VersusButton\nwait 3\nclick GameButtonPrefab(Clone)\nwait 2\n" +
            "ls Versus(Clone)/PanelCreate/FriendPanel\nclick BtnResults\nwait 2\nls Versus(Clone)/PanelResults\n" +
            "click ResultPrefab(Clone)\nclick ResultButton\nwait 3\nkey Escape\nwait 1\nls pnl_money\n", b, server);
        string friend = Step(other, "ls Versus(Clone)/PanelCreate/FriendPanel");
        Assert.Contains("PetName \"Alpha\"", friend);
        Assert.Contains("Medal image \"MedalWin\"", friend);
        Assert.Contains("DominationScore \"10\"", friend);
        string won = Step(other, "ls Versus(Clone)/PanelResults");
        Assert.Contains("PetName \"Alpha\"", won);
        Assert.Contains("Medal image \"MedalWin\"", won);
        // Bravo's owner won and goes from 100 to 200.
        Assert.Contains("KamaText \"200\"", Step(other, "ls pnl_money"));
        // With both results opened, none remain on the server.
        Assert.Empty(Store(server)["VersusResults"]);
    }
}

/// <summary>A friend row of the versus create tab, in the game of this test process.</summary>
[Collection("InProcessGame")]
public class VersusRowTests
{
    [Fact]
    public void AGameChosenWhileTheRowLoadsIsTheOneItShows()
    {
        // The lock keeps the tests that share the in-process game from running at the same time.
        lock (InProcess.Lock)
        {
            string folder = InProcess.Start();
            // The player dominates F1 at the second game (once the game's own request has let go of the store).
            int second = MiniGameLibrary.Instance.MiniGameList.MiniGameInfosList[1].Id;
            string file = Path.Combine(folder, "server.json");
            // Retries every 50 ms while the file is in use by the game's own request. From attempt
            // 100 the filter no longer matches and the IOException escapes, so the wait is about
            // five seconds at most.
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    JObject data = JObject.Parse(File.ReadAllText(file));
                    ((JArray)data["Dominations"]).Add(new JObject { ["Game"] = second, ["AccountWin"] = User.Instance.Uid, ["AccountLose"] = "F1", ["Score"] = 42 });
                    File.WriteAllText(file, data.ToString());
                    break;
                }
                catch (IOException) when (attempt < 100)
                {
                    System.Threading.Thread.Sleep(50);
                }
            }

            // A bare object carrying the row component, outside any dialog.
            var row = new UnityEngine.GameObject("VersusRow").AddComponent<VersusCreateFriend>();
            bool loaded = false;
            // The callback only records that the row finished loading.
            row.InitWith(new Com.Pelnerix.Dofuspets.Swagger.Model.Friend { Account = "F1", NickName = "Fox", Pelnerix = 1 }, () => loaded = true);
            try
            {
                // The game is changed right after InitWith, while the row's own requests are still
                // running, which is the case under test.
                row.ChangeCurrentGame(second);
                // (The row loads avatar, pet, then dominations, each a request of its own.)
                for (int i = 0; i < 20 && !loaded; i++)
                    InProcess.Run("wait 0.5");
                Assert.True(loaded);
                // 42 is the score of the domination seeded for the second game, so the row shows
                // the game chosen last.
                Assert.Equal("42", row.DominationScore.text);
            }
            finally
            {
                // Destroying the row in finally keeps it out of the shared game even when an
                // assertion fails.
                UnityEngine.Object.Destroy(row.gameObject);
            }
        }
    }
}
