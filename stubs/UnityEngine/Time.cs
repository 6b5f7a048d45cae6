// Stand-in for UnityEngine.Time (Unity engine): the simulated clock, advanced by Host.Frame.
namespace UnityEngine
{
    public class Time
    {
        // Seconds of game time the current frame covers (fixedDeltaTime inside FixedUpdate).
        public static float deltaTime { get; internal set; }

        public static float fixedDeltaTime { get; set; } = 0.02f;

        // Game time since the start (or Host.Reset), scaled by timeScale.
        public static float time { get; internal set; }

        public static float timeScale { get; set; } = 1f;
    }
}
