/*
 * Sells in-app products through Unity IAP on Google Play. Awake registers the consumable product
 * IDs and starts initialization only for the Google Play market; on any other market it
 * deactivates its object. The store answers through the IStoreListener callbacks: OnInitialized
 * keeps the controller and the Google Play extension that later calls need, and OnInitializeFailed
 * marks the store unusable. OnPurchaseClicked starts a purchase and keeps one set of callbacks,
 * which ProcessPurchase or OnPurchaseFailed then invokes.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using Object = System.Object;

public class GooglePurchaseManager : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Null until OnInitialized runs; GetLocalizePrice and OnPurchaseClicked use it directly, so
    /// they need initialization to have finished.
    /// </summary>
    private IStoreController controller;
    private IExtensionProvider extensions;
    IGooglePlayStoreExtensions m_GooglePlayStoreExtensions;
    
    
    /// <summary>
    /// One set of callbacks shared by all purchases; each OnPurchaseClicked overwrites the previous
    /// set.
    /// </summary>
    private Action<string> _onSucceed;
    private Action _onFailed;
    private Action _onInvalidReceipt;

    /// <summary>
    /// Set only by OnInitializeFailed and never cleared, so after a failure every purchase click is
    /// ignored for the rest of the run.
    /// </summary>
    private bool _isInitializeFailed = false;

    private static GooglePurchaseManager _instance;

    public static GooglePurchaseManager Instance
    {
        get
        {
            if (_instance == null)
                new GooglePurchaseManager();
            return _instance;
        }
    }

    /// <summary>
    /// Stores itself when Unity constructs the component.
    /// </summary>
    private GooglePurchaseManager()
    {
        _instance = this;
    }

    private void Awake()
    {
        // Every ID below is registered as consumable, so each can be bought repeatedly.
        if (GameConstants.Market == MarketType.GOOGLE_PLAY)
        {
            var builder = ConfigurationBuilder.Instance(
                StandardPurchasingModule.Instance(AppStore.GooglePlay));

            builder.AddProduct("pw_medalpack1", ProductType.Consumable);
            builder.AddProduct("pw_medalpack2", ProductType.Consumable);
            builder.AddProduct("pw_medalpack3", ProductType.Consumable);
            builder.AddProduct("pw_medalpack4", ProductType.Consumable);
            builder.AddProduct("pw_medalpack5", ProductType.Consumable);
            builder.AddProduct("pw_medalpack6", ProductType.Consumable);
            builder.AddProduct("pw_special", ProductType.Consumable);
            builder.AddProduct("pw_medalpack7", ProductType.Consumable);
            builder.AddProduct("pw_medalpack8", ProductType.Consumable);
            builder.AddProduct("pw_medalpack9", ProductType.Consumable);
            
            builder.AddProduct("pw_gift", ProductType.Consumable);
            builder.AddProduct("pw_medaloff1", ProductType.Consumable);
            builder.AddProduct("pw_medaloff2", ProductType.Consumable);
            builder.AddProduct("pw_medaloff3", ProductType.Consumable);
            builder.AddProduct("pw_medaloff4", ProductType.Consumable);
            builder.AddProduct("pw_medaloff5", ProductType.Consumable);
            builder.AddProduct("pw_medaloff6", ProductType.Consumable);
            builder.AddProduct("pw_medaloff7", ProductType.Consumable);
            builder.AddProduct("pw_medaloff8", ProductType.Consumable);
            builder.AddProduct("pw_stickers1", ProductType.Consumable);
            builder.AddProduct("pw_stickers2", ProductType.Consumable);
            builder.AddProduct("pw_stickers3", ProductType.Consumable);
            builder.AddProduct("pw_stickers4", ProductType.Consumable);
            builder.AddProduct("pw_stickers5", ProductType.Consumable);
            
            builder.AddProduct("pw_specialoffer1", ProductType.Consumable);
            builder.AddProduct("pw_specialoffer2", ProductType.Consumable);
            builder.AddProduct("pw_specialoffer3", ProductType.Consumable);
            builder.AddProduct("pw_specialoffer4", ProductType.Consumable);
            builder.AddProduct("pw_specialoffer5", ProductType.Consumable);
            builder.AddProduct("pw_specialoffer6", ProductType.Consumable);
            builder.AddProduct("pw_specialoffer7", ProductType.Consumable);
            builder.AddProduct("pw_specialoffer8", ProductType.Consumable);
            builder.AddProduct("pw_newarmy", ProductType.Consumable);

            // Initialization is asynchronous: the result arrives later through OnInitialized or
            // OnInitializeFailed.
            UnityPurchasing.Initialize(this, builder);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    public string GetLocalizePrice(string id)
    {
        // Reads the store's localized price string for a product registered in Awake.
        return controller.products.WithID(id).metadata.localizedPriceString;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        DialogBox.Instance.ShowError($"Initialization Failure Reason : {error}");
        // The global flag lets other code see the failure; the private flag makes
        // OnPurchaseClicked do nothing.
        GameConstants.GoogleInitializeFailed = true;
        _isInitializeFailed = true;
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        // A consumable product has been purchased by this user.

        bool validPurchase = true;

        // Validates receipts against the Google Play and Apple key data and this app's identifier.
        CrossPlatformValidator validator = new CrossPlatformValidator(GooglePlayTangle.Data(),
                    AppleTangle.Data(), Application.identifier);
        try
        {
            var result = validator.Validate(e.purchasedProduct.receipt);
            // For informational purposes, we list the receipt(s)
            Debug.Log("Receipt is valid. Contents:");
            var id = "";
            var transId = "";
            // When the receipt holds several entries, only the last entry's product and
            // transaction IDs reach FinishAdditionalTransaction.
            foreach (IPurchaseReceipt productReceipt in result)
            {
                Debug.Log(productReceipt.productID);
                Debug.Log(productReceipt.purchaseDate);
                Debug.Log(productReceipt.transactionID);

                id = productReceipt.productID;
                transId = productReceipt.transactionID;
            }
            m_GooglePlayStoreExtensions.FinishAdditionalTransaction(id,transId);
        }
        catch (IAPSecurityException) 
        {
            // Only a failed security check lands here. The invalid-receipt callback runs, and
            // clearing validPurchase then skips the success callback.
            _onInvalidReceipt();
            
            Debug.Log("Invalid receipt, not unlocking content");
            validPurchase = false;
        }
        if (validPurchase)
        {
            // The success callback receives the raw receipt string, not the parsed result.
            _onSucceed(e.purchasedProduct.receipt);
        }

        // Complete is returned for valid and invalid receipts alike, so the store treats the
        // transaction as finished either way.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
        // Runs the stored failure callback, then shows one generic failure message whatever the
        // reason.
        _onFailed();
        DialogBox.Instance.ShowError(Localization.Get("failBuy"));
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        this.controller = controller;
        this.extensions = extensions;
        m_GooglePlayStoreExtensions = extensions.GetExtension<IGooglePlayStoreExtensions>();

    }

    public void OnPurchaseClicked(string productId, Action<string> onSucceed, Action onFailed, Action onInvalidReceipt)
    {
        if (!_isInitializeFailed)
        {
            // The callbacks are stored right after the purchase starts; the store's later
            // callbacks use whichever set is stored when they arrive.
            controller.InitiatePurchase(productId);
            _onSucceed = onSucceed;
            _onFailed = onFailed;
            _onInvalidReceipt = onInvalidReceipt;
        }
    }
}
