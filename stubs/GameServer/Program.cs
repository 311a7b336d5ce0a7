// Stand-in for the game's server (not the real server): command line `--port N --version V --join-wait S`.
using System;
using System.Globalization;
using System.Threading;

namespace CristalWar.Server
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 5080;
            string version = "1.0";
            double joinWait = 10;
            try
            {
                for (var i = 0; i < args.Length; i++)
                {
                    switch (args[i])
                    {
                        case "--port": port = int.Parse(args[++i], CultureInfo.InvariantCulture); break;
                        case "--version": version = args[++i]; break;
                        case "--join-wait": joinWait = double.Parse(args[++i], CultureInfo.InvariantCulture); break;
                        default: throw new ArgumentException("unknown option " + args[i]);
                    }
                }
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException || e is OverflowException)
            {
                Console.Error.WriteLine($"{e.Message}\nusage: GameServer [--port N] [--version V] [--join-wait SECONDS]");
                return 2;
            }

            // Runs until Ctrl+C or SIGTERM. Standard input is not read, so running in the background
            // (stdin closed, /dev/null, or a terminal) neither ends the server nor stops it.
            using var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (_, _) => stop.Set();

            using var server = new GameServer(port, version, joinWait) { Log = Console.WriteLine };
            try { server.Start(); }
            catch (Exception e)
            {
                Console.Error.WriteLine($"Cannot listen on {server.BaseUrl}: {e.Message}");
                return 1;
            }
            Console.WriteLine($"Game server listening on {server.BaseUrl}");
            stop.Wait();
            server.Stop();
            return 0;
        }
    }
}
