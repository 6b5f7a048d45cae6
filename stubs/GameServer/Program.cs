// Stand-in game server: `dotnet run --project stubs/GameServer`; settings GAME_SERVER_HOST, GAME_SERVER_PORT, GAME_REALTIME_PORT, GAME_SERVER_SEED.
using System;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string host = Environment.GetEnvironmentVariable("GAME_SERVER_HOST") ?? "127.0.0.1";
            int port = int.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_PORT"), out var p) ? p : 12180;
            // The game's default realtime url is ws://localhost:8000/socketcluster/.
            int realtimePort = int.TryParse(Environment.GetEnvironmentVariable("GAME_REALTIME_PORT"), out var r) ? r : 8000;
            using (var running = GameServerHost.Start(port, host, GameState.Load(Environment.GetEnvironmentVariable("GAME_SERVER_SEED")), realtimePort))
            {
                Console.WriteLine("Game server listening on " + running.Url + ", realtime on " + running.RealtimeUrl);
                running.WaitForShutdown();
            }
        }
    }
}
