// Stand-in for UnityEngine.SceneManagement.Scene (Unity engine): the loaded scene's name, index and root objects.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        private readonly string m_Name;
        private readonly int m_BuildIndex;

        internal Scene(string name, int buildIndex)
        {
            m_Name = name;
            m_BuildIndex = buildIndex;
        }

        public string name
        {
            get { return m_Name; }
        }

        public int buildIndex
        {
            get { return m_BuildIndex; }
        }

        // The scene's live root objects, active or not (not the DontDestroyOnLoad ones, not prefabs).
        public GameObject[] GetRootGameObjects()
        {
            var roots = new List<GameObject>();
            foreach (GameObject go in Lifecycle.Objects)
            {
                if (!go.m_Destroyed && (object)go.transform.parent == null && !go.m_DontDestroy && !go.m_IsAsset)
                {
                    roots.Add(go);
                }
            }
            return roots.ToArray();
        }
    }
}
