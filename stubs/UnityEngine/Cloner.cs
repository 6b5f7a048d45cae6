// Engine internals of the UnityEngine stand-in (no Unity counterpart): Object.Instantiate. A GameObject is
// cloned with its children and components; every field is copied, lists, arrays and [Serializable] game
// classes as new copies, and any reference to an object or component inside the cloned hierarchy (also the
// target of a delegate) is pointed at its clone. The clones wake (Awake/OnEnable) before Instantiate returns.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly MethodInfo s_MemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        private static readonly Dictionary<Type, bool> s_HasRefs = new Dictionary<Type, bool>();

        internal static Object Instantiate(Object original, Transform parent, bool placed, Vector3 position, Quaternion rotation)
        {
            if (Object.IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject go = original as GameObject ?? (original as Component)?.gameObject;
            if ((object)go == null)
            {
                Object copy = original.CloneObject();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var components = new List<KeyValuePair<Component, Component>>();
            GameObject clone;
            Lifecycle.Suspend();
            try
            {
                clone = CloneTree(go, map, components);
                clone.m_IsAsset = Lifecycle.AssetMode > 0;
                clone.name = go.name + "(Clone)";
                var visited = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
                foreach (KeyValuePair<Component, Component> pair in components)
                {
                    CopyFields(pair.Key, pair.Value, map, visited);
                }
                Transform t = clone.transform;
                if ((object)parent != null)
                {
                    t.SetParent(parent, false);
                }
                else if ((object)go.transform.m_Parent != null)
                {
                    t.position = go.transform.position;
                    t.rotation = go.transform.rotation;
                    t.localScale = go.transform.lossyScale;
                }
                if (placed)
                {
                    t.position = position;
                    t.rotation = rotation;
                }
            }
            finally
            {
                Lifecycle.Resume();
            }
            return original is GameObject ? clone : (Object)map[original];
        }

        private static GameObject CloneTree(GameObject go, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> components)
        {
            var clone = new GameObject(go.name);
            clone.m_IsAsset = false;
            clone.m_ActiveSelf = go.m_ActiveSelf;
            clone.tag = go.tag;
            map[go] = clone;
            map[go.transform] = clone.transform;
            clone.transform.localPosition = go.transform.localPosition;
            clone.transform.localRotation = go.transform.localRotation;
            clone.transform.localScale = go.transform.localScale;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is Transform || c.m_Destroyed)
                {
                    continue;
                }
                Component cc = Lifecycle.CreateComponent(clone, c.GetType(), false);
                if (cc != null)
                {
                    map[c] = cc;
                    components.Add(new KeyValuePair<Component, Component>(c, cc));
                }
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                if (child.gameObject.m_Destroyed)
                {
                    continue;
                }
                GameObject cc = CloneTree(child.gameObject, map, components);
                cc.transform.m_Parent = clone.transform;
                clone.transform.m_Children.Add(cc.transform);
            }
            return clone;
        }

        private static void CopyFields(Component from, Component to, Dictionary<object, object> map, Dictionary<object, object> visited)
        {
            if (from is Behaviour b)
            {
                ((Behaviour)to).m_Enabled = b.m_Enabled;
            }
            for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Declared))
                {
                    // Every declared field is copied, private fields and auto-property backing
                    // fields included, while Unity's Instantiate copies only serialized fields
                    // (public or [SerializeField]) and leaves the rest of a clone at their initial
                    // values.
                    f.SetValue(to, Copy(f.GetValue(from), map, visited));
                }
            }
        }

        private static object Copy(object value, Dictionary<object, object> map, Dictionary<object, object> visited)
        {
            if (value == null)
            {
                return null;
            }
            if (value is Object uo)
            {
                return map.TryGetValue(uo, out object mapped) ? mapped : uo;
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || value is decimal)
            {
                return value;
            }
            if (value is Delegate d)
            {
                // Unity does not serialize delegates, so its clone keeps a delegate field as
                // constructed instead of getting a remapped copy of the original's.
                return Remap(d, map);
            }
            if (t.IsValueType)
            {
                if (!HasRefs(t))
                {
                    return value;
                }
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    f.SetValue(value, Copy(f.GetValue(value), map, visited));
                }
                return value;
            }
            // An object reached twice maps to one copy through visited, so sharing survives here,
            // while Unity's default serialization (without [SerializeReference]) turns each such
            // reference into a separate copy.
            if (visited.TryGetValue(value, out object seen))
            {
                return seen;
            }
            if (value is Array array && array.Rank == 1)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                visited[value] = copy;
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(Copy(array.GetValue(i), map, visited), i);
                }
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(t);
                visited[value] = copy;
                foreach (object item in (IList)value)
                {
                    copy.Add(Copy(item, map, visited));
                }
                return copy;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && !SerializedFields.IsSystemType(t))
            {
                object copy = s_MemberwiseClone.Invoke(value, null);
                visited[value] = copy;
                for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                {
                    foreach (FieldInfo f in bt.GetFields(Declared))
                    {
                        f.SetValue(copy, Copy(f.GetValue(copy), map, visited));
                    }
                }
                return copy;
            }
            // Any other reference, such as a Dictionary or a HashSet, is shared with the original
            // here, while Unity does not serialize those and its clone keeps what the constructor
            // made.
            return value;
        }

        // A delegate whose target is in the cloned hierarchy now calls the clone.
        private static Delegate Remap(Delegate d, Dictionary<object, object> map)
        {
            Delegate result = null;
            foreach (Delegate part in d.GetInvocationList())
            {
                Delegate mapped = part;
                if (part.Target is Object target && map.TryGetValue(target, out object clone))
                {
                    mapped = Delegate.CreateDelegate(part.GetType(), clone, part.Method);
                }
                result = Delegate.Combine(result, mapped);
            }
            return result;
        }

        private static bool HasRefs(Type t)
        {
            lock (s_HasRefs)
            {
                if (s_HasRefs.TryGetValue(t, out bool has))
                {
                    return has;
                }
                s_HasRefs[t] = false;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    Type ft = f.FieldType;
                    if (!(ft.IsPrimitive || ft.IsEnum || ft == typeof(string) || ft == typeof(decimal) || (ft.IsValueType && ft != t && !HasRefs(ft))))
                    {
                        has = true;
                        break;
                    }
                }
                s_HasRefs[t] = has;
                return has;
            }
        }
    }
}
