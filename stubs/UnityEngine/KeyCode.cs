// Stand-in for UnityEngine.KeyCode (Unity engine): the keys the game asks Input about.
namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27,
    }
}
