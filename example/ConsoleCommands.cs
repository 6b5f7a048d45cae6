// Typed lines, run on the frame loop's thread: what a tap does in NGUI (the OnClick message to the tapped
// object, whose UIButton runs its onClick delegates), typing into a UIInput, moving a UISlider or picking a
// UIPopupList choice, a drag with the pointer, or a direct call of the handler a scene button is wired to. A name
// may end in #n: the nth of the active objects with that name or path (1-based).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Example
{
    public static class ConsoleCommands
    {
        private const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static readonly string Usage =
            "commands: press <Button> | type <Input> <text> | type <Slider> <value> | type <Popup> <choice> | move <Object> <dx> <dy> | <Object>.<Method> [arg] | help | quit   (names or paths of active objects; #n picks the nth of several)\n" +
            "match:    " + Units.Touches.Usage;

        // Runs one line; false when it asks to quit.
        public static bool Run(string line, Action<string> write)
        {
            line = (line ?? "").Trim();
            if (line.Length == 0)
            {
                return true;
            }
            if (Units.Touches.Command(line, write))
            {
                return true;
            }
            string[] words = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            switch (words[0])
            {
                case "quit":
                case "exit":
                    return false;
                case "help":
                    write(Usage);
                    Transform[] active = UnityEngine.Object.FindObjectsOfType<Transform>();
                    foreach (UIButton b in UnityEngine.Object.FindObjectsOfType<UIButton>())
                    {
                        string path = ScreenWatch.Path(b.gameObject);
                        List<GameObject> same = Matches(active, path);
                        write("  button " + path + (same.Count > 1 ? "#" + (same.IndexOf(b.gameObject) + 1) : ""));
                    }
                    return true;
                case "press":
                    if (words.Length > 1)
                    {
                        Press(words[1], write);
                        return true;
                    }
                    break;
                case "move":
                    string[] move = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    if (move.Length == 4)
                    {
                        Move(move[1], float.Parse(move[2], System.Globalization.CultureInfo.InvariantCulture),
                            float.Parse(move[3], System.Globalization.CultureInfo.InvariantCulture), write);
                        return true;
                    }
                    break;
                case "type":
                    if (words.Length > 1)
                    {
                        GameObject typed = Find(words[1]);
                        UIInput input = typed?.GetComponent<UIInput>();
                        UISlider slider = typed?.GetComponent<UISlider>();
                        UIPopupList popup = typed?.GetComponent<UIPopupList>();
                        if (input != null)
                        {
                            input.value = words.Length > 2 ? words[2] : "";
                        }
                        else if (slider != null && words.Length > 2)
                        {
                            slider.value = float.Parse(words[2], System.Globalization.CultureInfo.InvariantCulture);
                        }
                        else if (popup != null && words.Length > 2)
                        {
                            popup.value = words[2];
                        }
                        else
                        {
                            write("no active input, slider or popup " + words[1]);
                        }
                        return true;
                    }
                    break;
                default:
                    int dot = words[0].LastIndexOf('.');
                    if (dot > 0)
                    {
                        string arg = line.Substring(words[0].Length).Trim();
                        Call(words[0].Substring(0, dot), words[0].Substring(dot + 1), arg.Length > 0 ? arg : null, write);
                        return true;
                    }
                    break;
            }
            write("? " + Usage);
            return true;
        }

        // The active object with that name, or whose path ends with it ("Dialog/OkPanel/OkButton"); with #n the nth.
        public static GameObject Find(string nameOrPath)
        {
            return Match(UnityEngine.Object.FindObjectsOfType<Transform>(), nameOrPath);
        }

        // The same among hidden objects too (a page given as an argument, e.g. MainManager.ShowGo SettingPanel).
        public static GameObject FindAny(string nameOrPath)
        {
            var all = new List<Transform>();
            var stack = new Stack<Transform>(UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null));
            while (stack.Count > 0)
            {
                Transform t = stack.Pop();
                all.Add(t);
                for (int i = t.childCount - 1; i >= 0; i--)
                {
                    stack.Push(t.GetChild(i));
                }
            }
            return Find(nameOrPath) ?? Match(all, nameOrPath);
        }

        private static GameObject Match(IEnumerable<Transform> candidates, string nameOrPath)
        {
            int n = 1;
            int hash = nameOrPath.LastIndexOf('#');
            if (hash > 0 && int.TryParse(nameOrPath.Substring(hash + 1), out int nth) && nth > 0)
            {
                n = nth;
                nameOrPath = nameOrPath.Substring(0, hash);
            }
            return Matches(candidates, nameOrPath).Skip(n - 1).FirstOrDefault();
        }

        // The objects with that name or whose path ends with it, in the order the name's #n counts.
        private static List<GameObject> Matches(IEnumerable<Transform> candidates, string nameOrPath)
        {
            return candidates.Select(t => t.gameObject)
                .Where(go => go.name == nameOrPath || ("/" + ScreenWatch.Path(go)).EndsWith("/" + nameOrPath)).ToList();
        }

        // A tap: NGUI sends OnClick to every script of the object (a UIButton runs its onClick list).
        public static void Press(string name, Action<string> write)
        {
            GameObject go = Find(name);
            if (go == null)
            {
                write("no active object " + name);
                return;
            }
            foreach (MonoBehaviour script in go.GetComponents<MonoBehaviour>())
            {
                script.GetType().GetMethod("OnClick", Any, null, Type.EmptyTypes, null)?.Invoke(script, null);
            }
        }

        // A drag of a menu item (a deck card) by dx, dy in its parent's units: NGUI sends OnDragStart, OnDrag(delta)
        // and OnDragEnd to the object's scripts, and the pointer (Input.mousePosition) goes with the drag, from the
        // object's point on the main camera's screen to the point dx, dy away.
        public static void Move(string name, float dx, float dy, Action<string> write)
        {
            GameObject go = Find(name);
            if (go == null)
            {
                write("no active object " + name);
                return;
            }
            Vector3 from = go.transform.position;
            Transform parent = go.transform.parent;
            Vector3 to = parent == null ? from + new Vector3(dx, dy, 0f)
                : parent.localToWorldMatrix.MultiplyPoint3x4(go.transform.localPosition + new Vector3(dx, dy, 0f));
            foreach (var message in new[] { "OnDragStart", "OnDrag", "OnDragEnd" })
            {
                if (message != "OnDragEnd")
                {
                    Pointer(message == "OnDragStart" ? from : to);
                }
                foreach (MonoBehaviour script in go.GetComponents<MonoBehaviour>())
                {
                    MethodInfo m = null;
                    for (Type t = script.GetType(); m == null && t != null; t = t.BaseType)
                    {
                        m = t.GetMethods(Any | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == message);
                    }
                    m?.Invoke(script, m.GetParameters().Length == 0 ? null : new object[] { new Vector2(dx, dy) });
                }
            }
        }

        // Puts the pointer on a world point as the main camera shows it (z: its distance in front of the camera).
        private static void Pointer(Vector3 world)
        {
            Camera cam = Camera.main;
            if (cam != null)
            {
                Vector2 p = Units.Touches.OnScreen(world);
                Input.SetMousePosition(new Vector3(p.x, p.y, world.z - cam.transform.position.z));
            }
        }

        // Calls the method (any access, no parameter or one) on the first script of the object that has it.
        public static void Call(string name, string method, string arg, Action<string> write)
        {
            GameObject go = Find(name);
            if (go == null)
            {
                write("no active object " + name);
                return;
            }
            foreach (MonoBehaviour script in go.GetComponents<MonoBehaviour>())
            {
                foreach (MethodInfo m in script.GetType().GetMethods(Any).Where(m => m.Name == method))
                {
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == (arg == null ? 0 : 1))
                    {
                        object result;
                        try
                        {
                            result = m.Invoke(script, arg == null ? null : new[] { Convert(arg, ps[0].ParameterType) });
                        }
                        catch (TargetInvocationException e)
                        {
                            Debug.LogException(e.InnerException);
                            return;
                        }
                        if (result is System.Collections.IEnumerator routine)
                        {
                            script.StartCoroutine(routine);
                        }
                        return;
                    }
                }
            }
            write("no method " + method + (arg == null ? "()" : "(arg)") + " on " + name);
        }

        private static object Convert(string arg, Type type)
        {
            if (type == typeof(GameObject))
            {
                return FindAny(arg);
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                return FindAny(arg)?.GetComponent(type);
            }
            return type.IsEnum ? Enum.Parse(type, arg, true) : System.Convert.ChangeType(arg, type, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
