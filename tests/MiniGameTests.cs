using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>
/// Issues 13-15: the mini-game menu, the round shell and the end dialog (whac-a-mole), match-3 and snake,
/// played through the host from a guest's main scene.
/// </summary>
public class MiniGameTests
{
    /// <summary>A fresh guest with a tofu pet, in Scenes/main.</summary>
    private const string ToMain =
        "click CreateGuestButton\nclick AcceptButton\nclick OK\nclick Bubble\nclick TofuButton\ntype PetName Mochi\n" +
        "click ValidateButton\nclick Bubble\ntap 540 960\nwait 3\ntap 540 960\nwait 3\ntap 540 960\nwait 3\ntap 540 960\nwait 5\nclick Bubble\n";

    /// <summary>The output of each command, by its position among the commands (the text after its "> " line).</summary>
    private static string[] Steps(string output)
    {
        return ("\n" + output).Split("\n> ");
    }

    private static string Step(string[] steps, string command, int nth = 1)
    {
        foreach (string s in steps)
        {
            if (s.StartsWith(command + "\n") && --nth == 0)
            {
                return s;
            }
        }

        throw new Exception("no step " + command + " in:\n" + string.Join("\n> ", steps));
    }

    internal static int Number(string text, string pattern)
    {
        Match m = Regex.Match(text, pattern);
        Assert.True(m.Success, "no " + pattern + " in:\n" + text);
        return int.Parse(m.Groups[1].Value);
    }

    /// <summary>The nine holes (3x3, 1.6 and 1.8 units apart around the centre) tapped in turn, that many times.</summary>
    internal static string WhacAMoleTaps(int rounds)
    {
        var taps = new StringBuilder();
        for (int round = 0; round < rounds; round++)
        {
            foreach (int y in new[] { 1306, 960, 614 })
            {
                foreach (int x in new[] { 233, 540, 847 })
                {
                    taps.Append("tap ").Append(x).Append(' ').Append(y).Append('\n');
                }
            }
        }

        return taps.ToString();
    }

    [Fact]
    public void WhacAMoleRoundWonFromTheMenuToTheEndDialogAndBack()
    {
        string data = HostRun.NewDataFolder();
        // Every mole is hit while it is out, for the whole minute (level 1 has no bombs).
        string taps = WhacAMoleTaps(110);
        string[] steps = Steps(HostRun.Run(ToMain +
            "click PlayButton\nls MiniGameSelectionController\nclick btn_game0\nls LevelSelection\nclick PlayButton\nls CommonMiniGameHandler\n" +
            "tap 540 960\nwait 1.5\nls WamUiController\n" + taps + "ls WamUiController\nwait 25\nls MiniGameEndDialog(Clone)\n" +
            "click CloseButton\nls\n", data));

        // The menu lists the seven games; the chosen one shows its levels, only the first open.
        string menu = Step(steps, "ls MiniGameSelectionController");
        Assert.Contains("scene: Scenes/MiniGame", menu);
        Assert.Contains("btn_game0 \"Whac-a-mole\" [button]", menu);
        Assert.Contains("btn_game6 \"Arkanoid\" [button]", menu);
        Assert.Contains("PlayButton [button, not interactable]", menu);
        string levels = Step(steps, "ls LevelSelection");
        Assert.Matches("btn_level0 \"1\".* \\[button\\]", levels);
        Assert.Matches("btn_level1 \"2\".* \\[button, not interactable\\]", levels);

        // The round: three goal cards, a tap starts it (the "Level 1" banner, 60 s, 3 lives); hits score.
        string intro = Step(steps, "ls CommonMiniGameHandler");
        Assert.Contains("scene: Scenes/MiniGames/WhacAMole", intro);
        Assert.Equal(3, Regex.Matches(intro, "AchievementPrefab\\(Clone\\)").Count);
        string started = Step(steps, "ls WamUiController", 1);
        Assert.Contains("LblTimer \"59\"", started);
        Assert.Contains("ImgLife03", started);
        string over = Step(steps, "ls WamUiController", 2);
        Assert.Contains("LblTimer \"00\"", over);
        int score = Number(over, "LblScore \"(\\d+)\"");
        Assert.True(score >= 500, over);

        // The timer ran out with lives left: a win; the end dialog shows the score (a best one) and the gold won.
        string end = Step(steps, "ls MiniGameEndDialog(Clone)");
        Assert.Contains("VictoryPanel", end);
        Assert.DoesNotContain("DefeatPanel", end);
        Assert.Contains("ScoreText \"" + score.ToString("D8") + "\"", end);
        Assert.Contains("BestScoreText \"New best score!\"", end);
        Assert.True(Number(end, "KamasGainText \"(\\d+) K\"") >= score / 10 / 3, end);
        Assert.Contains("CloseButton [button]", end);
        Assert.Contains("scene: Scenes/main", Step(steps, "ls"));

        // Next start: the game's save kept the best score, and the win opened level 2.
        string[] again = Steps(HostRun.Run("network on\nclick PlayButton\nclick btn_game0\nls MiniGameSelectionController\n", data));
        string saved = Step(again, "ls MiniGameSelectionController");
        Assert.Contains("BestScoreText \"" + score + "\"", saved);
        Assert.Matches("btn_level1 \"2\".* \\[button\\]", saved);
        Assert.Matches("btn_level2 \"3\".* \\[button, not interactable\\]", saved);
    }

