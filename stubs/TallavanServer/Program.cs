// Stand-in of the loyalty REST service ("Tallavan"), written for the plug-in's tests and tries.
// Command line: TallavanServer.exe [port] [seed file]   (defaults: 18734, seed.json beside the exe)
// Runs until Enter is pressed or Ctrl+C; with no console input (stdin closed) only Ctrl+C or a
// signal stops it.
using System;
using System.Globalization;
using System.IO;
using System.Threading;

namespace TallavanServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var port = 18734;
            if (args.Length > 0 && !int.TryParse(args[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out port))
            {
                Console.Error.WriteLine("usage: TallavanServer.exe [port] [seed file]");
                return 2;
            }
            var seed = args.Length > 1 ? args[1] : LoyaltyServer.DefaultSeedPath;
            if (!File.Exists(seed))
            {
                Console.Error.WriteLine($"Seed file not found: {seed}");
                return 2;
            }

            using (var server = new LoyaltyServer(seed) { Log = line => Console.WriteLine(line) })
            {
                server.Start(port);
                Console.WriteLine($"Tallavan stand-in listening on {server.BaseUrl} (seed: {Path.GetFullPath(seed)}). Enter or Ctrl+C stops it.");

                var stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (sender, e) =>
                {
                    e.Cancel = true;
                    stop.Set();
                };
                var input = new Thread(() =>
                {
                    try
                    {
                        // null: no console input (e.g. started in the background); keep running.
                        if (Console.In.ReadLine() != null) stop.Set();
                    }
                    catch (Exception)
                    {
                    }
                }) { IsBackground = true };
                input.Start();

                stop.WaitOne();
                Console.WriteLine("Stopping.");
            }
            return 0;
        }
    }
}
