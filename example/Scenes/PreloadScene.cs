// Scene "preload" (index 0): the services kept across scenes (server access, analytics, realtime socket)
// and the loading screen (PreloadManager with its progress bar, the dialog box).
using Server;
using SocketClusterServer;
using UnityEngine;

namespace Example.Scenes
{
    public static class PreloadScene
    {
        public static void Create()
        {
            GameObject server = Build.Obj("ServerManager", null, typeof(ServerManager), typeof(RequestManager));
            server.GetComponent<ServerManager>().serverUri = Settings.ServerUrl;
            Build.Obj("GoogleAnalyticManager", null, typeof(GoogleAnalyticManager), typeof(GoogleAnalyticsV4));
            Build.Obj("SocketManager", null, typeof(SocketManager)).GetComponent<SocketManager>().url = Settings.RealtimeUrl;

            GameObject ui = Build.Obj("UI Root", null);
            GameObject loading = Build.Panel("LoadingScreen", ui, true, typeof(PreloadManager), typeof(LanguageManager));
            Build.Obj("LoadingProgress", loading, typeof(UIProgressBar));
            DialogBoxObjects.Create(ui);
        }
    }
}
