// Stand-in for UnityEngine.Space (Unity engine): the space a Transform move is given in.
namespace UnityEngine
{
    public enum Space
    {
        World = 0,
        Self = 1,
    }
}
