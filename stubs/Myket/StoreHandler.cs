// Stand-in for Myket.StoreHandler (Myket in-app billing plugin): the Myket store answers every purchase as
// cancelled by the user, unless a test has called TestAnswerPaid for the next one. A paid purchase stays owned
// until it is consumed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Myket
{
    public class StoreHandler : MonoBehaviour
    {
        static string s_PaidToken;

        readonly List<Purchase> _owned = new List<Purchase>();
        Action<List<Purchase>> _onPurchasesUpdated;
        Action<Purchase> _onPurchaseFinished;
        Action<string> _onUserCancelPurchase;
        Action<string, string> _onConsumeFinished;
        Action<int, string> _onError;

        public void SetUpBillingService(Action onSetupFinished, Action<List<Purchase>> onPurchasesUpdated,
            Action<List<Purchase>, List<ProductDetail>> onPurchasesAndDetailsUpdated, Action<Purchase> onPurchaseFinished,
            Action<string> onUserCancelPurchase, Action<string, string> onConsumeFinished, Action<int, string> onError)
        {
            _onPurchasesUpdated = onPurchasesUpdated;
            _onPurchaseFinished = onPurchaseFinished;
            _onUserCancelPurchase = onUserCancelPurchase;
            _onConsumeFinished = onConsumeFinished;
            _onError = onError;
            onSetupFinished?.Invoke();
        }

        public void BuyProduct(string productId, string type)
        {
            string token = s_PaidToken;
            s_PaidToken = null;
            if (token == null)
            {
                _onUserCancelPurchase?.Invoke("Purchase cancelled by the user");
                return;
            }
            var purchase = new Purchase { productId = productId, purchaseToken = token };
            _owned.Add(purchase);
            _onPurchaseFinished?.Invoke(purchase);
        }

        public void ConsumePurchase(string productId, string purchaseToken)
        {
            Purchase purchase = _owned.Find(p => p.productId == productId && p.purchaseToken == purchaseToken);
            if (purchase == null)
            {
                _onError?.Invoke(8, "Item not owned");
                return;
            }
            _owned.Remove(purchase);
            _onConsumeFinished?.Invoke(productId, purchaseToken);
        }

        // Reports the purchases not consumed yet.
        public void UpdatePurchases()
        {
            _onPurchasesUpdated?.Invoke(new List<Purchase>(_owned));
        }

        // Test hook: the next purchase answers paid, with this purchase token.
        public static void TestAnswerPaid(string purchaseToken)
        {
            s_PaidToken = purchaseToken;
        }
    }
}
