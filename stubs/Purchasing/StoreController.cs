// Part of the Unity IAP stand-in (no public Unity counterpart): the store behind IStoreController and its
// Google Play extension. A purchase is answered on the next frame, as a store answers after its own dialog.
namespace UnityEngine.Purchasing
{
    internal class StoreController : IStoreController, IExtensionProvider, IGooglePlayStoreExtensions
    {
        readonly IStoreListener _listener;

        internal StoreController(IStoreListener listener)
        {
            _listener = listener;
        }

        public ProductCollection products { get; } = new ProductCollection();

        public void InitiatePurchase(string productId)
        {
            Product product = products.WithID(productId);
            string receipt = product == null ? null : UnityPurchasing.TakePaidReceipt();
            Host.Post(() =>
            {
                if (product == null)
                {
                    _listener.OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable);
                }
                else if (receipt == null)
                {
                    _listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled);
                }
                else
                {
                    product.receipt = receipt;
                    _listener.ProcessPurchase(new PurchaseEventArgs(product));
                }
            });
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            return this is T extension ? extension : default(T);
        }

        public void FinishAdditionalTransaction(string productId, string transactionId)
        {
        }
    }
}
