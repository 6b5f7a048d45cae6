// Stand-in for UnityEngine.Rigidbody2D (Unity engine): holds its gravity scale (no 2D physics is simulated).
namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public float gravityScale { get; set; } = 1f;
    }
}
