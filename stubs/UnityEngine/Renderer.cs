// Stand-in for UnityEngine.Renderer (Unity engine): draw settings held as data; isVisible is computed
// against Camera.main's orthographic view (nothing is drawn).
namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
        public Material material { get; set; }

        // True when enabled on an active object and its box overlaps Camera.main's view; false with no camera.
        public bool isVisible
        {
            get
            {
                if (!enabled || !gameObject.activeInHierarchy)
                {
                    return false;
                }
                Camera cam = Camera.main;
                return cam != null && cam.Sees(transform.position, Extents);
            }
        }

        // Half size of what is drawn, in world units; a point for renderers with no size.
        internal virtual Vector3 Extents => Vector3.zero;
    }
}
