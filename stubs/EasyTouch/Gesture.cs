// Stand-in for HedgehogTeam.EasyTouch.Gesture (EasyTouch): one touch gesture; a plain data holder.
namespace HedgehogTeam.EasyTouch
{
    public class Gesture
    {
        public EasyTouch.EvtType type;
    }
}
