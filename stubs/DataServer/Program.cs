// Stand-in for the research data server: the command line start of ResearchDataServer.
using System;
using System.Threading;

namespace DataServer
{
    public static class Program
    {
        /// <summary>
        /// dotnet run --project stubs/DataServer -- [--port N] [--dir DIR]; runs until Ctrl+C.
        /// </summary>
        public static int Main(string[] args)
        {
            int port = 5080;
            string dir = "research-data";
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                else if (args[i] == "--dir") dir = args[i + 1];
                else { Console.Error.WriteLine("usage: DataServer [--port N] [--dir DIR]"); return 2; }
            }
            if (args.Length % 2 != 0) { Console.Error.WriteLine("usage: DataServer [--port N] [--dir DIR]"); return 2; }

            ResearchDataServer server = new ResearchDataServer(port, dir);
            server.Start();
            Console.WriteLine("Research data server stand-in on http://127.0.0.1:" + port + "/, storing in " + server.Folder);
            ManualResetEventSlim stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => stop.Set();
            stop.Wait();
            server.Stop();
            return 0;
        }
    }
}
