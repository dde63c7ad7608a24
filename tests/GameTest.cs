using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;

/// <summary>Each test starts the game anew, with its own prefs file and no server unless it starts one.</summary>
public abstract class GameTest : IDisposable
{
    protected GameTest()
    {
        EngineHost.Reset();
        PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs");
        Commands.Setup();
        UseServer("http://127.0.0.1:9");
    }

    public virtual void Dispose()
    {
        EngineHost.Reset();
        File.Delete(PlayerPrefs.FilePath);
    }

    protected static void UseServer(string url)
    {
        HighScoreService.apiUrl = url;
        Analytics.url = url + "/collect";
    }

    /// <summary>Loads a scene as the start does, and lets its first frames run.</summary>
    protected static void Start(string scene, float seconds = 0.5f)
    {
        EngineHost.LoadScene(scene);
        EngineHost.Run(seconds);
    }

    /// <summary>The app closed and opened again on the scene: what the prefs file keeps stays.</summary>
    protected static void Restart(string scene)
    {
        EngineHost.Reset();
        Start(scene);
    }

    protected static string Do(params string[] lines) => string.Concat(lines.Select(Commands.Execute));

    protected static string Show() => Commands.Execute("show");

    /// <summary>The text a visible NAME shows on the screen, or null.</summary>
    protected static string Text(string name)
    {
        string prefix = name + ": ";
        return Show().Split('\n').Select(l => l.TrimEnd('\r')).FirstOrDefault(l => l.StartsWith(prefix))?.Substring(prefix.Length);
    }

    protected static string[] Buttons()
    {
        string line = Show().Split('\n').FirstOrDefault(l => l.StartsWith("buttons:")) ?? "buttons:";
        return line.Substring(8).Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
    }

    /// <summary>Runs frames (pausing for replies over the network) until the condition holds.</summary>
    protected static bool WaitFor(Func<bool> condition, float seconds = 20)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        while (!condition())
        {
            if (clock.Elapsed.TotalSeconds > seconds) return false;
            EngineHost.Step();
            Thread.Sleep(1);
        }
        return true;
    }
}
