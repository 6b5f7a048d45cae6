// Stand-in for UnityEngine.Camera (Unity engine): an orthographic camera looking down +Z from its
// transform's position (its rotation is ignored). Screen (0,0) is bottom-left, (Screen.width, Screen.height)
// top-right; the view is 2 * orthographicSize high and aspect times that wide.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;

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

        // z of the screen point is the distance in front of the camera.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            float halfH = orthographicSize;
            float halfW = orthographicSize * aspect;
            return new Vector3(
                p.x + (position.x / ScreenW * 2f - 1f) * halfW,
                p.y + (position.y / ScreenH * 2f - 1f) * halfH,
                p.z + position.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, 0f));
            return new Ray(origin, Vector3.forward);
        }

        // Whether a world box overlaps what this camera sees in x and y.
        internal bool Sees(Vector3 center, Vector3 extents)
        {
            Vector3 p = transform.position;
            float halfH = orthographicSize;
            float halfW = orthographicSize * aspect;
            return center.x + extents.x >= p.x - halfW && center.x - extents.x <= p.x + halfW
                && center.y + extents.y >= p.y - halfH && center.y - extents.y <= p.y + halfH;
        }
    }
}
