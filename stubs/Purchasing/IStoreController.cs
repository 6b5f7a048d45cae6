// Stand-in for UnityEngine.Purchasing.IStoreController (Unity IAP): the products and purchase requests.
namespace UnityEngine.Purchasing
{
    public interface IStoreController
    {
        ProductCollection products { get; }

        void InitiatePurchase(string productId);
    }
}
