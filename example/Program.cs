// The start: does the host's part (Unity's player) for the game in src/. Registers the scenes, points the game
// at the stand-in servers (settings in README "Start"), loads "preload", does what its loading screen does
// (PreloadManager.LoadScene), and runs the frame loop in real time; typed lines run on the loop's thread.
using System;
using System.Threading;
using UnityEngine;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Console.WriteLine("server " + Settings.ServerUrl + ", realtime " + Settings.RealtimeUrl + ", device " + SystemInfo.deviceUniqueIdentifier);
            Console.WriteLine(ConsoleCommands.Usage);
            Start();
            bool quit = false;
            var input = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    string typed = line;
                    Host.Post(() => quit |= !ConsoleCommands.Run(typed, Console.WriteLine));
                }
            });
            input.IsBackground = true;
            input.Start();
            var screen = new ScreenWatch(Console.WriteLine);
            Host.RunRealTime(() =>
            {
                screen.Poll();
                return quit;
            });
            screen.Poll();
            Environment.Exit(0);
        }

        // Loads the first scene and starts its loading screen.
        public static void Start()
        {
            Scenes.Scenes.RegisterAll();
            Host.LoadScene(Scenes.Scenes.Preload);
            Host.Frame();
            UnityEngine.Object.FindObjectOfType<PreloadManager>().LoadScene();
        }
    }
}
