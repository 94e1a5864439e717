using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Assets.Scripts.game.miniGames.WhacAMole;
using UnityEngine;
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

/// <summary>
/// Issues 16-18, 30, 46: rules of the mini-games that need a piece placed in the round (the pet on a platform or at
/// the goal, a bullet on a monster or on the pet, a bonus taken); played in the game of this test process.
/// </summary>
[Collection("InProcessGame")]
public class MiniGamePlacedRulesTests
{
    /// <summary>From main, the round of game btn_game<paramref name="game"/>, started, with a rested pet.</summary>
    internal static void StartRound(int game)
    {
        InProcess.Start();
        if (!InProcess.Run("ls").Contains("scene: Scenes/main"))
        {
            // (Left by a failed test.)
            CommonMiniGameHandler.Instance.OnGameOver(false);
            EndDialog();
        }
        GameHandler.Instance.PetDataController.PetData.Energy = 100;
        string menu = InProcess.Run("wait 1\nclick PlayButton\nclick btn_game" + game + "\nclick PlayButton\ntap 540 960\nwait 1.5\nls CommonMiniGameHandler");
        Assert.Contains("scene: Scenes/MiniGames/", menu);
    }

    /// <summary>Ends the round (the retry offer's quit, if it is there) and closes its end dialog; back in main.</summary>
    internal static string EndDialog()
    {
        string end = InProcess.Run("wait 3\nls");
        if (end.Contains("RelaunchPrefab(Clone)"))
            end = InProcess.Run("click QuitButton\nwait 3\nls");
        Assert.True(end.Contains("MiniGameEndDialog(Clone)"), end);
        Assert.Contains("scene: Scenes/main", InProcess.Run("click CloseButton\nwait 2\nls"));
        return end;
    }

    [Fact]
    public void WhacAMoleABombOrAMissLowersTheScoreAndItsLabel()
    {
        lock (InProcess.Lock)
        {
            // (The first mole comes 3 s after the start: no miss yet.) Each costs 10 points and a life.
            StartRound(0);
            try
            {
                CommonMiniGameHandler.Instance.Score = 50;
                WamGameHandler.Instance.KillBomb();
                Assert.Contains("LblScore \"40\"", InProcess.Run("ls WamUiController"));
                WamGameHandler.Instance.MissMole(Vector3.zero);
                Assert.Contains("LblScore \"30\"", InProcess.Run("ls WamUiController"));
            }
            finally
            {
                // (Its end takes 3 s before the retry offer.)
                CommonMiniGameHandler.Instance.OnGameOver(false);
                InProcess.Run("wait 1");
                EndDialog();
            }
        }
    }

    [Fact]
    public void SnakeAShieldEndsAfterTenSecondsWithTheSnakeMovingOn()
    {
        lock (InProcess.Lock)
        {
            StartRound(2);
            // A shield bonus taken: it blinks for its last 3 s and closes at 10 s; the snake goes on moving.
            Snake snake = SnakeGameHandler.Instance.Snake;
            snake.OnInvulnerability();
            InProcess.Run("wait 8");
            var cell = (snake.Head.X, snake.Head.Y);
            InProcess.Run("wait 2.5");
            Assert.NotEqual(cell, (snake.Head.X, snake.Head.Y));
            Assert.False(snake.IsInvulnerable());
            CommonMiniGameHandler.Instance.OnGameOver(false);
            EndDialog();
        }
    }

    [Fact]
    public void ArkanoidEveryThirdBrickBrokenEarnsAKama()
    {
        lock (InProcess.Lock)
        {
            StartRound(6);
            // Seven bricks broken: two kamas for the end dialog.
            foreach (ArkanoidBloc bloc in UnityEngine.Object.FindObjectsOfType<ArkanoidBloc>().Take(7))
            {
                bloc.LifePoint = 0;
                ArkanoidGameHandler.Instance.OnBlocHit(bloc);
            }
            Assert.Equal(2, CommonMiniGameHandler.Instance.Coins);
            CommonMiniGameHandler.Instance.OnGameOver(false);
            EndDialog();
        }
    }

