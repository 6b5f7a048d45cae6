// Stand-in for TrueSync.TSQuaternion (TrueSync): a rotation of FP; Euler angles in degrees applied Z, then X, then Y, as Unity does. The trigonometry computes through double.
using System;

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
            double hx = x.ToDouble() * Math.PI / 360.0;
            double hy = y.ToDouble() * Math.PI / 360.0;
            double hz = z.ToDouble() * Math.PI / 360.0;
            double sx = Math.Sin(hx), cx = Math.Cos(hx);
            double sy = Math.Sin(hy), cy = Math.Cos(hy);
            double sz = Math.Sin(hz), cz = Math.Cos(hz);
            // qy * qx * qz
            return new TSQuaternion(
                cy * sx * cz + sy * cx * sz,
                sy * cx * cz - cy * sx * sz,
                cy * cx * sz - sy * sx * cz,
                cy * cx * cz + sy * sx * sz);
        }

        public static TSQuaternion Euler(TSVector eulerAngles)
        {
            return Euler(eulerAngles.x, eulerAngles.y, eulerAngles.z);
        }

        // Degrees, each in [0, 360), read off the rotation matrix of Ry * Rx * Rz.
        public TSVector eulerAngles
        {
            get
            {
                double qx = x.ToDouble(), qy = y.ToDouble(), qz = z.ToDouble(), qw = w.ToDouble();
                double m02 = 2.0 * (qx * qz + qw * qy);
                double m10 = 2.0 * (qx * qy + qw * qz);
                double m11 = 1.0 - 2.0 * (qx * qx + qz * qz);
                double m12 = 2.0 * (qy * qz - qw * qx);
                double m22 = 1.0 - 2.0 * (qx * qx + qy * qy);
                double sx = Math.Clamp(-m12, -1.0, 1.0);
                double ax = Math.Asin(sx);
                double ay;
                double az;
                if (Math.Abs(sx) < 0.99999)
                {
                    ay = Math.Atan2(m02, m22);
                    az = Math.Atan2(m10, m11);
                }
                else
                {
                    double m00 = 1.0 - 2.0 * (qy * qy + qz * qz);
                    double m20 = 2.0 * (qx * qz - qw * qy);
                    ay = Math.Atan2(-m20, m00);
                    az = 0.0;
                }
                return new TSVector(Degrees(ax), Degrees(ay), Degrees(az));
            }
        }

        private static FP Degrees(double radians)
        {
            double d = radians * (180.0 / Math.PI) % 360.0;
            if (d < 0)
            {
                d += 360.0;
            }
            return d >= 360.0 ? 0.0 : d;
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
