using System;
using System.Collections;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// Issues 16-19: infinite jump, invader, shooter and arkanoid, each launched from main's mini-game menu
/// through the host and played to its end (the retry offer, then the end dialog).
/// </summary>
public class MiniGames2Tests
{
    /// <summary>A player with a new pet (PetWorld), in the round of game btn_game<paramref name="game"/>, started.</summary>
    private static MiniGameTests.Session Round(int game, out string intro)
    {
        var host = new MiniGameTests.Session(PetWorld.With());
        intro = host.Do("network on\nclick PlayButton\nclick btn_game" + game + "\nclick PlayButton\nls CommonMiniGameHandler\n");
        host.Do("tap 540 960\nwait 1.5\n");
        return host;
    }

    private static float X(string pos)
    {
        Match m = Regex.Match(pos, "pos (-?[0-9.]+) (-?[0-9.]+)");
        Assert.True(m.Success, pos);
        return float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
    }

    private static float Y(string pos)
    {
        Match m = Regex.Match(pos, "pos (-?[0-9.]+) (-?[0-9.]+)");
        Assert.True(m.Success, pos);
        return float.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture);
    }

    /// <summary>How many listed objects have a name starting with that pattern.</summary>
    private static int Count(string listing, string pattern)
    {
        return Regex.Matches(listing, "\n *" + pattern).Count;
    }

    /// <summary>
    /// Plays <paramref name="commands"/> again and again until the round is over; each time hands the
    /// listing of <paramref name="path"/> (taken before the end) to <paramref name="seen"/>. Returns the
    /// whole listing at the end (also handed to <paramref name="seen"/>).
    /// </summary>
    private static string PlayToEnd(MiniGameTests.Session host, string commands, string path, Action<string> seen, int rounds = 40)
    {
        for (int i = 0; i < rounds; i++)
        {
            string all = host.Do(commands + "ls\n");
            if (all.Contains("RelaunchPrefab(Clone)") || all.Contains("MiniGameEndDialog(Clone)"))
            {
                seen(all);
                return all;
            }

            seen(host.Do("ls " + path + "\n"));
        }

        throw new Exception("the round did not end:\n" + host.Do("ls\n"));
    }

    /// <summary>
    /// A win shows the end dialog at once; a loss first offers the retry, whose Quit ends the round with
    /// the defeat dialog. Either shows the score.
    /// </summary>
    private static void ToEndDialog(MiniGameTests.Session host, string end)
    {
        if (end.Contains("RelaunchPrefab(Clone)"))
        {
            Assert.Contains("QuitButton [button]", end);
            end = host.Do("click QuitButton\nwait 3\nls MiniGameEndDialog(Clone)\n");
            Assert.Contains("DefeatPanel", end);
        }
        else
        {
            end = host.Do("wait 3\nls MiniGameEndDialog(Clone)\n");
            Assert.Contains("VictoryPanel", end);
        }

        Assert.Matches("ScoreText \"\\d+\"", end);
    }

    [Fact]
    public void InvaderFormationIsShotDownUntilTheRoundEnds()
    {
        string intro;
        using (var host = Round(4, out intro))
        {
            Assert.Contains("scene: Scenes/MiniGames/Invader", intro);
            // After the pet's 2 s slide-in the level-1 formation (18 monsters) and the blocks are placed.
            string start = host.Do("wait 2\nls InvaderGameHandler\n");
            int placed = Count(start, "MonstersPrefab\\[");
            Assert.True(placed >= 16 && placed <= 18, start);
            Assert.True(Count(start, "Bloc\\d") > 0, start);

            // A touch held left of the pet moves it left.
            Assert.Equal(0f, X(host.Do("pos InvaderPet\n")), 1);
            Assert.True(X(host.Do("hold 100 300 1\npos InvaderPet\n")) < -1.5f);

            // It fires by itself: monsters die and score; the monsters' shots take its lives (4), and
            // the last one lost offers the retry (unless the last monster dies first).
            int fewest = placed;
            string end = PlayToEnd(host, "wait 3\n", "InvaderGameHandler/MonstersSpawn", s => fewest = Math.Min(fewest, Count(s, "MonstersPrefab\\[")));
            Assert.True(fewest < placed, "no monster killed");
            Assert.DoesNotContain("InvaderPet", end);
            ToEndDialog(host, end);
        }
    }

    [Fact]
    public void ArkanoidBallBreaksBricksUntilItFalls()
    {
        string intro;
        using (var host = Round(6, out intro))
        {
            Assert.Contains("scene: Scenes/MiniGames/Arkanoid", intro);
            string start = host.Do("ls ArkanoidGameHandler\n");
            Assert.Contains("BlocsLabel \"18 / 18\"", start);
            Assert.Equal(18, Count(start, "Bloc\\d"));

            // The ball waits on the racket; a touch serves it upward; a held touch moves the racket.
            float y = Y(host.Do("pos Ball\n"));
            Assert.Equal(Y(host.Do("pos Racket\n")) + 0.4f, y, 1);
            string served = host.Do("tap 540 960\nwait 0.3\npos Ball\n");
            Assert.True(Y(served) > y + 0.5f, y + " then " + served);
            Assert.True(X(host.Do("hold 100 300 1\npos Racket\n")) < -1.5f);

            // The ball bounces off the walls and the racket; bricks go and score; when it falls the
            // round is lost. A caught magnet holds the ball on the racket until a tap, so each round taps.
            int fewest = 18, score = 0;
            string end = PlayToEnd(host, "tap 540 960\nwait 1\n", "ArkanoidGameHandler", s =>
            {
                fewest = Math.Min(fewest, MiniGameTests.Number(s, "BlocsLabel \"(\\d+) / 18\""));
                score = Math.Max(score, MiniGameTests.Number(s, "ScoreLabel \"(\\d+)\""));
                Assert.Equal(MiniGameTests.Number(s, "BlocsLabel \"(\\d+) / 18\""), Count(s, "Bloc\\d"));
            }, 120);
            Assert.True(fewest < 18 && score > 0, fewest + " bricks, score " + score);
            ToEndDialog(host, end);
        }
    }

    [Fact]
    public void InfiniteJumpPetClimbsAndLosesALifeAtEachFallUntilTheRoundEnds()
    {
        string intro;
        using (var host = Round(3, out intro))
        {
            Assert.Contains("scene: Scenes/MiniGames/InfiniteJump", intro);
            string start = host.Do("ls InfiniteJumpGameHandler\n");
            Assert.Equal(3, Count(start, "LifeUI\\["));

            // It bounces on its start platform (it does not fall through); a held touch steers it.
            float y = Y(host.Do("pos InfiniteJumpPet\n"));
            Assert.True(Y(host.Do("wait 1\npos InfiniteJumpPet\n")) > y - 1.5f);
            Assert.True(X(host.Do("hold 50 960 0.5\npos InfiniteJumpPet\n")) < -1f);

            // Thrown from side to side it climbs some platforms (the score follows the best height) and
            // misses others: each fall costs a life, the third the round (unless it reaches the goal first).
            int fewest = 3, first = MiniGameTests.Number(start, "ScoreLabel \"(\\d+)\""), best = 0;
            string end = PlayToEnd(host, "hold 50 960 0.8\nhold 1030 960 1.3\nhold 50 960 2\nhold 1030 960 0.5\n", "InfiniteJumpGameHandler", s =>
            {
                fewest = Math.Min(fewest, Count(s, "LifeUI\\["));
                best = Math.Max(best, MiniGameTests.Number(s, "ScoreLabel \"(\\d+)\""));
            }, 100);
            Assert.True(fewest < 3, "no life lost before the end");
            Assert.True(best > first, "no climb: " + first + " then " + best);
            ToEndDialog(host, end);
        }
    }

    [Fact]
    public void ShooterWavesComeDownAndAreShotUntilTheRoundEnds()
    {
        string intro;
        using (var host = Round(5, out intro))
        {
            Assert.Contains("scene: Scenes/MiniGames/Shooter", intro);
            // The first wave's first pattern comes after the wave's 2 s start; the pet's volleys kill it.
            string board = host.Do("wait 2.5\nls ShooterBoard\n");
            Assert.Matches("Monster[A-Za-z]+", board);
            Assert.True(X(host.Do("hold 100 300 1\npos ShooterPet\n")) < -1.5f);

            int score = MiniGameTests.Number(host.Do("wait 3\nls ShooterUI\n"), "ScoreText \"(\\d+)\"");
            // Swept from side to side it kills monsters (score) and runs into their shots (lives), until it
            // loses its last life or beats the boss.
            string end = PlayToEnd(host, "hold 200 300 1.5\nhold 880 300 1.5\n", "ShooterUI",
                s => score = Math.Max(score, MiniGameTests.Number(s, "ScoreText \"(\\d+)\"")));
            Assert.True(score > 0, "no monster killed");
            ToEndDialog(host, end);
        }
    }
}

