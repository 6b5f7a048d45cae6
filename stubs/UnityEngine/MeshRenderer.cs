// Stand-in for UnityEngine.MeshRenderer (Unity engine): a Renderer for 3D models (its material is data).
namespace UnityEngine
{
    public class MeshRenderer : Renderer
    {
    }
}
