// Part of the stand-in for SQL Server: the console program that runs the server until it is stopped.
using System.Runtime.InteropServices;

namespace SqlServerStandIn
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            int port = 14330;
            string data = "./sqldata";
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port")
                {
                    port = int.Parse(args[i + 1]);
                }
                else if (args[i] == "--data")
                {
                    data = args[i + 1];
                }
            }

            using var stop = new ManualResetEventSlim();
            using var server = new StandInServer(data, port);
            server.Start();
            Console.WriteLine($"listening on 127.0.0.1:{server.Port}");
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            using var term = PosixSignalRegistration.Create(PosixSignal.SIGTERM, context =>
            {
                context.Cancel = true;
                stop.Set();
            });
            stop.Wait();
            return 0;
        }
    }
}
