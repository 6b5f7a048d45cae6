// Stand-in for UnityEngine.Purchasing.InitializationFailureReason (Unity IAP): why a store could not start.
namespace UnityEngine.Purchasing
{
    public enum InitializationFailureReason
    {
        PurchasingUnavailable
    }
}
