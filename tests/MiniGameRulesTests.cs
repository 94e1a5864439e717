using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Issues 16-19: single rules of infinite jump and arkanoid, played through the host from main's
/// mini-game menu (beside the whole rounds of MiniGames2Tests).
/// </summary>
public class MiniGameRulesTests
{
    /// <summary>A player with a new pet (PetWorld), in the started round of game btn_game<paramref name="game"/>.</summary>
    private static MiniGameTests.Session Round(int game)
    {
        var host = new MiniGameTests.Session(PetWorld.With());
        host.Do("network on\nclick PlayButton\nclick btn_game" + game + "\nclick PlayButton\ntap 540 960\nwait 1.5\n");
        return host;
    }

    private static bool Ended(string all)
    {
        return all.Contains("RelaunchPrefab(Clone)") || all.Contains("MiniGameEndDialog(Clone)");
    }

    [Fact]
    public void ArkanoidBricksScoreByComboAndTheLastBallFallingOffersTheRetryWithANewBall()
    {
        using (var host = Round(6))
        {
            // Served, with the racket kept in the far left corner: bricks go, each scoring 10 x the combo
            // (the strikes since the racket), until the only ball falls: that loses the round at once.
            host.Do("tap 540 960\n");
            string all = null;
            for (int i = 0; i < 30 && (all == null || !Ended(all)); i++)
            {
                all = host.Do("hold 30 300 2\nls\n");
            }

            Assert.Contains("RelaunchPrefab(Clone)", all);
            Assert.DoesNotMatch("\n *Ball\\b", all);
            int left = MiniGameTests.Number(all, "BlocsLabel \"(\\d+) / 18\"");
            int score = MiniGameTests.Number(all, "ScoreLabel \"(\\d+)\"");
            Assert.True(left < 18, "no brick struck");
            Assert.Equal(left, Regex.Matches(all, "\n *Bloc\\d").Count);
            Assert.Equal(0, score % 10);
            Assert.True(score >= 10 * (18 - left), score + " for " + (18 - left) + " bricks");

            // A paid retry (then a touch to go on) brings a new ball; the bricks stay as they were.
            string again = host.Do("click GemsButton\ntap 540 960\nls\n");
            Assert.Contains("BlocsLabel \"" + left + " / 18\"", again);
            Assert.Matches("\n *Ball\\b", again);
            Assert.DoesNotContain("RelaunchPrefab(Clone)", again);
        }
    }

    [Fact]
    public void InfiniteJumpEachFallCostsOneLifeAndRebornsThePetUntilTheLast()
    {
        using (var host = Round(3))
        {
            // Held to one side the pet misses platforms and falls: each fall takes one life (of 3) and
            // puts it back in view, jumping; the third fall loses the round (the retry offer follows).
            var counts = new List<int> { 3 };
            string all = null;
            for (int i = 0; i < 60 && (all == null || !Ended(all)); i++)
            {
                all = host.Do("hold 50 960 1\nls\n");
                int lives = Regex.Matches(all, "\n *LifeUI\\[").Count;
                if (!Ended(all) && lives != counts[counts.Count - 1])
                {
                    Assert.Equal(counts[counts.Count - 1] - 1, lives);
                    Assert.True(lives == 0 || Regex.IsMatch(all, "\n *InfiniteJumpPet\\b"), all);
                    counts.Add(lives);
                }
            }

            Assert.True(Ended(all), "the round did not end");
            Assert.Contains("RelaunchPrefab(Clone)", all);
            Assert.Equal("3,2,1,0", string.Join(",", counts));
        }
    }
}
