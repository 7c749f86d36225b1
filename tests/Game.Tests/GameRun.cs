// Runs the host program (example/) as a player would: commands on standard input, the screen on standard output.
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class GameRun
{
    // A fresh data folder: a new player; one who has played the tutorial through when tutorialDone.
    public static string NewData(bool tutorialDone = false)
    {
        string dir = Path.Combine(Path.GetTempPath(), "snake-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        if (tutorialDone)
        {
            UnityEngine.Application.SetDataPath(dir);
            UnityEngine.PlayerPrefs.SetInt("FirstStartGame", 0);
        }
        return dir;
    }

    // Plays the commands on the data folder and returns all the program printed.
    public static string Play(string data, params string[] commands)
    {
        return PlayWith(null, data, commands);
    }

    // As Play, with one NAME=VALUE more in the game's environment (e.g. LANG=zh_CN.UTF-8).
    public static string PlayWith(string env, string data, params string[] commands)
    {
        var start = new ProcessStartInfo("dotnet", "Example.dll --data " + data)
        {
            WorkingDirectory = AppContext.BaseDirectory,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        start.Environment["LANG"] = "en_US.UTF-8";
        if (env != null) start.Environment[env.Split('=')[0]] = env.Split('=')[1];
        using (var process = Process.Start(start))
        {
            var error = process.StandardError.ReadToEndAsync();
            process.StandardInput.WriteLine(string.Join("\n", commands));
            process.StandardInput.WriteLine("quit");
            process.StandardInput.Close();
            string output = process.StandardOutput.ReadToEnd();
            Assert.True(process.WaitForExit(120000), "the game did not quit");
            return output + error.Result;
        }
    }
}
