// Stand-in for UnityEngine.Purchasing.PurchaseProcessingResult (Unity IAP): whether the game finished with a purchase.
namespace UnityEngine.Purchasing
{
    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }
}