    [Fact]
    public void WhacAMoleASaveWithTwoGoalsStartsOnATapAndItsEndDialogShowsThem()
    {
        lock (InProcess.Lock)
        {
            // One goal saved: the menu's play tops it up to two, so no goal card shows.
            InProcess.Start();
            List<int> goals = MiniGameLibrary.Instance.GetMiniGameView(0).Save.CurrentAchievements;
            List<int> saved = goals.ToList();
            goals.RemoveRange(1, goals.Count - 1);
            bool started;
            string end;
            try
            {
                StartRound(0);
                started = CommonMiniGameHandler.Instance.GameStarted;
                // Lost and quit: the dialog shows and plays its two goals, then the close button fades in.
                CommonMiniGameHandler.Instance.OnGameOver(false);
                end = InProcess.Run("wait 4\nclick QuitButton\nwait 20\nls MiniGameEndDialog(Clone)");
                Assert.True(UnityEngine.Object.FindObjectOfType<MiniGameEndDialogController>().CloseCanvas.alpha > 0.99f);
                EndDialog();
            }
            finally
            {
                goals.Clear();
                goals.AddRange(saved);
            }
            Assert.True(started);
            Assert.Equal(2, Regex.Matches(end, "DescriptionText \"[^\"]+\"").Count);
        }
    }

    [Fact]
    public void WhacAMoleTheEndOfTheRoundShowsItsEndPanel()
    {
        lock (InProcess.Lock)
        {
            // Lost: 3 s later the game's canvas goes and its end panel shows the defeat (before the retry offer).
            StartRound(0);
            CommonMiniGameHandler.Instance.OnGameOver(false);
            InProcess.Run("wait 3.5");
            EndGameRoot panel = WamGameHandler.Instance.EndPanel;
            Assert.True(panel.gameObject.activeInHierarchy);
            Assert.True(panel.Defeat.activeSelf && !panel.Victory.activeSelf);
            EndDialog();
        }
    }

    [Fact]
    public void WhacAMoleOneTapOnAShieldedMoleOnlyBreaksItsShield()
    {
        lock (InProcess.Lock)
        {
            // (The first mole of the round comes 3 s after its start.) A shielded mole in the middle hole.
            StartRound(0);
            try
            {
                Hole hole = WamGameHandler.Instance.Board.Holes[4];
                hole.SpawnMole(MoleType.Shield, 5f);
                float score = CommonMiniGameHandler.Instance.Score;
                InProcess.Run("wait 0.3\ntap 540 960\nwait 0.6");
                Assert.Equal(score, CommonMiniGameHandler.Instance.Score);
                Assert.Equal(MoleState.Spawned, hole.MyMole.State);
                InProcess.Run("tap 540 960\nwait 0.6");
                Assert.Equal(score + 50, CommonMiniGameHandler.Instance.Score);
            }
            finally
            {
                CommonMiniGameHandler.Instance.OnGameOver(false);
                InProcess.Run("wait 1");
                EndDialog();
            }
        }
    }

    [Fact]
    public void Match3EachPressDragsFromWhereItStarts()
    {
        lock (InProcess.Lock)
        {
            StartRound(1);
            try
            {
                // A piece whose swap up makes a line and whose swap right does not.
                InProcess.Run("wait 1");
                Match3Board board = Match3Board.Instance;
                Func<Match3Piece, bool> free = c => c != null && c.Movable && c.PieceType != Match3PieceType.MONSTER;
                Match3Piece piece = null;
                for (int x = 0; x < 6 && piece == null; x++)
                    for (int y = 0; y < 7 && piece == null; y++)
                    {
                        Match3Piece p = board.Get(x, y), up = board.Get(x, y + 1), right = board.Get(x + 1, y);
                        if (free(p) && free(up) && free(right) && board.IsPossibleSwap(new Match3Board.PossibleSwap { From = p, To = up })
                            && !board.IsPossibleSwap(new Match3Board.PossibleSwap { From = p, To = right }))
                            piece = p;
                    }
                Assert.NotNull(piece);
                Bounds cell = piece.GetComponent<Collider2D>().bounds;
                Vector3 min = Camera.main.WorldToScreenPoint(cell.min), max = Camera.main.WorldToScreenPoint(cell.max);
                int leftSide = (int)(min.x + (max.x - min.x) * 0.1f), rightSide = (int)(max.x - (max.x - min.x) * 0.1f);
                int middle = (int)((min.y + max.y) / 2), above = (int)(middle + (max.y - min.y) * 1.5f);
                int moves = MiniGameTests.Number(InProcess.Run("ls Match3GameHandler"), "MoveCountText \"(\\d+)\"");

                // A short drag on its left side swaps nothing; a press on its right side dragged up swaps it up.
                InProcess.Run("swipe " + leftSide + " " + middle + " " + (leftSide + 10) + " " + middle + "\nwait 0.5\n" +
                              "swipe " + rightSide + " " + middle + " " + rightSide + " " + above + "\nwait 1");
                Assert.Contains("MoveCountText \"" + (moves - 1) + "\"", InProcess.Run("ls Match3GameHandler"));
            }
            finally
            {
                // (The round's end waits for the board to settle.)
                CommonMiniGameHandler.Instance.OnGameOver(false);
                InProcess.Run("wait 5");
                EndDialog();
            }
        }
    }

