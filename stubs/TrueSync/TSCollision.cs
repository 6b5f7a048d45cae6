// Stand-in for TrueSync.TSCollision (TrueSync): what a synced collision reports; a plain data holder.
namespace TrueSync
{
    public class TSCollision
    {
        public TSTransform transform;
        public TSContact[] contacts;
    }
}
