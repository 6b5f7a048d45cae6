/*
 * Routes in-app purchases to the Bazaar or Myket store, depending on GameConstants.Market, and
 * reports the outcome through the callbacks passed to OnPurchaseClick. OnEnable registers the same
 * product ids with whichever store is active and wires that store's callbacks to this class. A
 * Bazaar purchase reports success from its purchase callback. A Myket purchase is consumed first
 * and reports success only when the consume finishes; cancellation and errors report failure.
 * Recovery asks Myket for purchases already made, and each one is sent to the server, whose reply
 * sets the medal total.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Myket;

public class PurchseManager : MonoBehaviour, IBillingListener{

    static PurchseManager _instance;
    /// <summary>
    /// The constructor records each instance in _instance; the getter constructs one when none is
    /// recorded.
    /// </summary>
    public static PurchseManager Instance {
        get {
            if (_instance == null) {
                new PurchseManager();
            }
            return _instance;
        }
    }
    PurchseManager() {
        _instance = this;
    }

    [SerializeField] StoreHandler _myketStoreHandler;

    /// <summary>
    /// Both callbacks start as no-ops, so store callbacks that arrive before any OnPurchaseClick do
    /// nothing. Only the latest pair is kept; each click replaces it.
    /// </summary>
    Action<string, string> _onPurchseSucceed = (string sku, string token) => { };
    Action _onPurchaseFailed = () => { };

    /// <summary>
    /// Filled only on Myket; OnPurchaseClick looks up the product type here.
    /// </summary>
    List<Product> _myketProducts = new List<Product>();


    void OnEnable() {



        if (GameConstants.Market == MarketType.BAZAAR) {

            BazaarBridge.Instance.SetBazaarSKUList(new List<string> {
                "PW_StarPack1",
                "PW_StarPack2",
                "PW_StarPack3",
                "PW_StarPack4",
                "PW_StarPack5",
                "PW_StarPack6",
                "PW_Special",
                "PW_StarPack7",
                "PW_StarPack8",
                "PW_MedalOff1",
                "PW_MedalOff2",
                "PW_MedalOff3",
                "PW_MedalOff4",
                "PW_MedalOff5",
                "PW_MedalOff6",
                "PW_MedalOff7",
                "PW_MedalOff8",
                "PW_Stickers1",
                "PW_SpecialOffer1",
                "PW_SpecialOffer2",
                "PW_SpecialOffer3",
                "PW_SpecialOffer4",
                "PW_SpecialOffer5",
                "PW_SpecialOffer6",
                "PW_SpecialOffer7",
                "PW_SpecialOffer8",
                "PW_NewArmy"

            });

            // The consume and product-info callbacks are empty, so Bazaar success is reported
            // straight from the purchase callback.
            BazaarBridge.Instance.OnGetProductsInfo = OnGetProductInfo;
            BazaarBridge.Instance.OnConsumeFailed = OnConsumeFailed;
            BazaarBridge.Instance.OnConsumeSucceed = OnConsumeSucceed;
            BazaarBridge.Instance.OnPurchaseFailed = OnPurchaseFailed;
            BazaarBridge.Instance.OnPurchseSucceed = OnPurchseSucceed;

        }
        else if (GameConstants.Market == MarketType.MYKET) {

            _myketProducts = new List<Product>{

                new Product{ productId = "PW_StarPack1",type= Product.ProductType.InApp},
                new Product{ productId = "PW_StarPack2",type= Product.ProductType.InApp},
                new Product{ productId = "PW_StarPack3",type= Product.ProductType.InApp},
                new Product{ productId = "PW_StarPack4",type= Product.ProductType.InApp},
                new Product{ productId = "PW_StarPack5",type= Product.ProductType.InApp},
                new Product{ productId = "PW_StarPack6",type= Product.ProductType.InApp},
                new Product{ productId = "PW_Special",type= Product.ProductType.InApp},
                new Product{ productId = "PW_StarPack7",type= Product.ProductType.InApp},
                new Product{ productId = "PW_StarPack8",type= Product.ProductType.InApp},
                new Product{ productId = "PW_MedalOff1",type= Product.ProductType.InApp},
                new Product{ productId = "PW_MedalOff2",type= Product.ProductType.InApp},
                new Product{ productId = "PW_MedalOff3",type= Product.ProductType.InApp},
                new Product{ productId = "PW_MedalOff4",type= Product.ProductType.InApp},
                new Product{ productId = "PW_MedalOff5",type= Product.ProductType.InApp},
                new Product{ productId = "PW_MedalOff6",type= Product.ProductType.InApp},
                new Product{ productId = "PW_MedalOff7",type= Product.ProductType.InApp},
                new Product{ productId = "PW_MedalOff8",type= Product.ProductType.InApp},
                new Product{ productId = "PW_Stickers1",type= Product.ProductType.InApp},
                new Product{ productId = "PW_SpecialOffer1",type= Product.ProductType.InApp},
                new Product{ productId = "PW_SpecialOffer2",type= Product.ProductType.InApp},
                new Product{ productId = "PW_SpecialOffer3",type= Product.ProductType.InApp},
                new Product{ productId = "PW_SpecialOffer4",type= Product.ProductType.InApp},
                new Product{ productId = "PW_SpecialOffer5",type= Product.ProductType.InApp},
                new Product{ productId = "PW_SpecialOffer6",type= Product.ProductType.InApp},
                new Product{ productId = "PW_SpecialOffer7",type= Product.ProductType.InApp},
                new Product{ productId = "PW_SpecialOffer8",type= Product.ProductType.InApp},
                new Product{ productId = "PW_NewArmy",type= Product.ProductType.InApp}

            };

            // The handler's callbacks map onto the public methods in the MYKET region below.
            _myketStoreHandler.SetUpBillingService(OnBillingServiceSetupFinished, OnPurchasesUpdated, OnPurchasesAndDetailsUpdated, OnPurchaseFinished, OnUserCancelPurchase,
            OnConsumeFinished, OnError);

        }
    }
    void OnPurchseSucceed(string sku, string token) {
        _onPurchseSucceed(sku, token);
    }

    void OnPurchaseFailed(string error) {
        _onPurchaseFailed();
    }

    void OnConsumeSucceed(string sku, string token) { }

    void OnConsumeFailed(string error) { }

    void OnGetProductInfo(string info) { }
    /// <summary>
    /// Waits seven seconds, then calls onTimeout once.
    /// </summary>
    IEnumerator CompleteFailedPurchasesTimer(Action onTimeout) {
        yield return new WaitForSeconds(7f);
        onTimeout();
    }

    /// <summary>
    /// Stores the callbacks before starting the purchase, since the store answers through them
    /// later. On Myket the product type picks the purchase type: "subs" for subscriptions, "inapp"
    /// for in-app items. Every listed product is InApp.
    /// </summary>
    public void OnPurchaseClick(string shopId, Action<string, string> onPurchseSucceed, Action onPurchaseFailed) {
        _onPurchseSucceed = onPurchseSucceed;
        _onPurchaseFailed = onPurchaseFailed;

        if (GameConstants.Market == MarketType.BAZAAR) {
            BazaarBridge.Instance.Purchase(shopId);
        }
        else if (GameConstants.Market == MarketType.MYKET) {
            var p = _myketProducts.Find(t => t.productId == shopId);

            if (p.type == Product.ProductType.Subscription) {
                _myketStoreHandler.BuyProduct(p.productId, "subs");
            }
            else if (p.type == Product.ProductType.InApp) {
                _myketStoreHandler.BuyProduct(p.productId, "inapp");
            }
        }
    }

    /// <summary>
    /// Myket only: the handler returns owned purchases through OnPurchasesUpdated.
    /// </summary>
    public void Recovery() {
        _myketStoreHandler.UpdatePurchases();
    }

    #region MYKET ---------------------

    public void OnBillingServiceSetupFinished() {
        print("MYKET OnBillingServiceSetupFinished ");
    }

    /// <summary>
    /// Each purchase is sent to the server with its token. A successful reply sets the user's medal
    /// total to the returned value, and errors are ignored.
    /// </summary>
    public void OnPurchasesUpdated(List<Purchase> purchases) {

        for (int i = 0; i < purchases.Count; i++) {
            Server.ServerManager.Instance.PurchaseProducts(purchases[i].productId, purchases[i].purchaseToken,
                (Server.ServerManager.PurchaseResponseStruct result) => {
                    Server.User.Instance.medal = result.newMedal;
                }, (string error) => { });
        }
    }

    public void OnPurchasesAndDetailsUpdated(List<Purchase> purchases, List<ProductDetail> products) {
        print("MYKET OnPurchasesAndDetailsUpdated ");
    }

    public void OnUserCancelPurchase(string errorMessage) {
        _onPurchaseFailed();
    }

    /// <summary>
    /// A finished Myket purchase is consumed at once; success is reported only after
    /// OnConsumeFinished.
    /// </summary>
    public void OnPurchaseFinished(Purchase purchase) {
        _myketStoreHandler.ConsumePurchase(purchase.productId, purchase.purchaseToken);
    }

    public void OnConsumeFinished(string productId, string purchaseToken) {
        _onPurchseSucceed(productId, purchaseToken);
    }

    /// <summary>
    /// Any billing error reports failure through the stored callback, whatever its code.
    /// </summary>
    public void OnError(int errorCode, string errorMessage) {
        _onPurchaseFailed();
    }

    #endregion

}
