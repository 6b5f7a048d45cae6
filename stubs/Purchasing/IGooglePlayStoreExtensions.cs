// Stand-in for UnityEngine.Purchasing.IGooglePlayStoreExtensions (Unity IAP): Google Play's own calls.
namespace UnityEngine.Purchasing
{
    public interface IGooglePlayStoreExtensions : IStoreExtension
    {
        void FinishAdditionalTransaction(string productId, string transactionId);
    }
}
