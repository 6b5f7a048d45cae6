// Stand-in for UnityEngine.Rigidbody2D (Unity engine): marks its object's colliders as a body for the trigger step
// (Physics.Step); holds its gravity scale (gravity is not simulated).
namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public float gravityScale { get; set; } = 1f;
    }
}
