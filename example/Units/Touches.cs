// The touch screen during a match (EasyTouch and the mouse fed at screen pixels, 0,0 bottom-left): a tap, or a
// drag from one point to another and release, played one step per frame, each between two frames (before the
// frame's Start and Update, as EasyTouch feeds them). Also where each unit shows on screen, for a typed touch.
// The console's "touch", "drag" and "units" lines come here.
using System;
using System.Collections.Generic;
using HedgehogTeam.EasyTouch;
using UnityEngine;

namespace Example.Units
{
    public static class Touches
    {
        private static readonly Queue<Action> s_Steps = new Queue<Action>();

        // Steps still to play (one per frame).
        public static int Pending => s_Steps.Count;

        public const string Usage = "touch <x> <y> | drag <x1> <y1> <x2> <y2> | units   (screen pixels, 0 0 bottom-left)";

        // A typed "touch x y", "drag x1 y1 x2 y2" or "units" line; false for any other line.
        public static bool Command(string line, Action<string> write)
        {
            string[] w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var n = new List<float>();
            for (int i = 1; i < w.Length; i++)
            {
                n.Add(float.TryParse(w[i], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float v) ? v : float.NaN);
            }
            switch (w.Length > 0 ? w[0] : "")
            {
                case "touch" when n.Count == 2 && !n.Contains(float.NaN):
                    Tap(new Vector2(n[0], n[1]));
                    return true;
                case "drag" when n.Count == 4 && !n.Contains(float.NaN):
                    Drag(new Vector2(n[0], n[1]), new Vector2(n[2], n[3]));
                    return true;
                case "units":
                    foreach (string unit in Units())
                    {
                        write(unit);
                    }
                    return true;
                case "touch":
                case "drag":
                    write("? " + Usage);
                    return true;
            }
            return false;
        }

        // What EasyTouch sends for a tap: the touch start, the touch held (a frame or two), the touch up. (The game
        // listens for no On_SimpleTap.)
        public static void Tap(Vector2 at)
        {
            Step(() => Press(at, EasyTouch.EvtType.On_TouchStart, true));
            Step(() => Press(at, EasyTouch.EvtType.On_TouchDown, true));
            Step(() => Press(at, EasyTouch.EvtType.On_TouchDown, true));
            Step(() => Press(at, EasyTouch.EvtType.On_TouchUp, false));
        }

        public static void Drag(Vector2 from, Vector2 to)
        {
            Step(() => Press(from, EasyTouch.EvtType.On_TouchStart, true));
            const int moves = 10;
            for (int i = 1; i <= moves; i++)
            {
                float t = i / (float)moves;
                var at = new Vector2(from.x + (to.x - from.x) * t, from.y + (to.y - from.y) * t);
                Step(() => Press(at, i == 1 ? EasyTouch.EvtType.On_DragStart : EasyTouch.EvtType.On_Drag, true));
            }
            for (int i = 0; i < 3; i++)
            {
                Step(() => Press(to, EasyTouch.EvtType.On_Drag, true));
            }
            Step(() => Press(to, EasyTouch.EvtType.On_TouchUp, false));
        }

        // Where a world point shows on the main camera's screen (seen along the camera's forward, its right and up
        // the screen's).
        public static Vector2 OnScreen(Vector3 world)
        {
            Camera cam = Camera.main;
            Vector3 c = Quaternion.Inverse(cam.transform.rotation) * (world - cam.transform.position);
            float halfH = cam.orthographicSize;
            float halfW = halfH * cam.aspect;
            return new Vector2(c.x / halfW * 0.5f * Screen.width + Screen.width / 2f,
                c.y / halfH * 0.5f * Screen.height + Screen.height / 2f);
        }

        // The units in play, with their side, health and screen point.
        public static IEnumerable<string> Units()
        {
            foreach (Army army in UnityEngine.Object.FindObjectsOfType<Army>())
            {
                Vector2 p = OnScreen(army.transform.position);
                yield return army.armyName + " " + army.PlayerType + " health " + army.Health + "/" + army.MaxHealth + (army.Dead ? " dead" : "") +
                             " at " + (int)Math.Round(p.x) + " " + (int)Math.Round(p.y) +
                             " " + army.DragType.ToString().ToLowerInvariant();
            }
        }

        private static void Press(Vector2 at, EasyTouch.EvtType type, bool down)
        {
            Input.SetMouse(new Vector3(at.x, at.y, 0f), down);
            EasyTouch.Feed(type, at);
        }

        private static void Step(Action step)
        {
            s_Steps.Enqueue(step);
            Player.Ensure();
        }

        // Hands one queued step each frame to the host, which plays it at the start of the next frame (kept across
        // scene loads).
        private class Player : MonoBehaviour
        {
            private static Player s_Instance;
            private static bool s_Posted;

            public static void Ensure()
            {
                if (s_Instance == null)
                {
                    var go = new GameObject("TouchScreen");
                    UnityEngine.Object.DontDestroyOnLoad(go);
                    s_Instance = go.AddComponent<Player>();
                    s_Posted = false;
                }
            }

            private void LateUpdate()
            {
                if (s_Steps.Count > 0 && !s_Posted)
                {
                    s_Posted = true;
                    Host.Post(() =>
                    {
                        s_Posted = false;
                        if (s_Steps.Count > 0)
                        {
                            s_Steps.Dequeue()();
                        }
                    });
                }
            }
        }
    }
}
