// Stand-in for UnityEngine.Sprite (Unity engine): an image asset known by its name (no pixels).
namespace UnityEngine
{
    public class Sprite : Object
    {
    }
}
