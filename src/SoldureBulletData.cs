/*
 * Carries one bullet's aim quaternion as fixed-point components for transfer.
 */
using TrueSync;

public class SoldureBulletData
{
    public FP x;
    public FP y;
    public FP z;
    public FP w;
}