    [Fact]
    public void TheLevelUpFeedbackOpensAndSelectsTheNextLevelOnly()
    {
        lock (InProcess.Lock)
        {
            // The whac-a-mole save at level 3 (index 2): the feedback opens and selects the fourth.
            InProcess.Start();
            MiniGameSave save = MiniGameLibrary.Instance.GetMiniGameView(0).Save;
            int level = save.Level;
            save.Level = 2;
            try
            {
                InProcess.Run("wait 1\nclick PlayButton\nclick btn_game0");
                LevelSelectionDialog dialog = GameObject.Find("LevelSelection").GetComponent<LevelSelectionDialog>();
                Assert.Equal(2, dialog.SelectedLevel);
                dialog.StartCoroutine(dialog.PlayLevelUpFeedback());
                InProcess.Run("wait 20");
                Assert.Equal(3, dialog.SelectedLevel);
                string levels = InProcess.Run("ls LevelSelection");
                Assert.Matches("btn_level3 \"4\".* \\[button\\]", levels);
                Assert.Matches("btn_level4 \"5\".* \\[button, not interactable\\]", levels);
            }
            finally
            {
                save.Level = level;
                Assert.Contains("scene: Scenes/main", InProcess.Run("key Escape\nwait 2\nls"));
            }
        }
    }

    [Fact]
    public void InfiniteJumpTheEndOfTheRoundShowsItsEndRoot()
    {
        lock (InProcess.Lock)
        {
            // Lost: a second later the pet goes and the end root shows the defeat (before the retry offer).
            StartRound(3);
            CommonMiniGameHandler.Instance.OnGameOver(false);
            InProcess.Run("wait 1.5");
            EndGameRoot root = InfiniteJumpGameHandler.Instance.EndRoot;
            Assert.True(root.gameObject.activeInHierarchy);
            Assert.True(root.Defeat.activeSelf && !root.Victory.activeSelf);
            EndDialog();
        }
    }

    /// <summary>Runs the round until the pet falls; returns the height it had reached.</summary>
    private static float Peak()
    {
        float y;
        do
        {
            y = InfiniteJumpPet.Instance.transform.position.y;
            InProcess.Run("wait 0.02");
        } while (InfiniteJumpPet.Instance.transform.position.y >= y);
        return y;
    }

