// Stand-in for the game server and its file host (CDN): the console program's start.
// usage: mono GameServer.exe [--port 6601] [--data path/to/data]
using System;
using System.IO;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 6601;
            string data = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--port": port = int.Parse(args[i + 1]); break;
                    case "--data": data = args[i + 1]; break;
                    default: Console.Error.WriteLine("unknown option {0}", args[i]); return 1;
                }
            }

            // The game's code that the server runs keeps its files (the tables it reads) here, apart from the player's.
            UnityEngine.StandIn.DataPath = Path.Combine(Path.GetTempPath(), "gameserver-" + port);
            var server = new Server(port, data ?? FindDataFolder());
            server.Start();
            Console.WriteLine("GameServer on {0}, data {1}", server.Url, server.Master.Folder);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        /// <summary>The checkout's data/ folder: the first one found going up from the program's folder.</summary>
        static string FindDataFolder()
        {
            for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
            {
                var data = Path.Combine(dir.FullName, "data");
                if (Directory.Exists(Path.Combine(data, MasterData.TablesFolder)))
                    return data;
            }
            return "data";
        }
    }
}
