// The console host: registers the scenes, boots the first one and plays commands read from standard input.
using System;
using UnityEngine.StandIn;

public static class Program
{
    /// <summary>
    /// --chat-relay: the chat test's server stand-in on port 7777, which its screen dials; --demo: a kiosk build, the demo
    /// countdown runs; --scene NAME: loads that scene after the start (the test screens, which nothing opens).
    /// </summary>
    private static void Options(string[] args)
    {
        int at = Array.IndexOf(args, "--chat-relay");
        if (at >= 0) ChatRelay.Start(7777);
        if (Array.IndexOf(args, "--demo") >= 0 && DemoHandler.Instance != null) DemoHandler.Instance.gameObject.SetActive(true);
        at = Array.IndexOf(args, "--scene");
        if (at >= 0 && at + 1 < args.Length)
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(args[at + 1]);
            Engine.Settle();
        }
    }

    public static int Main(string[] args)
    {
        Console.Out.Flush();
        Scenes.Register();
        try
        {
            Engine.Boot();
            Engine.Settle();
            Options(args);
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogException(e);
        }
        string line;
        while (!Engine.Quit && (line = Console.ReadLine()) != null)
            HostConsole.Execute(line);
        if (Engine.Quit) Engine.ApplicationQuit();
        // The saves sent last (on quit) land before the process ends, or the store file is cut short.
        System.Threading.Thread.Sleep(50);
        for (int i = 0; i < 500 && (Engine.PendingRequests > 0 || System.Threading.ThreadPool.PendingWorkItemCount > 0); i++)
            System.Threading.Thread.Sleep(10);
        Console.Out.Flush();
        return 0;
    }
}
