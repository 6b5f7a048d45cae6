// Stand-in for UnityEngine.YieldInstruction (Unity engine): base of what a coroutine yields to wait.
namespace UnityEngine
{
    public class YieldInstruction
    {
    }
}
