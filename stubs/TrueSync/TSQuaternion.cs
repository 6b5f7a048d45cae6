// Stand-in for TrueSync.TSQuaternion (TrueSync): a rotation of FP; Euler angles in degrees applied Z, then X, then Y, as Unity does. Euler angles compute through UnityEngine.Quaternion (floats).

namespace TrueSync
{
    public struct TSQuaternion
    {
        public FP x;
        public FP y;
        public FP z;
        public FP w;

        public TSQuaternion(FP x, FP y, FP z, FP w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static TSQuaternion Euler(FP x, FP y, FP z)
        {
            return UnityEngine.Quaternion.Euler((float)x, (float)y, (float)z).ToTSQuaternion();
        }

        public static TSQuaternion Euler(TSVector eulerAngles)
        {
            return Euler(eulerAngles.x, eulerAngles.y, eulerAngles.z);
        }

        // Degrees, each in [0, 360).
        public TSVector eulerAngles
        {
            get
            {
                return ToQuaternion().eulerAngles.ToTSVector();
            }
        }

        public UnityEngine.Quaternion ToQuaternion()
        {
            return new UnityEngine.Quaternion((float)x, (float)y, (float)z, (float)w);
        }

        // This rotation applied to v.
        internal TSVector Rotate(TSVector v)
        {
            // v + 2w(u x v) + 2u x (u x v), u = (x, y, z)
            FP cx = y * v.z - z * v.y;
            FP cy = z * v.x - x * v.z;
            FP cz = x * v.y - y * v.x;
            FP ccx = y * cz - z * cy;
            FP ccy = z * cx - x * cz;
            FP ccz = x * cy - y * cx;
            return new TSVector(v.x + 2 * (w * cx + ccx), v.y + 2 * (w * cy + ccy), v.z + 2 * (w * cz + ccz));
        }
    }
}
