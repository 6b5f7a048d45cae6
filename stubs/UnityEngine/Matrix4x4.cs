// Stand-in for UnityEngine.Matrix4x4 (Unity engine): a 4x4 transform matrix (TRS, product, point transform).
namespace UnityEngine
{
    public struct Matrix4x4
    {
        // Row-major: m[row * 4 + column].
        private float[] m;

        /// <summary>
        /// The indexer is private here, while Unity's Matrix4x4 exposes a public [row, column]
        /// indexer and m00 to m33 fields.
        /// </summary>
        private float this[int row, int column]
        {
            get => m == null ? (row == column ? 1f : 0f) : m[row * 4 + column];
            set
            {
                if (m == null)
                {
                    m = new float[16];
                    m[0] = m[5] = m[10] = m[15] = 1f;
                }
                m[row * 4 + column] = value;
            }
        }

        // A default Matrix4x4 here reads as identity (Unity's reads as zero; nothing in the game relies on that).
        public static Matrix4x4 identity => new Matrix4x4();

        public static Matrix4x4 TRS(Vector3 position, Quaternion rotation, Vector3 scale)
        {
            var r = new Matrix4x4();
            Vector3 ax = rotation * new Vector3(scale.x, 0f, 0f);
            Vector3 ay = rotation * new Vector3(0f, scale.y, 0f);
            Vector3 az = rotation * new Vector3(0f, 0f, scale.z);
            r[0, 0] = ax.x; r[1, 0] = ax.y; r[2, 0] = ax.z;
            r[0, 1] = ay.x; r[1, 1] = ay.y; r[2, 1] = ay.z;
            r[0, 2] = az.x; r[1, 2] = az.y; r[2, 2] = az.z;
            r[0, 3] = position.x; r[1, 3] = position.y; r[2, 3] = position.z;
            return r;
        }

        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
        {
            var r = new Matrix4x4();
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    r[i, j] = a[i, 0] * b[0, j] + a[i, 1] * b[1, j] + a[i, 2] * b[2, j] + a[i, 3] * b[3, j];
                }
            }
            return r;
        }

        public Vector3 MultiplyPoint3x4(Vector3 p)
        {
            return new Vector3(
                this[0, 0] * p.x + this[0, 1] * p.y + this[0, 2] * p.z + this[0, 3],
                this[1, 0] * p.x + this[1, 1] * p.y + this[1, 2] * p.z + this[1, 3],
                this[2, 0] * p.x + this[2, 1] * p.y + this[2, 2] * p.z + this[2, 3]);
        }
    }
}
