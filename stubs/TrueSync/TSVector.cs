// Stand-in for TrueSync.TSVector (TrueSync): a 3D vector of FP.
namespace TrueSync
{
    public struct TSVector
    {
        public FP x;
        public FP y;
        public FP z;

        public TSVector(FP x, FP y, FP z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static TSVector zero => new TSVector(0, 0, 0);
        public static TSVector one => new TSVector(1, 1, 1);

        /// <summary>
        /// Internal in this stub; TrueSync exposes magnitude as a public property.
        /// </summary>
        internal FP magnitude => FP.Sqrt(Dot(this, this));

        public static FP Dot(TSVector a, TSVector b)
        {
            return a.x * b.x + a.y * b.y + a.z * b.z;
        }

        public static FP Distance(TSVector a, TSVector b)
        {
            return (a - b).magnitude;
        }

        // A zero vector stays zero.
        public void Normalize()
        {
            FP length = magnitude;
            if (length != 0)
            {
                x /= length;
                y /= length;
                z /= length;
            }
        }

        public static TSVector operator +(TSVector a, TSVector b) => new TSVector(a.x + b.x, a.y + b.y, a.z + b.z);
        public static TSVector operator -(TSVector a, TSVector b) => new TSVector(a.x - b.x, a.y - b.y, a.z - b.z);
        public static TSVector operator *(TSVector a, FP d) => new TSVector(a.x * d, a.y * d, a.z * d);
        public static TSVector operator *(FP d, TSVector a) => new TSVector(a.x * d, a.y * d, a.z * d);
    }
}