    [Fact]
    public void InfiniteJumpThePetBouncesOnAPlatformHigherOnABigJumpAndBreaksAFragileOne()
    {
        lock (InProcess.Lock)
        {
            StartRound(3);
            try
            {
                Transform pet = InfiniteJumpPet.Instance.transform;
                // Let fall from just above onto the next whole platform above it (in view, far below the goal)
                // with no bonus or meteor over it (coins and platforms do not stop a rise): a jump of 10 u/s
                // against 20 u/s² rises 2.5 u, 1.6 times faster on a big jump (6.4 u); a fragile platform breaks
                // as it bounces.
                var rises = new Dictionary<InfinitePlatformType, float>();
                foreach (InfinitePlatformType kind in new[] { InfinitePlatformType.Normal, InfinitePlatformType.BigJump, InfinitePlatformType.Fragile })
                {
                    Peak();
                    InfiniteJumpPlatform platform = UnityEngine.Object.FindObjectsOfType<InfiniteJumpPlatform>()
                        .Where(p => p.gameObject.activeInHierarchy && p.GetComponent<BoxCollider2D>().enabled && p.Type != InfinitePlatformType.Moving
                                    && p.transform.position.y > pet.position.y)
                        .OrderBy(p => p.transform.position.y).First(p => Physics2D.OverlapAreaAll(
                            (Vector2)p.transform.position + new Vector2(-1.5f, -1f), (Vector2)p.transform.position + new Vector2(1.5f, 7.5f))
                            .All(c => c.GetComponentInParent<InfiniteJumpBonus>() == null && c.GetComponent<InfiniteJumpBoardObject>()?.Type != JumpObjectType.METEOR));
                    platform.Type = kind;
                    float top = platform.GetComponent<BoxCollider2D>().bounds.max.y;
                    pet.position = new Vector3(platform.transform.position.x, top + 0.3f, pet.position.z);
                    rises[kind] = Peak() - top;
                    Assert.Equal(kind != InfinitePlatformType.Fragile, platform.GetComponent<BoxCollider2D>().enabled);
                }
                Assert.InRange(rises[InfinitePlatformType.Normal], 2.5f, 3f);
                Assert.InRange(rises[InfinitePlatformType.BigJump], 6.2f, 6.9f);
                Assert.InRange(rises[InfinitePlatformType.Fragile], 2.5f, 3f);
            }
            finally
            {
                InfiniteJumpPet.Instance.transform.position = new Vector3(0, InfiniteJumpBoardManager.Instance.LevelLenght(), 0);
                EndDialog();
            }
        }
    }

    [Fact]
    public void InfiniteJumpReachingTheGoalWinsTheRound()
    {
        lock (InProcess.Lock)
        {
            StartRound(3);
            // The goal stands 75 + 15 u a level up; the pet put on it wins.
            GameObject goal = GameObject.Find("InfiniteJumpGoal");
            Assert.Equal(75f + 15 * CommonMiniGameHandler.Instance.Level, goal.transform.position.y, 1);
            InfiniteJumpPet.Instance.transform.position = goal.transform.position;
            string end = EndDialog();
            Assert.Contains("VictoryPanel", end);
            Assert.DoesNotContain("RelaunchPrefab", end);
        }
    }

    /// <summary>
    /// Holds the invader's fire: the pet's, the formation's and the special monster's (after the shots in
    /// flight are gone); the test places the shots.
    /// </summary>
    private static void HoldInvaderFire()
    {
        InProcess.Run("wait 2");
        InvaderPet.Instance.BaseShootCountdown = 1000;
        InvaderPet.Instance.ResetShootTimer();
        InvaderGameHandler handler = InvaderGameHandler.Instance;
        handler.ShootCoolDownMin = handler.ShootCoolDownMax = handler.SpecialCoolDownMin = handler.SpecialCoolDownMax = 1000;
        InProcess.Run("wait 2");
    }

    /// <summary>A plain bullet of the pet (going up) or of the formation (going down), fired at that point.</summary>
    private static void Shot(Vector3 at, bool enemy)
    {
        GameObjectPooler pool = enemy ? InvaderGameHandler.Instance.BulletObjectPooler : InvaderPet.Instance.BulletObjectPooler;
        GameObject bullet = pool.GetPooledObject();
        bullet.GetComponentInChildren<InvaderBullet>().Enemy = enemy;
        bullet.transform.up = enemy ? Vector3.down : Vector3.up;
        bullet.transform.position = at;
        bullet.SetActive(true);
        InProcess.Run("wait 0.3");
    }

    [Fact]
    public void InvaderThePetsShotsWoundAndKillMonstersForTheirScoreAndTheLastKillWins()
    {
        lock (InProcess.Lock)
        {
            StartRound(4);
            HoldInvaderFire();
            InvaderMonster[] monsters = UnityEngine.Object.FindObjectsOfType<InvaderMonster>();
            Assert.NotEmpty(monsters);

            // A monster of two life points: the first shot wounds it (no score), the second kills it.
            InvaderMonster first = monsters[0];
            first.LifePoint = 2;
            float score = CommonMiniGameHandler.Instance.Score;
            Shot(first.transform.position, false);
            Assert.True(first != null && first.LifePoint == 1);
            Assert.Equal(score, CommonMiniGameHandler.Instance.Score);
            Shot(first.transform.position, false);
            Assert.True(first == null);
            Assert.Equal(score + first.Score, CommonMiniGameHandler.Instance.Score);
            // A shot of the formation passes through its own.
            InvaderMonster second = monsters[1];
            Shot(second.transform.position, true);
            Assert.True(second != null);

            // Every other one shot down: the last kill wins the round.
            foreach (InvaderMonster monster in monsters.Skip(1))
            {
                for (int i = 0; i < 20 && monster != null; i++)
                    Shot(monster.transform.position, false);
                Assert.True(monster == null);
            }
            string end = EndDialog();
            Assert.Contains("VictoryPanel", end);
        }
    }

