// Stand-in for UnityEngine.Purchasing.StandardPurchasingModule (Unity IAP): the store module for a target store.
namespace UnityEngine.Purchasing
{
    public class StandardPurchasingModule
    {
        StandardPurchasingModule()
        {
        }

        public static StandardPurchasingModule Instance(AppStore store)
        {
            return new StandardPurchasingModule();
        }
    }
}
