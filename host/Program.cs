// The console host: registers the scenes, boots the first one and plays commands read from standard input.
using System;
using UnityEngine.StandIn;

public static class Program
{
    public static int Main(string[] args)
    {
        Console.Out.Flush();
        Scenes.Register();
        try
        {
            Engine.Boot();
            Engine.Settle();
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogException(e);
        }
        string line;
        while (!Engine.Quit && (line = Console.ReadLine()) != null)
            HostConsole.Execute(line);
        if (Engine.Quit) Engine.ApplicationQuit();
        Console.Out.Flush();
        return 0;
    }
}
