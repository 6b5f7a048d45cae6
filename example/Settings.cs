// The example's settings, from environment variables (see README "Start"); tests may set them directly.
using System;

namespace Example
{
    public static class Settings
    {
        // GAME_SERVER_URL: the stand-in game server, given to ServerManager.serverUri.
        public static string ServerUrl = Read("GAME_SERVER_URL", "http://127.0.0.1:12180");

        // GAME_REALTIME_URL: the realtime (SocketCluster) server, given to RealtimeServerManager and SocketManager.
        public static string RealtimeUrl = Read("GAME_REALTIME_URL", "ws://127.0.0.1:8000/socketcluster/");

        private static string Read(string name, string fallback)
        {
            string value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? fallback : value;
        }
    }
}
