// Shared setup for tests that run the game: the stand-in server in-process on a free port, and a fresh start of
// the game through the example's scenes (engine reset, the game's process-wide statics back to their start values).
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using Example;
using Example.Scenes;
using GameServer;
using Server;
using UnityEngine;
using UnityEngine.SceneManagement;

public sealed class Game : IDisposable
{
    public readonly GameServerHost.Running Server = GameServerHost.Start(0);

    // A first launch on this device: preload, then what its loading screen calls.
    public void Launch(string deviceId = "device-0001")
    {
        Host.Reset();
        PlayerPrefs.DeleteAll();
        typeof(ServerManager).GetField("_created", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        User.Instance = null;
        GameConstants.TutorialMode = false;
        Settings.ServerUrl = Server.Url;
        Settings.RealtimeUrl = Server.RealtimeUrl;
        SystemInfo.deviceUniqueIdentifier = deviceId;
        Example.Program.Start();
    }

    // Runs frames (game time 1/60 s each, a little real time for the server's replies) until the condition holds.
    public bool RunUntil(Func<bool> condition, double realSeconds = 20)
    {
        var clock = Stopwatch.StartNew();
        while (!condition())
        {
            if (clock.Elapsed.TotalSeconds > realSeconds)
            {
                return false;
            }
            Host.Frame();
            Thread.Sleep(1);
        }
        return true;
    }

    public static string Scene => SceneManager.GetActiveScene().name;

    // The active object with that name or path, as a typed console line finds it.
    public static GameObject Find(string nameOrPath) => ConsoleCommands.Find(nameOrPath);

    public static string Text(string nameOrPath) => Find(nameOrPath)?.GetComponent<UILabel>()?.text;

    public static void Type(string line) => ConsoleCommands.Run(line, Console.WriteLine);

    public void Dispose()
    {
        // The realtime socket would go on reconnecting to the stopped server in later tests.
        SocketClusterServer.SocketManager.instance?.Close();
        Host.Reset();
        Server.Dispose();
    }
}
