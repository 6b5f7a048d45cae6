// Engine internals of the UnityEngine stand-in (no Unity counterpart): what a scene file would have set.
// After a scene builder runs, each serialized field (public or [SerializeField]) it left null is filled:
// - a component or GameObject field: the scene object whose name matches the field's (case ignored, leading
//   "m_"/"_" dropped; one under the field's own object first), else the only scene object of that type (not
//   for Transform), else a new blank child object named after the field (with the component; one per game
//   type, shared by the fields of that type);
// - a List or array: an empty one; a [Serializable] class of the game: a new one, its own fields filled alike;
// - anything else (strings, other assets, interfaces) stays null.
// Objects created here are filled too, down to a few levels.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class SerializedFields
    {
        private const int MaxDepth = 3;
        // The blank objects made by this fill, which are not "the scene's objects".
        private static readonly HashSet<GameObject> s_Made = new HashSet<GameObject>(ReferenceEqualityComparer.Instance);
        private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static void Fill(List<Component> created)
        {
            var work = new Queue<KeyValuePair<Component, int>>();
            foreach (Component c in created)
            {
                work.Enqueue(new KeyValuePair<Component, int>(c, 0));
            }
            var done = new HashSet<Component>();
            var madeGameTypes = new Dictionary<Type, Component>();
            s_Made.Clear();
            while (work.Count > 0)
            {
                KeyValuePair<Component, int> item = work.Dequeue();
                Component c = item.Key;
                if (Object.IsNull(c) || !done.Add(c))
                {
                    continue;
                }
                foreach (FieldInfo f in Fields(c.GetType(), true))
                {
                    if (f.FieldType.IsValueType || f.GetValue(c) != null)
                    {
                        continue;
                    }
                    object value = Make(c, f, item.Value, work, madeGameTypes);
                    if (value != null)
                    {
                        f.SetValue(c, value);
                    }
                }
            }
        }

        // The serialized instance fields, from the type down to (not into) the engine's base classes.
        private static IEnumerable<FieldInfo> Fields(Type type, bool stopAtEngine)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                if (stopAtEngine && (t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(Object)))
                {
                    yield break;
                }
                foreach (FieldInfo f in t.GetFields(Declared))
                {
                    bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField), false);
                    if (serialized && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false)
                        && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                    {
                        yield return f;
                    }
                }
            }
        }

        private static object Make(Component owner, FieldInfo f, int depth, Queue<KeyValuePair<Component, int>> work, Dictionary<Type, Component> madeGameTypes)
        {
            Type ft = f.FieldType;
            bool asset = owner.gameObject.IsAsset;
            if (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft))
            {
                Component found = asset ? null : FindInScene(owner, ft == typeof(GameObject) ? typeof(Transform) : ft, f.Name);
                if (found != null)
                {
                    return ft == typeof(GameObject) ? (object)found.gameObject : found;
                }
                bool gameType = ft.Assembly != typeof(Object).Assembly;
                if (gameType && madeGameTypes.TryGetValue(ft, out Component made))
                {
                    return made;
                }
                if (depth >= MaxDepth || ft.IsAbstract)
                {
                    return null;
                }
                var child = new GameObject(f.Name);
                s_Made.Add(child);
                child.transform.SetParent(owner.transform, false);
                if (ft == typeof(GameObject))
                {
                    return child;
                }
                Component comp = ft == typeof(Transform) ? child.transform : child.AddComponent(ft);
                if (gameType && comp != null)
                {
                    madeGameTypes[ft] = comp;
                }
                foreach (Component cc in child.m_Components)
                {
                    work.Enqueue(new KeyValuePair<Component, int>(cc, depth + 1));
                }
                return comp;
            }
            return MakePlain(ft, depth);
        }

        // Empty lists and arrays, and new [Serializable] game classes with their own fields filled.
        private static object MakePlain(Type ft, int depth)
        {
            if (ft.IsArray)
            {
                return Array.CreateInstance(ft.GetElementType(), 0);
            }
            if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Activator.CreateInstance(ft);
            }
            if (depth >= MaxDepth || !ft.IsClass || ft.IsAbstract || typeof(Object).IsAssignableFrom(ft)
                || !ft.IsDefined(typeof(SerializableAttribute), false) || IsSystemType(ft)
                || ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
            {
                return null;
            }
            object o = Activator.CreateInstance(ft, true);
            foreach (FieldInfo f in Fields(ft, false))
            {
                if (!f.FieldType.IsValueType && f.GetValue(o) == null)
                {
                    object value = MakePlain(f.FieldType, depth + 1);
                    if (value != null)
                    {
                        f.SetValue(o, value);
                    }
                }
            }
            return o;
        }

        internal static bool IsSystemType(Type t)
        {
            string assembly = t.Assembly.GetName().Name;
            return t.Assembly == typeof(object).Assembly || assembly.StartsWith("System") || assembly.StartsWith("Microsoft") || assembly.StartsWith("Newtonsoft");
        }

        private static Component FindInScene(Component owner, Type type, string fieldName)
        {
            string key = Normalize(fieldName);
            Component byName = null;
            Component only = null;
            int count = 0;
            foreach (GameObject go in Lifecycle.Objects)
            {
                if (go.m_Destroyed || go.IsAsset || Root(go).m_DontDestroy || s_Made.Contains(go))
                {
                    continue;
                }
                Component c = go.GetComponent(type);
                if (c == null || (object)c == owner)
                {
                    continue;
                }
                count++;
                only = c;
                if (Normalize(go.name) == key && (byName == null || IsUnder(go, owner.gameObject)))
                {
                    byName = c;
                }
            }
            if (byName != null)
            {
                return byName;
            }
            return count == 1 && type != typeof(Transform) ? only : null;
        }

        private static GameObject Root(GameObject go)
        {
            Transform t = go.transform;
            while ((object)t.m_Parent != null)
            {
                t = t.m_Parent;
            }
            return t.gameObject;
        }

        private static bool IsUnder(GameObject go, GameObject ancestor)
        {
            for (Transform t = go.transform; (object)t != null; t = t.m_Parent)
            {
                if ((object)t.gameObject == ancestor)
                {
                    return true;
                }
            }
            return false;
        }

        private static string Normalize(string name)
        {
            string s = (name ?? "").Replace(" ", "").ToLowerInvariant();
            if (s.StartsWith("m_"))
            {
                s = s.Substring(2);
            }
            return s.TrimStart('_');
        }
    }
}
