// Stand-in for the game's server: runs it until killed.
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string arg = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
            int port = string.IsNullOrEmpty(arg) ? 8680 : int.Parse(arg);
            var host = new GameServerHost(port);
            host.Start();
            Console.WriteLine("Game server stand-in listening on " + host.Url);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