    [Fact]
    public void InvaderEachEnemyShotOnThePetCostsALifeAnd100PointsUnlessShieldedAndTheLastLoses()
    {
        lock (InProcess.Lock)
        {
            StartRound(4);
            HoldInvaderFire();
            InvaderGameHandler handler = InvaderGameHandler.Instance;
            // (Shots before the hold may have cost lives: the round goes on with all four.)
            handler.Life = 4;
            int lives = handler.Life;
            CommonMiniGameHandler.Instance.Score = 150;
            Shot(InvaderPet.Instance.transform.position, true);
            Assert.Equal(lives - 1, handler.Life);
            Assert.Equal(50, CommonMiniGameHandler.Instance.Score);

            // The shield takes one hit, then is gone.
            InvaderPet.Instance.Invincible = true;
            Shot(InvaderPet.Instance.transform.position, true);
            Assert.Equal(lives - 1, handler.Life);
            Assert.False(InvaderPet.Instance.Invincible);

            for (int life = lives - 2; life >= 0; life--)
            {
                Assert.DoesNotContain("RelaunchPrefab", InProcess.Run("ls"));
                Shot(InvaderPet.Instance.transform.position, true);
                Assert.Equal(life, handler.Life);
            }
            // (The score stops at 0.) The four life images are greyed.
            Assert.Equal(0, CommonMiniGameHandler.Instance.Score);
            Assert.Equal(4, Regex.Matches(InProcess.Run("ls InvaderUI"), "Life\\dImage[^\\n]* faded").Count);
            string end = EndDialog();
            Assert.Contains("DefeatPanel", end);
        }
    }

    /// <summary>The live monsters of the shooter's board.</summary>
    private static ShooterMonster[] ShooterMonsters()
    {
        return UnityEngine.Object.FindObjectsOfType<ShooterMonster>().Where(m => !m.IsDead).ToArray();
    }

    [Fact]
    public void ShooterWavesOfPatternsComeInOrderThenTheBossWhoseDeathWins()
    {
        lock (InProcess.Lock)
        {
            StartRound(5);
            ShooterWaveControler waves = ShooterBoard.Instance.WaveControler;
            int level = GameHandler.Instance.MiniGameLevel;
            ShooterPet.Instance.Invincible = true;
            // Every monster shot down as it comes: each wave is announced, then runs its patterns; the fifth
            // is the boss's; its death ends the waves. The wave bar's pet steps right to each wave's checkpoint.
            var seen = new List<string>();
            var bar = new List<float>();
            Transform barPet = UnityEngine.Object.FindObjectOfType<ShooterProgress>().Pet.transform;
            for (int i = 0; i < 3000 && waves.state != ShooterWaveState.END; i++)
            {
                string step = waves.WaveIndex + " " + waves.state;
                if (seen.Count == 0 || seen[seen.Count - 1] != step)
                {
                    seen.Add(step);
                    if (waves.state == ShooterWaveState.RUNNING)
                        bar.Add(barPet.localPosition.x);
                }
                foreach (ShooterMonster monster in ShooterMonsters())
                {
                    monster.IsInvulnerable = false;
                    monster.OnHit(1000);
                }
                InProcess.Run("wait 0.1");
            }
            Assert.Equal("0 BEGIN,0 RUNNING,1 BEGIN,1 RUNNING,2 BEGIN,2 RUNNING,3 BEGIN,3 RUNNING,4 BEGIN,4 RUNNING", string.Join(",", seen));
            Assert.Equal(ShooterWaveState.END, waves.state);
            Assert.Equal(5, bar.Distinct().Count());
            Assert.Equal(bar.OrderBy(x => x), bar);
            // 3 patterns a wave up to level 3, 4 up to 7, then 5; one for the boss.
            Assert.Equal(4 * (level <= 3 ? 3 : level <= 7 ? 4 : 5) + 1, waves.PatternsPlayed);
            Assert.Contains("VictoryPanel", EndDialog());
        }
    }

