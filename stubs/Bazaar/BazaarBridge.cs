// Stand-in for BazaarBridge (Cafe Bazaar in-app billing plugin): the Bazaar store answers every purchase as
// failed (cancelled), unless a test has called TestAnswerPaid for the next one.
using System;
using System.Collections.Generic;

public class BazaarBridge
{
    static BazaarBridge s_Instance;
    static string s_PaidToken;

    string _ownedSku;
    string _ownedToken;

    public Action<string> OnGetProductsInfo;
    public Action<string> OnPurchaseFailed;
    public Action<string> OnConsumeFailed;
    public Action<string, string> OnPurchseSucceed;
    public Action<string, string> OnConsumeSucceed;

    BazaarBridge()
    {
    }

    public static BazaarBridge Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new BazaarBridge();
            }
            return s_Instance;
        }
    }

    // Product details are not fetched here: OnGetProductsInfo is never called.
    public void SetBazaarSKUList(List<string> skus)
    {
    }

    public void Purchase(string sku)
    {
        string token = s_PaidToken;
        s_PaidToken = null;
        if (token == null)
        {
            OnPurchaseFailed?.Invoke("Purchase cancelled by the user");
            return;
        }
        _ownedSku = sku;
        _ownedToken = token;
        OnPurchseSucceed?.Invoke(sku, token);
    }

    // Consumes the last purchase, if it is still owned.
    public void Consume()
    {
        if (_ownedToken == null)
        {
            OnConsumeFailed?.Invoke("Nothing to consume");
            return;
        }
        string sku = _ownedSku;
        string token = _ownedToken;
        _ownedSku = null;
        _ownedToken = null;
        OnConsumeSucceed?.Invoke(sku, token);
    }

    // Would open the app's page in the Bazaar app; there is none here.
    public void Rate()
    {
    }

    // Test hook: the next purchase answers paid, with this purchase token.
    public static void TestAnswerPaid(string purchaseToken)
    {
        s_PaidToken = purchaseToken;
    }
}
