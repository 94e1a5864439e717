using System;
using System.IO;
using System.Threading;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// The game in this test process: one start for the whole run, for tests that need a call of their own
/// into it (a paying store, a piece placed in a round). Those run alone, in the InProcessGame collection,
/// since the game's settling waits for idle thread-pool threads.
/// </summary>
internal static class InProcess
{
    public static readonly object Lock = new object();
    private static string _folder;

    public static string Start()
    {
        if (_folder != null)
            return _folder;
        _folder = ShopTests.Player(100, 10);
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", _folder);
        Environment.SetEnvironmentVariable("SERVER_DATA_PATH", _folder);
        // The runner's own busy pool threads are not the game's.
        ThreadPool.GetMaxThreads(out int max, out int _);
        ThreadPool.GetAvailableThreads(out int available, out int _);
        Engine.ForeignPoolThreads = max - available;
        Scenes.Register();
        Engine.Boot();
        Engine.Settle();
        Run("wait 1");
        return _folder;
    }

    public static string Run(string commands)
    {
        TextWriter console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            foreach (string line in commands.Split('\n'))
                HostConsole.Execute(line);
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }
}

[CollectionDefinition("InProcessGame", DisableParallelization = true)]
public class InProcessGameCollection
{
}
