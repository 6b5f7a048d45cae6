// Stand-in for UnityEngine.SceneManagement.SceneManager (Unity engine): scenes are builders registered by
// the host; loading one (at the end of the frame) destroys the objects not kept with DontDestroyOnLoad,
// runs the builder, fills the serialized fields it left null, then wakes the new objects.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public class SceneManager
    {
        private sealed class Entry
        {
            public string name;
            public int buildIndex;
            public Action builder;
        }

        private static readonly List<Entry> s_Scenes = new List<Entry>();
        private static Scene s_Active = new Scene(null, -1);
        private static Entry s_Pending;
        private static AsyncOperation s_PendingOperation;

        // Host side: a scene is its builder, which creates the scene's objects and components.
        public static void Register(string name, int buildIndex, Action builder)
        {
            s_Scenes.RemoveAll(e => e.name == name || e.buildIndex == buildIndex);
            s_Scenes.Add(new Entry { name = name, buildIndex = buildIndex, builder = builder });
        }

        public static Scene GetActiveScene()
        {
            return s_Active;
        }

        public static void LoadScene(string sceneName)
        {
            Queue(s_Scenes.Find(e => e.name == sceneName), sceneName, null);
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            Queue(s_Scenes.Find(e => e.buildIndex == sceneBuildIndex), "#" + sceneBuildIndex, null);
        }

        // Progress reaches 0.9 at the end of the next frame; the switch happens at the end of a frame
        // in which allowSceneActivation is true.
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            Queue(s_Scenes.Find(e => e.name == sceneName), sceneName, op);
            return op;
        }

        private static void Queue(Entry entry, string what, AsyncOperation op)
        {
            if (entry == null)
            {
                Debug.LogError("Scene '" + what + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            s_Pending = entry;
            s_PendingOperation = op;
        }

        // Called by the frame loop at the end of each frame.
        internal static void ProcessPending()
        {
            if (s_Pending == null)
            {
                return;
            }
            AsyncOperation op = s_PendingOperation;
            if (op != null && (op.m_Progress < 0.9f || !op.allowSceneActivation))
            {
                op.m_Progress = 0.9f;
                return;
            }
            Entry entry = s_Pending;
            s_Pending = null;
            s_PendingOperation = null;
            LoadNow(entry.name);
            if (op != null)
            {
                op.m_IsDone = true;
            }
        }

        // Loads at once (the host's first scene, tests).
        internal static void LoadNow(string sceneName)
        {
            Entry entry = s_Scenes.Find(e => e.name == sceneName);
            if (entry == null)
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            foreach (GameObject go in Lifecycle.Objects.ToArray())
            {
                if (!go.m_Destroyed && (object)go.transform.parent == null && !go.m_DontDestroy && !go.m_IsAsset)
                {
                    Lifecycle.DestroyNow(go);
                }
            }
            s_Active = new Scene(entry.name, entry.buildIndex);
            var created = new List<Component>();
            Lifecycle.Suspend();
            try
            {
                Lifecycle.Recording = created;
                try
                {
                    entry.builder?.Invoke();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                Lifecycle.Recording = null;
                SerializedFields.Fill(created);
            }
            finally
            {
                Lifecycle.Recording = null;
                Lifecycle.Resume();
            }
        }

        // Forgets the active and pending scene (Host.Reset); registered scenes stay.
        internal static void Clear()
        {
            s_Active = new Scene(null, -1);
            s_Pending = null;
            s_PendingOperation = null;
        }
    }
}
