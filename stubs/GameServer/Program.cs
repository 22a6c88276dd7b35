// The game server stand-in's start: `mono GameServer.exe [--port N] [--seed path]` serves until Enter or Ctrl+C.
using System;
using System.Threading;

namespace Monsum.GameServer
{
    static class Program
    {
        static int Main(string[] args)
        {
            int port = 3000;
            string seed = null;
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--port")
                {
                    port = int.Parse(args[++i]);
                }
                else if (args[i] == "--seed")
                {
                    seed = args[++i];
                }
            }
            var server = GameServer.Start(port, seed);
            Console.WriteLine("Game server stand-in listening on http://127.0.0.1:" + port + "/ (seed: " + (seed ?? "seed.json") + ")");
            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            new Thread(() => { if (Console.In.ReadLine() != null) { stop.Set(); } }) { IsBackground = true }.Start();
            stop.WaitOne();
            server.Stop();
            return 0;
        }
    }
}
