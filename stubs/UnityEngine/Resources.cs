// Stand-in for UnityEngine.Resources (Unity engine): assets by path, as registered by the host.
using System.Collections.Generic;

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
            s_Assets.TryGetValue(path, out Object asset);
            return asset;
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path) as T;
        }
    }
}
