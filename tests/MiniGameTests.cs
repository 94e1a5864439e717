using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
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

    private static int Number(string text, string pattern)
    {
        Match m = Regex.Match(text, pattern);
        Assert.True(m.Success, "no " + pattern + " in:\n" + text);
        return int.Parse(m.Groups[1].Value);
    }

    [Fact]
    public void WhacAMoleRoundWonFromTheMenuToTheEndDialogAndBack()
    {
        string data = HostRun.NewDataFolder();
        // The nine holes (3x3, 1.6 and 1.8 units apart around the centre), tapped in turn every 0.6 s for
        // the whole minute: every mole is hit while it is out (level 1 has no bombs).
        var taps = new StringBuilder();
        for (int round = 0; round < 110; round++)
        {
            foreach (int y in new[] { 1306, 960, 614 })
            {
                foreach (int x in new[] { 233, 540, 847 })
                {
                    taps.Append("tap ").Append(x).Append(' ').Append(y).Append('\n');
                }
            }
        }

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

        // The timer ran out with lives left: a win; the end dialog shows the score and the gold won.
        string end = Step(steps, "ls MiniGameEndDialog(Clone)");
        Assert.Contains("VictoryPanel", end);
        Assert.DoesNotContain("DefeatPanel", end);
        Assert.Contains("ScoreText \"" + score.ToString("D8") + "\"", end);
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
    private sealed class Session : IDisposable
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
            // board falls, refills and rests with no line left.
            int score = 0, colours = 0;
            for (int move = 14; move >= 0; move--)
            {
                board = Board(host.Do("ls Match3Board\n"));
                Assert.Equal(56, board.Count);
                Assert.All(board.Keys, cell => Assert.True(LineThrough(board, cell.Item1, cell.Item2) < 3));
                host.Do(Swipe(FindSwap(board, true).Value) + "wait 3\n");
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
}
