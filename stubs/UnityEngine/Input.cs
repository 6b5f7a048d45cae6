// Stand-in for UnityEngine.Input (Unity engine): mouse and keys, fed by the host through SetMousePosition,
// SetMouseButton and SetKey. Down/Up are true during the first frame (the host loop's frame count) in which the game
// asks after the change; a press and release between two frames gives both Down and Up in the next frame.
// Main thread only, like Unity's.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private class State
        {
            public bool held;
            public bool downPending;
            public bool upPending;
            public bool down;
            public bool up;
        }

        private static readonly Dictionary<int, State> buttons = new Dictionary<int, State>();
        private static readonly Dictionary<KeyCode, State> keys = new Dictionary<KeyCode, State>();
        private static int syncedFrame = -1;

        public static Vector3 mousePosition { get; private set; }

        // Host: where the pointer is, in screen pixels (0,0 bottom-left).
        public static void SetMousePosition(Vector3 position)
        {
            mousePosition = position;
        }

        // Host: press or release a mouse button (0 left, 1 right, 2 middle).
        public static void SetMouseButton(int button, bool pressed)
        {
            Set(Get(buttons, button), pressed);
        }

        // Host: move the pointer and press or release the left button in one call.
        public static void SetMouse(Vector3 position, bool pressed)
        {
            SetMousePosition(position);
            SetMouseButton(0, pressed);
        }

        // Host: press or release a key.
        public static void SetKey(KeyCode key, bool pressed)
        {
            Set(Get(keys, key), pressed);
        }

        public static bool GetMouseButton(int button) => Get(buttons, button).held;
        public static bool GetMouseButtonDown(int button) => Sync(Get(buttons, button)).down;
        public static bool GetKeyUp(KeyCode key) => Sync(Get(keys, key)).up;

        private static State Get<TKey>(Dictionary<TKey, State> map, TKey id)
        {
            if (!map.TryGetValue(id, out var s))
            {
                s = new State();
                map[id] = s;
            }
            return s;
        }

        private static void Set(State s, bool pressed)
        {
            if (pressed && !s.held)
            {
                s.downPending = true;
            }
            else if (!pressed && s.held)
            {
                s.upPending = true;
            }
            s.held = pressed;
        }

        // At the first question of a new frame, the changes since the last frame become this frame's Down/Up.
        private static State Sync(State asked)
        {
            int frame = Lifecycle.FrameCount;
            if (frame != syncedFrame)
            {
                syncedFrame = frame;
                foreach (var s in buttons.Values)
                {
                    Roll(s);
                }
                foreach (var s in keys.Values)
                {
                    Roll(s);
                }
            }
            return asked;
        }

        private static void Roll(State s)
        {
            s.down = s.downPending;
            s.up = s.upPending;
            s.downPending = false;
            s.upPending = false;
        }
    }
}
