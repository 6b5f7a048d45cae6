// Stand-in for UnityEngine.SpriteRenderer (Unity engine): sprite, tint and size as data; its size
// (times lossyScale) is the box used by isVisible.
using System;

namespace UnityEngine
{
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public Vector2 size { get; set; }

        internal override Vector3 Extents
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Vector3(Math.Abs(size.x * s.x) / 2f, Math.Abs(size.y * s.y) / 2f, 0f);
            }
        }
    }
}
