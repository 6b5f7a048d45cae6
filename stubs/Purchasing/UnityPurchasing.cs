// Stand-in for UnityEngine.Purchasing.UnityPurchasing (Unity IAP): starts the store. The store answers every
// purchase as cancelled by the user, unless a test has called TestAnswerPaid for the next one.
namespace UnityEngine.Purchasing
{
    public static class UnityPurchasing
    {
        static string s_PaidReceipt;

        // Set up succeeds at once: the listener gets a controller holding the builder's products.
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var controller = new StoreController(listener);
            foreach (string id in builder.productIds)
            {
                controller.products.byId[id] = new Product(id);
            }
            listener.OnInitialized(controller, controller);
        }

        // Test hook: the next purchase request answers paid, with this receipt.
        public static void TestAnswerPaid(string receipt)
        {
            s_PaidReceipt = receipt;
        }

        internal static string TakePaidReceipt()
        {
            string receipt = s_PaidReceipt;
            s_PaidReceipt = null;
            return receipt;
        }
    }
}
