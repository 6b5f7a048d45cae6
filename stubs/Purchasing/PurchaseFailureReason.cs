// Stand-in for UnityEngine.Purchasing.PurchaseFailureReason (Unity IAP): why a purchase did not happen.
namespace UnityEngine.Purchasing
{
    public enum PurchaseFailureReason
    {
        ProductUnavailable,
        UserCancelled
    }
}