/// <summary>
/// Issue 49: rules of the invader and the shooter that need a piece placed in the round; played in the
/// game of this test process.
/// </summary>
[Collection("InProcessGame")]
public class MiniGames2PlacedTests
{
    /// <summary>From main, the invader's round, started, with its formation placed and everyone's fire held.</summary>
    private static void StartInvader()
    {
        MiniGamePlacedRulesTests.StartRound(4);
        Assert.Contains("scene: Scenes/MiniGames/Invader", InProcess.Run("wait 2\nls CommonMiniGameHandler"));
        InvaderPet.Instance.BaseShootCountdown = 1000;
        InvaderPet.Instance.ResetShootTimer();
        InvaderGameHandler handler = InvaderGameHandler.Instance;
        handler.ShootCoolDownMin = handler.ShootCoolDownMax = handler.SpecialCoolDownMin = handler.SpecialCoolDownMax = 1000;
        InProcess.Run("wait 2");
    }

    /// <summary>Runs a game's own end routine through, with no achievement manager (the scene alone).</summary>
    private static void RunWithoutAchievementManager(IEnumerator end)
    {
        AchievementManager manager = AchievementManager.Instance;
        AchievementManager.Instance = null;
        try
        {
            while (end.MoveNext())
            {
            }
        }
        finally
        {
            AchievementManager.Instance = manager;
        }
    }

