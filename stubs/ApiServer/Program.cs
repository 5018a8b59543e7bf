// Stand-in for the Twitter web API and the Facebook posts service, which can't be reached from
// here (see README.md beside this file). Runs the loopback ApiServer alone:
//   mono ApiServer.exe [--port N] [--twitter twitter-data.json] [--facebook facebook-data.json]
// It prints its base URL, logs each request, and runs until it is stopped (Ctrl-C or kill by its pid).
using System;
using System.Threading;

namespace Stubs
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            int port = 0;
            string twitter = null, facebook = null;
            for (int i = 0; i < args.Length; i++)
            {
                string value = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i])
                {
                    case "--port": port = Int32.Parse(value); i++; break;
                    case "--twitter": twitter = value; i++; break;
                    case "--facebook": facebook = value; i++; break;
                    default:
                        Console.Error.WriteLine("usage: ApiServer.exe [--port N] [--twitter FILE] [--facebook FILE]");
                        return 2;
                }
            }

            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
            using (var server = new ApiServer(port, twitter, facebook) { Log = Console.Out })
            {
                server.Start();
                Console.WriteLine(server.BaseUrl);
                stop.WaitOne();
            }
            return 0;
        }
    }
}