    /// <summary>A host kept running: each command's output is read up to a marker before the next is sent.</summary>
    internal sealed class Session : IDisposable
    {
        private readonly Process _process;

        public Session(string dataFolder)
        {
            var info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Host.dll"))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false,
                WorkingDirectory = dataFolder
            };
            info.Environment["PERSISTENT_DATA_PATH"] = dataFolder;
            info.Environment["SERVER_DATA_PATH"] = dataFolder;
            _process = Process.Start(info);
        }

        public string Do(string commands)
        {
            _process.StandardInput.Write(commands.Replace("\r", "") + "ls end-of-commands\n");
            _process.StandardInput.Flush();
            var output = new StringBuilder();
            string line;
            while ((line = _process.StandardOutput.ReadLine()) != null && line != "no object end-of-commands")
            {
                output.Append(line).Append('\n');
            }

            return output.ToString();
        }

        public void Dispose()
        {
            _process.StandardInput.Close();
            if (!_process.WaitForExit(30000))
            {
                _process.Kill(true);
            }

            _process.Dispose();
        }
    }

    private static Dictionary<(int, int), string> Board(string listing)
    {
        var board = new Dictionary<(int, int), string>();
        foreach (Match m in Regex.Matches(listing, "Piece(\\d+)_(\\d+)_([A-Z]+)"))
        {
            board[(int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value))] = m.Groups[3].Value;
        }

        return board;
    }

    private static int LineThrough(Dictionary<(int, int), string> board, int x, int y)
    {
        string type;
        if (!board.TryGetValue((x, y), out type) || type == "MONSTER")
        {
            return 0;
        }

        int best = 0;
        foreach (var (dx, dy) in new[] { (1, 0), (0, 1) })
        {
            int n = 1;
            for (int i = 1; board.TryGetValue((x + i * dx, y + i * dy), out string t) && t == type; i++) n++;
            for (int i = 1; board.TryGetValue((x - i * dx, y - i * dy), out string t) && t == type; i++) n++;
            best = Math.Max(best, n);
        }

        return best;
    }

    /// <summary>The first neighbour swap (right or up) that does or does not make a line of three.</summary>
    private static ((int, int), (int, int))? FindSwap(Dictionary<(int, int), string> board, bool matching)
    {
        foreach (var cell in board.Keys.OrderBy(k => k.Item1).ThenBy(k => k.Item2))
        {
            foreach (var other in new[] { (cell.Item1 + 1, cell.Item2), (cell.Item1, cell.Item2 + 1) })
            {
                if (!board.ContainsKey(other) || board[cell] == "MONSTER" || board[other] == "MONSTER" || board[cell] == board[other])
                {
                    continue;
                }

                var swapped = new Dictionary<(int, int), string>(board) { [cell] = board[other], [other] = board[cell] };
                bool line = LineThrough(swapped, cell.Item1, cell.Item2) >= 3 || LineThrough(swapped, other.Item1, other.Item2) >= 3;
                if (line == matching)
                {
                    return (cell, other);
                }
            }
        }

        return null;
    }

    /// <summary>The 7x8 board of 0.7-unit cells centred on the screen (192 pixels a unit).</summary>
    private static string Swipe(((int, int), (int, int)) swap)
    {
        Func<int, int> sx = x => (int)(540 + (x - 3) * 134.4);
        Func<int, int> sy = y => (int)(960 + (y - 3.5) * 134.4);
        return "swipe " + sx(swap.Item1.Item1) + " " + sy(swap.Item1.Item2) + " " + sx(swap.Item2.Item1) + " " + sy(swap.Item2.Item2) + "\n";
    }

    private static int ColourCount(string listing)
    {
        return Regex.Matches(listing, "Gely \"(\\d+) / \\d+\"").Sum(m => int.Parse(m.Groups[1].Value));
    }

    [Fact]
    public void Match3SwapsClearLinesUntilTheMovesRunOut()
    {
        using (var host = new Session(HostRun.NewDataFolder()))
        {
            host.Do(ToMain + "click PlayButton\nclick btn_game1\nclick PlayButton\ntap 540 960\nwait 2\n");
            string ui = host.Do("ls Match3GameHandler\n");
            Assert.Contains("scene: Scenes/MiniGames/Match3", ui);
            Assert.Contains("MoveCountText \"15\"", ui);
            Assert.Contains("ScoreText \"00000\"", ui);

            // A swap that makes no line slides back and spends nothing.
            var board = Board(host.Do("ls Match3Board\n"));
            Assert.Equal(56, board.Count);
            host.Do(Swipe(FindSwap(board, false).Value) + "wait 1\n");
            ui = host.Do("ls Match3GameHandler\n");
            Assert.Contains("MoveCountText \"15\"", ui);
            Assert.Equal(board, Board(host.Do("ls Match3Board\n")));

            // Each swap that makes a line clears it, scores, counts its colour and spends a move; the
            // board falls, refills and rests with no line left (a long chain of refills, 0.4 s each, may take seconds).
            int score = 0, colours = 0;
            for (int move = 14; move >= 0; move--)
            {
                board = Board(host.Do("ls Match3Board\n"));
                Assert.Equal(56, board.Count);
                Assert.All(board.Keys, cell => Assert.True(LineThrough(board, cell.Item1, cell.Item2) < 3));
                host.Do(Swipe(FindSwap(board, true).Value) + "wait 6\n");
                ui = host.Do("ls Match3GameHandler\n");
                if (move == 0)
                {
                    break;
                }

                Assert.True(ui.Contains("MoveCountText \"" + move + "\""), ui);
                int newScore = Number(ui, "ScoreText \"(\\d+)\"");
                int newColours = ColourCount(ui);
                // The colour counts show at most the target each, so they only never go down once capped.
                Assert.True(newScore >= score + 30 && newColours >= (move == 14 ? 3 : colours), ui);
                score = newScore;
                colours = newColours;
            }

            // The last move ends the round: the end dialog, or first the retry after a loss.
            string end = host.Do("wait 5\nls\n");
            Assert.True(end.Contains("MiniGameEndDialog(Clone)") || end.Contains("RelaunchPrefab(Clone)"), end);
        }
    }

    [Fact]
    public void SnakeMovesTurnsAndDiesOnTheWall()
    {
        string[] steps = Steps(HostRun.Run(ToMain +
            "click PlayButton\nclick btn_game2\nclick PlayButton\nls SnakeGameHandler\ntap 540 960\nwait 1.2\nls Snake\nwait 1\nls Snake\n" +
            "swipe 540 960 800 960\nwait 1\nls Snake\nwait 6\nls RelaunchPrefab(Clone)\nclick AdButton\ntap 540 960\nwait 1\nls Snake\n" +
            "wait 10\nls RelaunchPrefab(Clone)\nclick QuitButton\nwait 3\nls\n"));

        Assert.Contains("scene: Scenes/MiniGames/Snake", Step(steps, "ls SnakeGameHandler"));
        // It starts on cell 5,5 going down, a cell every half second at level 0.
        string first = Step(steps, "ls Snake", 1);
        string second = Step(steps, "ls Snake", 2);
        int y1 = Number(first, "HEAD5_(\\d+)");
        int y2 = Number(second, "HEAD5_(\\d+)");
        Assert.True(y1 <= 5 && y2 < y1, first + second);
        // A swipe to the right turns it: it goes on along its row.
        Match turned = Regex.Match(Step(steps, "ls Snake", 3), "HEAD(\\d+)_(\\d+)");
        Assert.True(turned.Success && int.Parse(turned.Groups[1].Value) > 5, Step(steps, "ls Snake", 3));
        // The wall kills it: a retry (an ad) respawns it in the middle; after the next death the ad is
        // spent, gems are left (a new account has 10, a retry costs 5), and Quit ends the round.
        Assert.Contains("AdButton [button]", Step(steps, "ls RelaunchPrefab(Clone)"));
        Assert.Matches("HEAD5_\\d+", Step(steps, "ls Snake", 4));
        string retryAgain = Step(steps, "ls RelaunchPrefab(Clone)", 2);
        Assert.DoesNotContain("AdButton", retryAgain);
        Assert.Contains("GemsButton [button]", retryAgain);
        string end = Step(steps, "ls");
        Assert.Contains("MiniGameEndDialog(Clone)", end);
        Assert.Matches("ScoreText \"\\d+\"", end);
    }

    [Fact]
    public void WhacAMoleLossOffersARetryOfEachKindThenTheDefeat()
    {
        string[] steps = Steps(HostRun.Run(ToMain +
            "click PlayButton\nclick btn_game0\nclick PlayButton\ntap 540 960\nwait 30\nls RelaunchPrefab(Clone)\n" +
            "click GemsButton\nwait 1\ntap 540 960\nwait 1\nls\nwait 20\nls RelaunchPrefab(Clone)\nclick QuitButton\nwait 25\n" +
            "ls MiniGameEndDialog(Clone)\nclick CloseButton\nwait 2\nls pnl_money\n"));

        // Three missed moles: the round is lost and a retry is offered, for 5 gems or an ad.
        string retry = Step(steps, "ls RelaunchPrefab(Clone)");
        Assert.Contains("GemsButton [button]", retry);
        Assert.Contains("GemsCostText \"5\"", retry);
        Assert.Contains("AdButton [button]", retry);
        Assert.Contains("QuitButton [button]", retry);
        // Paid with gems, a tap goes on with the time left and one life.
        string again = Step(steps, "ls");
        Assert.DoesNotContain("RelaunchPrefab(Clone)", again);
        Assert.Matches("LblTimer \"[1-5][0-9]\"", again);
        Assert.Contains("ImgLife01", again);
        Assert.DoesNotContain("ImgLife02", again);
        // The next loss offers only the ad; quitting shows the defeat, and main has 5 gems left.
        string second = Step(steps, "ls RelaunchPrefab(Clone)", 2);
        Assert.Contains("AdButton [button]", second);
        Assert.DoesNotContain("GemsButton", second);
        string end = Step(steps, "ls MiniGameEndDialog(Clone)");
        Assert.Contains("DefeatPanel", end);
        Assert.DoesNotContain("VictoryPanel", end);
        Assert.Contains("KamasGainText \"0 K\"", end);
        string money = Step(steps, "ls pnl_money");
        Assert.Contains("scene: Scenes/main", money);
        Assert.Contains("GemsText \"5\"", money);
    }

    /// <summary>Plays a whac-a-mole round to its end, tapping every mole that is out (ls shows it) and no bomb.</summary>
    private static void HitEveryMole(Session host)
    {
        int[] xs = { 233, 540, 847 };
        int[] ys = { 1306, 960, 614 };
        for (int i = 0; i < 1000; i++)
        {
            var taps = new StringBuilder();
            foreach (string hole in host.Do("ls WamBoard\n").Split("\n  Holes[").Skip(1))
            {
                int n = int.Parse(hole.Substring(0, hole.IndexOf(']')));
                if (hole.Contains("      Render\n") && !hole.Contains("      Bomb\n"))
                {
                    taps.Append("tap ").Append(xs[n % 3]).Append(' ').Append(ys[n / 3]).Append('\n');
                }
            }

            string ui = host.Do(taps + "wait 0.1\nls WamUiController\n");
            if (ui.Contains("LblTimer \"00\"") || !ui.Contains("ImgLife01"))
            {
                return;
            }
        }
    }

    /// <summary>
    /// With the store's whac-a-mole save at that level (from 0) and those gift dates, wins that level:
    /// the end dialog, main's money after Close (from 100 kamas, 10 gems), and the saved game and tokens.
    /// </summary>
    private static (string End, string Money, JObject Game, int Tokens) WinWhacAMole(string data, int level, DateTime level5, DateTime level10)
    {
        ServerSeed.Change(data, (store, account) =>
        {
            account["Gold"] = 100;
            account["Gems"] = 10;
            account["Tokens"] = 0;
            account["Games"] = new JObject
            {
                ["0"] = new JObject
                {
                    ["Level"] = level, ["BestScore"] = 0, ["Missions"] = new JArray(100, 102, 104),
                    ["Level5Date"] = ServerSeed.Date(level5), ["Level10Date"] = ServerSeed.Date(level10)
                }
            };
        });
        string end, money;
        using (var host = new Session(data))
        {
            host.Do("network on\nclick PlayButton\nclick btn_game0\nclick btn_level" + level + "\nclick PlayButton\ntap 540 960\nwait 1.5\n");
            HitEveryMole(host);
            end = host.Do("wait 40\nls MiniGameEndDialog(Clone)\n");
            money = host.Do("click CloseButton\nwait 2\nls pnl_money\n");
        }

        // The dialog's purse ends on what main then shows: each gain counted up once.
        Assert.Equal(Number(money, "KamaText \"(\\d+)\""), Number(end, "KamaText \"(\\d+)\""));
        Assert.Equal(Number(money, "GemsText \"(\\d+)\""), Number(end, "GemsText \"(\\d+)\""));

        JObject account = ServerSeed.Account(data);
        return (end, money, (JObject)account["Games"]["0"], (int)account["Tokens"]);
    }

    [Fact]
    public void WinningTheCurrentLevel5Or10GivesItsGiftOnceADay()
    {
        string data = HostRun.NewDataFolder();
        HostRun.Run(ToMain, data);
        DateTime yesterday = DateTime.Now.AddDays(-1);
        DateTime tomorrow = DateTime.Now.AddDays(1);

        // Level 5: 100 kamas and a token on top of the round's gold; the next gift tomorrow.
        var five = WinWhacAMole(data, 4, yesterday, yesterday);
        Assert.Contains("VictoryPanel", five.End);
        Assert.Contains("TokenImage", five.End);
        int gain = Number(five.End, "KamasGainText \"(\\d+) K\"");
        Assert.Contains("KamaText \"" + (100 + gain + 100) + "\"", five.Money);
        Assert.Contains("GemsText \"10\"", five.Money);
        Assert.Equal(1, five.Tokens);
        Assert.Equal(5, (int)five.Game["Level"]);
        Assert.True(DateTime.Parse((string)five.Game["Level5Date"]) > DateTime.Now.AddHours(20), five.Game.ToString());

        // Level 10: 5 gems and a token; the levels start again from the first.
        var ten = WinWhacAMole(data, 9, yesterday, yesterday);
        Assert.Contains("TokenImage", ten.End);
        Assert.Contains("GemsImage", ten.End);
        gain = Number(ten.End, "KamasGainText \"(\\d+) K\"");
        Assert.Contains("KamaText \"" + (100 + gain) + "\"", ten.Money);
        Assert.Contains("GemsText \"15\"", ten.Money);
        Assert.Equal(1, ten.Tokens);
        Assert.Equal(0, (int)ten.Game["Level"]);
        Assert.True(DateTime.Parse((string)ten.Game["Level10Date"]) > DateTime.Now.AddHours(20), ten.Game.ToString());

        // The level-5 gift was given today already: the win only opens the next level.
        var again = WinWhacAMole(data, 4, tomorrow, yesterday);
        Assert.Contains("VictoryPanel", again.End);
        Assert.DoesNotContain("TokenImage", again.End);
        gain = Number(again.End, "KamasGainText \"(\\d+) K\"");
        Assert.Contains("KamaText \"" + (100 + gain) + "\"", again.Money);
        Assert.Equal(0, again.Tokens);
        Assert.Equal(5, (int)again.Game["Level"]);
    }

    [Fact]
    public void SnakeGrowsAndScoresOnTheBonusItMeets()
    {
        using (var host = new Session(HostRun.NewDataFolder()))
        {
            host.Do(ToMain + "click PlayButton\nclick btn_game2\nclick PlayButton\ntap 540 960\nwait 1.2\n");
            Assert.Contains("LengthLabel \"0 / 10\"", host.Do("ls SnakeGameHandler\n"));

            // Steered cell by cell (the 11x15 board, from 5,5 going down) to the coin bonuses that
            // appear, never back on itself, away from the walls.
            var swipes = new Dictionary<(int, int), string>
            {
                [(1, 0)] = "swipe 540 960 800 960\n", [(-1, 0)] = "swipe 540 960 280 960\n",
                [(0, 1)] = "swipe 540 960 540 1220\n", [(0, -1)] = "swipe 540 960 540 700\n"
            };
            (int, int) dir = (0, -1);
            (int, int)? turnedAt = null;
            string ui = "";
            for (int i = 0; i < 600 && !ui.Contains("LengthLabel \"1 / 10\""); i++)
            {
                ui = host.Do("wait 0.1\nls\n");
                Match head = Regex.Match(ui, "HEAD(\\d+)_(\\d+)");
                Assert.True(head.Success, ui);
                var h = (int.Parse(head.Groups[1].Value), int.Parse(head.Groups[2].Value));
                if (turnedAt == h)
                {
                    continue;
                }

                Match coin = Regex.Match(ui, "SnakeBonusCOIN(\\d+)_(\\d+)");
                var t = coin.Success ? (int.Parse(coin.Groups[1].Value), int.Parse(coin.Groups[2].Value)) : (5, 7);
                var want = t.Item1 != h.Item1 ? (Math.Sign(t.Item1 - h.Item1), 0) : (0, Math.Sign(t.Item2 - h.Item2));
                var next = (h.Item1 + dir.Item1, h.Item2 + dir.Item2);
                bool wall = next.Item1 < 0 || next.Item2 < 0 || next.Item1 >= 11 || next.Item2 >= 15;
                if (want == (0, 0) || (want == dir && !wall))
                {
                    continue;
                }

                if (want == dir || want == (-dir.Item1, -dir.Item2))
                {
                    want = dir.Item2 == 0 ? (0, h.Item2 < 7 ? 1 : -1) : (h.Item1 < 5 ? 1 : -1, 0);
                }

                host.Do(swipes[want]);
                dir = want;
                turnedAt = h;
            }

            // The head took the coin: one more part, the 50-point bonus; the new part follows the head.
            Assert.Contains("LengthLabel \"1 / 10\"", ui);
            Assert.True(Number(ui, "ScoreLabel \"(\\d+)\"") >= 50, ui);
            string snake = host.Do("wait 0.6\nls Snake\n");
            Assert.Matches("HEAD\\d+_\\d+", snake);
            Assert.Matches("BODY\\d+_\\d+", snake);
        }
    }
}
