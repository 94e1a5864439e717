using System;
using System.Diagnostics;
using System.IO;

// Each test runs a host process whose game time passes with its frames; one at a time keeps the
// machine's load from shifting when requests land.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the console host (its own scene table and commands) in a process of its own, with a fresh data
/// folder, feeding it commands on standard input; returns what it printed.
/// </summary>
public static class HostRun
{
    public static string NewDataFolder()
    {
        string path = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(path);
        return path;
    }

    public static string Run(string commands, string dataFolder = null, string serverFolder = null, string options = "")
    {
        dataFolder = dataFolder ?? NewDataFolder();
        var info = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Host.dll") + "\" " + options)
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
            WorkingDirectory = dataFolder
        };
        info.Environment["PERSISTENT_DATA_PATH"] = dataFolder;
        info.Environment["SERVER_DATA_PATH"] = serverFolder ?? dataFolder;
        using (var process = Process.Start(info))
        {
            var error = process.StandardError.ReadToEndAsync();
            var output = process.StandardOutput.ReadToEndAsync();
            process.StandardInput.Write(commands.Replace("\r", ""));
            process.StandardInput.Close();
            if (!process.WaitForExit(120000))
            {
                process.Kill(true);
                throw new TimeoutException("host did not end:\n" + output.Result);
            }
            return output.Result + error.Result;
        }
    }
}