    [Fact]
    public void ShooterKillsInARowMultiplyTheirScoreUntilThreeSecondsPassWithoutOne()
    {
        lock (InProcess.Lock)
        {
            StartRound(5);
            // The pet holds its fire and its ground; the first pattern, come down, stands still.
            ShooterPet.Instance.enabled = false;
            ShooterPet.Instance.Invincible = true;
            for (int i = 0; i < 100 && ShooterMonsters().Length < 3; i++)
                InProcess.Run("wait 0.1");
            ShooterBoard.Instance.SetDT(0);
            ShooterMonster[] monsters = ShooterMonsters();
            Assert.True(monsters.Length >= 3);

            float score = CommonMiniGameHandler.Instance.Score;
            for (int combo = 1; combo <= 2; combo++)
            {
                monsters[combo - 1].OnHit(1000);
                Assert.Equal(combo, ShooterGameHandler.Instance.Combo);
                score += monsters[combo - 1].Score * combo;
                Assert.Equal(score, CommonMiniGameHandler.Instance.Score);
            }
            Assert.Contains("ComboLabel \"x 2\"", InProcess.Run("wait 0.1\nls ShooterUI"));

            // Three seconds without a kill end the combo: the next kill counts once.
            InProcess.Run("wait 3");
            Assert.Equal(0, ShooterGameHandler.Instance.Combo);
            Assert.DoesNotContain("ComboLabel", InProcess.Run("ls ShooterUI"));
            monsters[2].OnHit(1000);
            Assert.Equal(1, ShooterGameHandler.Instance.Combo);
            Assert.Equal(score + monsters[2].Score, CommonMiniGameHandler.Instance.Score);
            // The label follows the combo past each tenth kill (where the kill chain plays).
            ShooterGameHandler.Instance.Combo = 9;
            InProcess.Run("wait 0.1");
            ShooterGameHandler.Instance.Combo = 10;
            Assert.Contains("ComboLabel \"x 10\"", InProcess.Run("wait 0.1\nls ShooterUI"));

            ShooterPet.Instance.enabled = true;
            ShooterBoard.Instance.SetDT(1);
            CommonMiniGameHandler.Instance.OnGameOver(false);
            EndDialog();
        }
    }

    [Fact]
    public void ShooterAnEnemyShotCostsALifeAnd500PointsAndTheCombo_ButAShieldTakesItAndTheLastLoses()
    {
        lock (InProcess.Lock)
        {
            StartRound(5);
            // No wave comes: only the shots placed here reach the pet.
            ShooterBoard.Instance.SetDT(0);
            ShooterPet pet = ShooterPet.Instance;
            Assert.Equal(4, pet.Life);
            CommonMiniGameHandler.Instance.Score = 1200;
            ShooterGameHandler.Instance.Combo = 3;
            EnemyShot();
            Assert.Equal(3, pet.Life);
            Assert.Equal(700, CommonMiniGameHandler.Instance.Score);
            Assert.Equal(0, ShooterGameHandler.Instance.Combo);

            // A shield takes a whole hit and goes.
            pet.SpawnShield(ShieldType.CLASSIC);
            EnemyShot();
            Assert.Equal(3, pet.Life);
            Assert.False(pet.HasShield);

            for (int life = 2; life >= 0; life--)
            {
                Assert.DoesNotContain("RelaunchPrefab", InProcess.Run("ls"));
                EnemyShot();
                Assert.Equal(life, pet.Life);
            }
            Assert.Equal(0, CommonMiniGameHandler.Instance.Score);
            Assert.Contains("DefeatPanel", EndDialog());
        }
    }

    /// <summary>An enemy bullet on the shooter's pet, then time for its blink to end.</summary>
    private static void EnemyShot()
    {
        GameObject bullet = UnityEngine.Object.Instantiate(ShooterGameHandler.Instance.EnemyBulletPrefab);
        bullet.transform.position = ShooterPet.Instance.transform.position;
        bullet.SetActive(true);
        InProcess.Run("wait 0.7");
    }
}
