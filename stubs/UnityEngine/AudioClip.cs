// Stand-in for UnityEngine.AudioClip (Unity engine): a sound asset known by its name (no samples).
namespace UnityEngine
{
    public class AudioClip : Object
    {
    }
}
