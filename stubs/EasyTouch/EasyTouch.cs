// Stand-in for HedgehogTeam.EasyTouch.EasyTouch (EasyTouch): this frame's gesture and the touch-up event, fed by the host through Feed.
using UnityEngine;

namespace HedgehogTeam.EasyTouch
{
    public static class EasyTouch
    {
        public enum EvtType
        {
            None,
            On_TouchStart,
            On_TouchDown,
            On_TouchUp,
            On_Drag,
            On_DragStart,
            On_LongTap
        }

        public delegate void TouchUpHandler(Gesture gesture);

        public static event TouchUpHandler On_TouchUp;

        private static Gesture s_Pending;
        private static int s_PendingFrame;
        private static Gesture s_Current;
        private static int s_CurrentFrame = -1;

        // This frame's gesture; a gesture of type None when nothing was fed for this frame
        // (the game's callers read .type without a null check).
        public static Gesture current
        {
            get
            {
                int frame = Lifecycle.FrameCount;
                if (frame != s_CurrentFrame)
                {
                    s_CurrentFrame = frame;
                    // A fed gesture belongs to the first frame that asks after it, if that is the
                    // frame it was fed before (or in); later it has expired.
                    bool fresh = s_Pending != null && (frame == s_PendingFrame || frame == s_PendingFrame + 1);
                    s_Current = fresh ? s_Pending : new Gesture { type = EvtType.None };
                    s_Pending = null;
                }
                return s_Current;
            }
        }

        // Host: a touch gesture at a screen point (pixels, 0,0 bottom-left), between two frames.
        // Moves Input.mousePosition there, makes the gesture `current` during the next frame, and
        // raises On_TouchUp at once for a touch-up (as EasyTouch does before the scripts' Update).
        // One gesture per frame: run a frame after each Feed.
        public static void Feed(EvtType type, Vector2 position)
        {
            Input.SetMousePosition(new Vector3(position.x, position.y, 0f));
            var gesture = new Gesture { type = type };
            s_Pending = gesture;
            s_PendingFrame = Lifecycle.FrameCount;
            if (type == EvtType.On_TouchUp)
            {
                On_TouchUp?.Invoke(gesture);
            }
        }
    }
}
