// Stands in for the game's score and analytics servers: runs ScoreServerHost until Ctrl+C or SIGTERM.
using System;
using System.Threading;

int port = int.TryParse(Environment.GetEnvironmentVariable("GOLF_SCORE_PORT"), out int envPort) ? envPort : 5080;
for (int i = 0; i + 1 < args.Length; i++)
    if (args[i] == "--port") port = int.Parse(args[i + 1]);

using var host = new ScoreServerHost(port);
Console.WriteLine("Score server listening on " + host.Url);
var done = new ManualResetEventSlim();
Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
AppDomain.CurrentDomain.ProcessExit += (s, e) => done.Set();
done.Wait();
