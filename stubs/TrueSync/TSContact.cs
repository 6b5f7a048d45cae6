// Stand-in for TrueSync.TSContact (TrueSync): one contact point of a TSCollision; a plain data holder.
namespace TrueSync
{
    public class TSContact
    {
        public TSVector normal;
    }
}
