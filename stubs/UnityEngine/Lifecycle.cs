// Engine internals of the UnityEngine stand-in (no Unity counterpart): the registries of live objects,
// scripts and coroutines, the by-name calls of Awake/OnEnable/Start/Update/... and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static int FrameCount;
        // While above 0, new GameObjects are prefab assets (Host.Prefab).
        internal static int AssetMode;
        // While not null (a scene load), every component created is recorded here.
        internal static List<Component> Recording;

        [ThreadStatic]
        internal static GameObject PendingOwner;

        private static readonly List<MonoBehaviour> s_StartQueue = new List<MonoBehaviour>();
        private static readonly List<KeyValuePair<Object, float>> s_DestroyQueue = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_Methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        private static int s_Suspend;
        private static List<MonoBehaviour> s_Pending = new List<MonoBehaviour>();

        private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // Creates the component through its (possibly private) parameterless constructor, as Unity does,
        // adds what its [RequireComponent]s name, and wakes it if its object is active.
        internal static Component CreateComponent(GameObject go, Type type, bool addRequired = true)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("AddComponent: '" + type + "' is not a component type that can be added.");
                return null;
            }
            if (type == typeof(Transform) && (object)go.transform != null)
            {
                return go.transform;
            }
            // Only m_Type0 of each RequireComponent is added here, whereas Unity also adds the
            // second and third types that a RequireComponent can name.
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (addRequired && (object)go.GetComponent(req.m_Type0) == null)
                {
                    CreateComponent(go, req.m_Type0);
                }
            }
            GameObject previous = PendingOwner;
            PendingOwner = go;
            Component c;
            try
            {
                c = (Component)Activator.CreateInstance(type, true);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
            finally
            {
                PendingOwner = previous;
            }
            c.m_GameObject = go;
            go.m_Components.Add(c);
            // Prefabs built during a scene load are assets, not the scene's objects: the scene does not fill them.
            if (!go.m_IsAsset)
            {
                Recording?.Add(c);
            }
            if (c is MonoBehaviour mb)
            {
                Behaviours.Add(mb);
                Refresh(mb);
            }
            return c;
        }

        // Holds back Awake/OnEnable/OnDisable until the matching Resume (scene load, Instantiate).
        internal static void Suspend()
        {
            s_Suspend++;
        }

        internal static void Resume()
        {
            if (--s_Suspend > 0)
            {
                return;
            }
            List<MonoBehaviour> batch = s_Pending;
            s_Pending = new List<MonoBehaviour>();
            foreach (MonoBehaviour mb in batch)
            {
                if (mb.m_PendingRefresh)
                {
                    Refresh(mb);
                }
            }
        }

        // Brings the script's state in line with its object: Awake once when first active, OnEnable/OnDisable
        // as it becomes active-and-enabled or not, coroutines stopped when its object is inactive.
        internal static void Refresh(MonoBehaviour mb)
        {
            if (mb.m_Destroyed || (object)mb.m_GameObject == null)
            {
                return;
            }
            if (s_Suspend > 0)
            {
                if (!mb.m_PendingRefresh)
                {
                    mb.m_PendingRefresh = true;
                    s_Pending.Add(mb);
                }
                return;
            }
            mb.m_PendingRefresh = false;
            GameObject go = mb.m_GameObject;
            if (go.activeInHierarchy && !mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Call(mb, "Awake");
            }
            bool want = !mb.m_Destroyed && mb.m_Enabled && go.activeInHierarchy;
            if (want && !mb.m_EnableCalled)
            {
                mb.m_EnableCalled = true;
                if (!mb.m_Started && !mb.m_StartQueued)
                {
                    mb.m_StartQueued = true;
                    s_StartQueue.Add(mb);
                }
                Call(mb, "OnEnable");
            }
            else if (!want && mb.m_EnableCalled)
            {
                mb.m_EnableCalled = false;
                Call(mb, "OnDisable");
            }
            if (!go.activeInHierarchy)
            {
                mb.StopAllCoroutines();
            }
        }

        internal static void RefreshTree(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    Refresh(mb);
                }
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                RefreshTree(child.gameObject);
            }
        }

        // The parameterless method of that name, of any access, declared by the script's class or a base
        // class below MonoBehaviour; null if none. Cached per type.
        internal static MethodInfo FindMethod(Type type, string name)
        {
            lock (s_Methods)
            {
                if (!s_Methods.TryGetValue(type, out Dictionary<string, MethodInfo> byName))
                {
                    byName = new Dictionary<string, MethodInfo>();
                    s_Methods[type] = byName;
                }
                if (!byName.TryGetValue(name, out MethodInfo found))
                {
                    for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                    {
                        found = t.GetMethod(name, Declared, null, Type.EmptyTypes, null);
                    }
                    byName[name] = found;
                }
                return found;
            }
        }

        internal static void Call(MonoBehaviour mb, string message)
        {
            MethodInfo m = FindMethod(mb.GetType(), message);
            if (m != null)
            {
                Call(mb, m);
            }
        }

        // Calls it; an exception is logged and the frame goes on. A returned IEnumerator runs as a coroutine.
        internal static void Call(MonoBehaviour mb, MethodInfo m)
        {
            try
            {
                object result = m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, null, null);
                if (result is IEnumerator routine && !mb.m_Destroyed && mb.gameObject.activeInHierarchy)
                {
                    mb.StartCoroutine(routine);
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        // Sends a one-argument message (e.g. OnTriggerEnter(Collider)) to every script on the object.
        internal static void SendMessage(GameObject go, string message, object arg)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.m_Destroyed)
                {
                    continue;
                }
                for (Type t = mb.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    // Only a method that takes the argument is found here, whereas Unity also
                    // calls OnCollisionEnter and its kin when they are declared without their
                    // Collision parameter.
                    MethodInfo m = t.GetMethod(message, Declared, null, new[] { arg.GetType() }, null);
                    if (m != null)
                    {
                        try
                        {
                            m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, new[] { arg }, null);
                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e);
                        }
                        break;
                    }
                }
            }
        }

        // Start, once, before the first Update of each script that is active and enabled.
        internal static void RunStarts()
        {
            MonoBehaviour[] batch = s_StartQueue.ToArray();
            s_StartQueue.Clear();
            foreach (MonoBehaviour mb in batch)
            {
                mb.m_StartQueued = false;
                if (mb.m_Destroyed || mb.m_Started || !mb.m_EnableCalled)
                {
                    continue;
                }
                mb.m_Started = true;
                Call(mb, "Start");
            }
        }

        // Update, FixedUpdate or LateUpdate of every started, active and enabled script.
        internal static void RunMessage(string message)
        {
            foreach (MonoBehaviour mb in Behaviours.ToArray())
            {
                if (mb.m_Destroyed || !mb.m_EnableCalled || !mb.m_Started)
                {
                    continue;
                }
                MethodInfo m = FindMethod(mb.GetType(), message);
                if (m != null)
                {
                    Call(mb, m);
                }
            }
        }

        internal static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in Coroutines.ToArray())
            {
                bool ready = endOfFrame ? !c.done && c.wait == Coroutine.Wait.EndOfFrame : c.ReadyInUpdate();
                if (ready)
                {
                    c.Step();
                }
            }
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            s_DestroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void ProcessDestroyQueue()
        {
            var due = new List<Object>();
            s_DestroyQueue.RemoveAll(e =>
            {
                if (e.Value > Time.time)
                {
                    return false;
                }
                due.Add(e.Key);
                return true;
            });
            foreach (Object obj in due)
            {
                DestroyNow(obj);
            }
        }

        // Destroys now: OnDisable then OnDestroy (for scripts that were awake) through the hierarchy.
        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj))
            {
                return;
            }
            if (obj is GameObject go)
            {
                var all = new List<GameObject>();
                Collect(go, all);
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.m_Components.ToArray())
                    {
                        if (c is MonoBehaviour mb && mb.m_EnableCalled && !mb.m_Destroyed)
                        {
                            mb.m_EnableCalled = false;
                            Call(mb, "OnDisable");
                        }
                    }
                }
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.m_Components.ToArray())
                    {
                        DestroyComponent(c);
                    }
                    g.m_Destroyed = true;
                }
                Transform parent = go.transform.m_Parent;
                if ((object)parent != null)
                {
                    RemoveRef(parent.m_Children, go.transform);
                }
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed; destroy the GameObject.");
            }
            else if (obj is Component comp)
            {
                DestroyComponent(comp);
                RemoveRef(comp.m_GameObject.m_Components, comp);
            }
            else
            {
                obj.m_Destroyed = true;
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c.m_Destroyed)
            {
                return;
            }
            if (c is MonoBehaviour mb)
            {
                if (mb.m_EnableCalled)
                {
                    mb.m_EnableCalled = false;
                    Call(mb, "OnDisable");
                }
                mb.StopAllCoroutines();
                if (mb.m_Awoken)
                {
                    Call(mb, "OnDestroy");
                }
            }
            c.m_Destroyed = true;
        }

        // List.Remove compares with Object.Equals, for which all destroyed objects are equal (null).
        internal static void RemoveRef<T>(List<T> list, T item) where T : class
        {
            int i = list.FindIndex(x => ReferenceEquals(x, item));
            if (i >= 0)
            {
                list.RemoveAt(i);
            }
        }

        private static void Collect(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                Collect(child.gameObject, all);
            }
        }

        // Drops destroyed objects, scripts and finished coroutines from the registries.
        internal static void Compact()
        {
            Objects.RemoveAll(o => o.m_Destroyed);
            Behaviours.RemoveAll(b => b.m_Destroyed);
            Coroutines.RemoveAll(c => c.done);
        }

        // Destroys everything (prefabs and kept objects too) and forgets all state.
        internal static void Clear()
        {
            s_Suspend = 0;
            s_Pending.Clear();
            AssetMode = 0;
            Recording = null;
            foreach (GameObject go in Objects.ToArray())
            {
                if ((object)go.transform.m_Parent == null)
                {
                    DestroyNow(go);
                }
            }
            foreach (GameObject go in Objects.ToArray())
            {
                DestroyNow(go);
            }
            Objects.Clear();
            Behaviours.Clear();
            Coroutines.Clear();
            s_StartQueue.Clear();
            s_DestroyQueue.Clear();
            FrameCount = 0;
        }
    }
}
