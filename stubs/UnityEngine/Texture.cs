// Stand-in for UnityEngine.Texture (Unity engine): an image asset known by its name (no pixels).
namespace UnityEngine
{
    public class Texture : Object
    {
    }
}
