// Stand-in for UnityEngine.Purchasing.AppStore (Unity IAP): which store the app is built for.
namespace UnityEngine.Purchasing
{
    public enum AppStore
    {
        GooglePlay
    }
}
