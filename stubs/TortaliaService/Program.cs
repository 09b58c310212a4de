// Stand-in for the Tortalia machine-translation service: command line start.
using System;

namespace TortaliaService
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2 || !int.TryParse(args[0], out var port))
            {
                Console.Error.WriteLine("usage: TortaliaService.exe <port> <data.json>");
                return 2;
            }
            using (var host = new TortaliaServiceHost(port, args[1]) { RequestLog = Console.Out })
            {
                host.Start();
                Console.WriteLine("Tortalia stand-in listening on " + host.BaseUrl + "  (Ctrl+C to stop)");
                System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            }
            return 0;
        }
    }
}
