// Stand-in for UnityEngine.Camera (Unity engine): an orthographic camera at its transform's position, looking
// along its transform's forward (+Z turned by its rotation), its right and up the turned +X and +Y. Screen (0,0)
// is bottom-left, (Screen.width, Screen.height) top-right; the view is 2 * orthographicSize high and aspect times
// that wide.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;

        // Where a ray from the screen starts, along forward (an orthographic camera may take a negative one).
        public float nearClipPlane { get; set; } = 0.3f;

        // The enabled camera on an active object tagged "MainCamera", else the first enabled camera; null if none.
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (var c in Object.FindObjectsOfType<Camera>())
                {
                    if (c == null || !c.enabled || !c.gameObject.activeInHierarchy)
                    {
                        continue;
                    }
                    if (c.gameObject.tag == "MainCamera")
                    {
                        return c;
                    }
                    if (first == null)
                    {
                        first = c;
                    }
                }
                return first;
            }
        }

        // Screen.width / Screen.height, or 16:9 when the screen size is unknown.
        public float aspect => Screen.width > 0 && Screen.height > 0 ? (float)Screen.width / Screen.height : 16f / 9f;

        private float ScreenW => Screen.width > 0 && Screen.height > 0 ? Screen.width : 1920f;
        private float ScreenH => Screen.width > 0 && Screen.height > 0 ? Screen.height : 1080f;

        private Vector3 Right => transform.rotation * new Vector3(1f, 0f, 0f);
        private Vector3 Up => transform.rotation * new Vector3(0f, 1f, 0f);
        private Vector3 Forward => transform.rotation * Vector3.forward;

        // z of the screen point is the distance along the camera's forward, as in Unity: a negative one is behind it.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float halfH = orthographicSize;
            float halfW = orthographicSize * aspect;
            return transform.position
                + Right * ((position.x / ScreenW * 2f - 1f) * halfW)
                + Up * ((position.y / ScreenH * 2f - 1f) * halfH)
                + Forward * position.z;
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(origin, Forward);
        }

        // Whether a world box overlaps what this camera sees across its view (its right and up).
        internal bool Sees(Vector3 center, Vector3 extents)
        {
            Vector3 d = center - transform.position;
            Vector3 r = Right;
            Vector3 u = Up;
            float halfH = orthographicSize;
            float halfW = orthographicSize * aspect;
            return Mathf.Abs(Vector3.Dot(d, r)) <= halfW + Reach(r, extents) && Mathf.Abs(Vector3.Dot(d, u)) <= halfH + Reach(u, extents);
        }

        // How far an axis-aligned box with these half sizes reaches along a direction.
        private static float Reach(Vector3 dir, Vector3 extents)
        {
            return Mathf.Abs(dir.x) * extents.x + Mathf.Abs(dir.y) * extents.y + Mathf.Abs(dir.z) * extents.z;
        }
    }
}
