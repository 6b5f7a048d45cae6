// Stand-in for UnityEngine.Resources (Unity engine): assets by path, as registered by the host, else the game's text
// files under Resources/ beside the program (a CSV file as a TextAsset, as Unity builds the Resources folder in).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class Resources
    {
        private static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();

        // Host side: makes Load(path) return the asset (e.g. a prefab from Host.Prefab).
        public static void Register(string path, Object asset)
        {
            s_Assets[path] = asset;
        }

        internal static void Clear()
        {
            s_Assets.Clear();
        }

        public static Object Load(string path)
        {
            if (!s_Assets.TryGetValue(path, out Object asset))
            {
                string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".csv");
                if (File.Exists(file))
                {
                    asset = new TextAsset(File.ReadAllText(file));
                }
            }
            return asset;
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path) as T;
        }
    }
}
