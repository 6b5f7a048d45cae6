// Stand-in for Myket.IBillingListener (Myket in-app billing plugin): marks the game's billing event handler.
namespace Myket
{
    public interface IBillingListener
    {
    }
}
