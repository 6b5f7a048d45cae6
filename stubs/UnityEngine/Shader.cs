// Stand-in for UnityEngine.Shader (Unity engine): an asset reference (nothing is drawn).
namespace UnityEngine
{
    public class Shader : Object
    {
    }
}
