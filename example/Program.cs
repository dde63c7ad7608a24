// The start: loads a scene, runs frames in real time and takes typed commands from stdin between frames.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        Commands.Setup();
        Commands.RealTime = true;
        // With no argument, the scene defaults to the home scene.
        string scene = args.Length > 0 ? args[0] : GameMaster.SCENE_HOME;
        EngineHost.LoadScene(scene);
        // An unknown scene name leaves ActiveScene different, so the program prints usage and
        // exits with code 2.
        if (EngineHost.ActiveScene != scene)
        {
            Console.Error.WriteLine("usage: dotnet run --project example [home|levelSelect|game|spin]");
            return 2;
        }
        EngineHost.Step();

        var lines = new BlockingCollection<string>();
        // A background thread blocks on stdin and does not keep the process alive; at end of input
        // it calls CompleteAdding.
        var reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true };
        reader.Start();

        var clock = Stopwatch.StartNew();
        double next = 0;
        while (!Commands.Quitting)
        {
            // All queued commands run before the next frame, and Quitting is checked after each
            // one.
            while (!Commands.Quitting && lines.TryTake(out string line))
            {
                Console.Write(Commands.Execute(line));
                Console.Out.Flush();
            }
            if (Commands.Quitting) break;
            if (lines.IsCompleted)
            {
                EngineHost.Quit();
                break;
            }
            EngineHost.Step();
            // Frames are spaced 1000/60 ms apart, but next is never allowed to lag the clock by
            // more than 100 ms. For example, at clock 1000 with next 500, next becomes 900, so
            // about six frames run without sleeping before the pace resumes.
            next = Math.Max(next + 1000.0 / 60, clock.Elapsed.TotalMilliseconds - 100);
            double wait = next - clock.Elapsed.TotalMilliseconds;
            if (wait > 0) Thread.Sleep(TimeSpan.FromMilliseconds(wait));
        }
        return 0;
    }
}
