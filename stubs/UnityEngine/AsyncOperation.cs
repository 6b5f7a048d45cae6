// Stand-in for UnityEngine.AsyncOperation (Unity engine): an operation a coroutine can wait on (polled each frame).
namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        // Set by the engine (scene loading) or by a subclass, from any thread.
        internal volatile bool m_IsDone;
        internal float m_Progress;

        public bool isDone
        {
            get { return m_IsDone; }
        }

        public float progress
        {
            get { return m_IsDone ? 1f : m_Progress; }
        }

        // For scene loads: while false, loading stops at progress 0.9 and the scene does not switch.
        public bool allowSceneActivation { get; set; } = true;
    }
}