    [Fact]
    public void InvaderTwoShotsOnAOneLifeMonsterInOneStepKillItOnce()
    {
        lock (InProcess.Lock)
        {
            StartInvader();
            InvaderMonster monster = UnityEngine.Object.FindObjectsOfType<InvaderMonster>()[0];
            monster.LifePoint = 1;
            float score = CommonMiniGameHandler.Instance.Score;
            for (int i = 0; i < 2; i++)
            {
                GameObject bullet = InvaderPet.Instance.BulletObjectPooler.GetPooledObject();
                bullet.GetComponentInChildren<InvaderBullet>().Enemy = false;
                bullet.transform.up = Vector3.up;
                bullet.transform.position = monster.transform.position;
                bullet.SetActive(true);
            }
            InProcess.Run("wait 0.3");
            Assert.True(monster == null);
            Assert.Equal(score + monster.Score, CommonMiniGameHandler.Instance.Score);
            CommonMiniGameHandler.Instance.OnGameOver(false);
            MiniGamePlacedRulesTests.EndDialog();
        }
    }

    [Fact]
    public void InvaderAWinWithNoBlockLeftAndNoAchievementManagerStillHidesThePet()
    {
        lock (InProcess.Lock)
        {
            StartInvader();
            foreach (InvaderBloc bloc in UnityEngine.Object.FindObjectsOfType<InvaderBloc>())
                UnityEngine.Object.Destroy(bloc.gameObject);
            InProcess.Run("wait 0.1");
            Assert.Equal(0, InvaderBloc.Count);
            // The invader's own end of a won round, played with no achievement manager (the scene alone).
            RunWithoutAchievementManager(InvaderGameHandler.Instance.OnGameOver(true));
            Assert.False(InvaderPet.Instance.gameObject.activeSelf);
            CommonMiniGameHandler.Instance.OnGameOver(true);
            Assert.Contains("VictoryPanel", MiniGamePlacedRulesTests.EndDialog());
        }
    }

    [Fact]
    public void InfiniteJumpARoundEndedWithNoAchievementManagerStillShowsItsEndRoot()
    {
        lock (InProcess.Lock)
        {
            MiniGamePlacedRulesTests.StartRound(3);
            RunWithoutAchievementManager(InfiniteJumpGameHandler.Instance.OnGameOver(true));
            Assert.True(InfiniteJumpGameHandler.Instance.EndRoot.gameObject.activeInHierarchy);
            Assert.False(InfiniteJumpPet.Instance.gameObject.activeSelf);
            CommonMiniGameHandler.Instance.OnGameOver(true);
            Assert.Contains("VictoryPanel", MiniGamePlacedRulesTests.EndDialog());
        }
    }
}
