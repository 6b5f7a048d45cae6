// Stand-in for UnityEngine.Collider (Unity engine): base of the colliders that Physics queries see.
// Physics.Step sends OnTriggerEnter when two start to overlap, one on a Rigidbody2D; OnCollisionEnter is never sent.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        // World-space axis-aligned box; the base collider has none (an empty box at its position).
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }
}
