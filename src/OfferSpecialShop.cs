/*
 * Shows one special offer and runs its purchase. Set casts the offer to MyShopItem, fills the
 * reward icons and counts, the star amount and a price, and deactivates the cost when the item was
 * already bought. OnClick, unless deactivated, shows a loading dialog and starts a store purchase.
 * The store's token or receipt goes to the server, and the server result opens the chest view. Set
 * must run before OnClick, because the click handlers read the stored item.
 */
using System;
using System.Linq;
using Server;
using UnityEngine;

public class OfferSpecialShop : OfferShop
{
    /// <summary>
    /// Stored by Set; OnClick and its callbacks read skus and chest values from it.
    /// </summary>
    private MyShopItem _myShopItem;
    [SerializeField]
    private UILabel _starAmountLabel;
    [SerializeField]
    private UILabel _priceLabel;
    [SerializeField]
    private UITexture[] _textures;
    [SerializeField]
    private UILabel[] _armyCount;
    [SerializeField]
    private GameObject _particle;

    /// <summary>
    /// Only DeactiveCost sets this to true, and nothing in this class sets it back; while it is
    /// true, OnClick does nothing.
    /// </summary>
    private bool _deactive;

    public override void Set(IOffer shopItem)
    {
        base.Set(shopItem);
        // The cast throws InvalidCastException when the offer is not a MyShopItem.
        MyShopItem myShopItem = (MyShopItem)shopItem;
        if (myShopItem.hasPurchased)
        {
            DeactiveCost();
        }
        else
        {
            ActiveCost();
        }
        _myShopItem = myShopItem;
        // Reward slots are filled by position, so _textures and _armyCount need at least as many
        // entries as there are rewards or indexing throws. Three rewards fill slots 0 to 2 and
        // leave any later slots as they were.
        for (int i = 0; i < _myShopItem.cNRewardFromChest.Count; i++)
        {

            _textures[i].mainTexture = ArmyTextureManager.GetTexture(_myShopItem.cNRewardFromChest.Keys.ToArray()[i]);
            _armyCount[i].text = string.Format(Localization.Get("count"), _myShopItem.cNRewardFromChest.Values.ToArray()[i]);
        }
        _starAmountLabel.text = string.Format(Localization.Get("count"),_myShopItem.chest.minStarReward);
        // Outside Google Play the item's own price is formatted with the shopCost key. On Google
        // Play the label gets the store's localized price for the Google Play sku, or a question
        // mark when Google setup failed.
        if (GameConstants.Market != MarketType.GOOGLE_PLAY)
        {
            _priceLabel.text = string.Format(Localization.Get("shopCost"), _myShopItem.price);
        }
        else if (GameConstants.Market == MarketType.GOOGLE_PLAY)
        {
            if (!GameConstants.GoogleInitializeFailed)
            {
                _priceLabel.modifier = UILabel.Modifier.None;
                _priceLabel.text = GooglePurchaseManager.Instance.GetLocalizePrice(_myShopItem.shopItem.googlePlaySku);
            }
            else
            {
                _priceLabel.text = "?";
            }
        }
    }

    /// <summary>
    /// Besides the base behavior, hides the particle effect and sets the flag that makes OnClick
    /// ignore later clicks.
    /// </summary>
    public override void DeactiveCost()
    {
        base.DeactiveCost();
        NGUITools.SetActive(_particle, false);
        _deactive = true;
    }

    public override void Purchase()
    {
        base.Purchase();
    }

    /// <summary>
    /// Every result callback below closes the loading dialog shown here, and so does the branch for
    /// failed Google setup.
    /// </summary>
    public override void OnClick()
    {
        if (!_deactive)
        {
            base.OnClick();
            DialogBox.Instance.ShowLoading();
            if (GameConstants.Market != MarketType.GOOGLE_PLAY)
            {
                // The first callback gets the sku and a purchase token from the store and sends
                // them to the server; the second runs when the store purchase fails.
                PurchseManager.Instance.OnPurchaseClick(_myShopItem.shopItem.sku, (sku, token) =>
                {
                    ServerManager.Instance.PurchaseProducts(sku, token, delegate (ServerManager.PurchaseResponseStruct result)
                    {
                        // On server success the base Purchase runs, BazaarBridge consume is
                        // called, a success message shows, the chest view opens with the server's
                        // chest result and a Finance event is logged.
                        DialogBox.Instance.CloseLoading();
                        Purchase();
                        BazaarBridge.Instance.Consume();
                        DialogBox.Instance.ShowInfo(Localization.Get("succesBuy"));
                        NGUITools.SetActive(OpenChestManager.Instance.gameObject, true);
                        OpenChestManager.Instance.Set(result.chestResult, false);
                        GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(new EventHitBuilder()
                       .SetEventCategory("Finance")
                       .SetEventAction("Source Star Special Offer Buy: " + this._myShopItem.chest.minStarReward));
                    }, delegate (string error)
                    {
                        // The server's error string is used as the localization key for the
                        // dialog, and the failure is logged with the sku and user ID.
                        DialogBox.Instance.CloseLoading();
                        DialogBox.Instance.ShowOkDialog(Localization.Get(error), new EventDelegate.Callback(DialogBox.Instance.Close));
                        GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(new EventHitBuilder()
                      .SetEventCategory("Shop")
                      .SetEventAction("Fail Buy: " + this._myShopItem.shopItem.sku + " USER ID: " + User.Instance.ID));
                    });
                }, delegate ()
                {
                    DialogBox.Instance.CloseLoading();
                    DialogBox.Instance.ShowOkDialog(Localization.Get("failBuy"), new EventDelegate.Callback(DialogBox.Instance.Close));
                    GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(new EventHitBuilder()
                  .SetEventCategory("Shop")
                  .SetEventAction("Fail Buy: " + this._myShopItem.shopItem.sku + " USER ID: " + User.Instance.ID));
                });
            }
            else if (GameConstants.Market == MarketType.GOOGLE_PLAY)
            {
                if (!GameConstants.GoogleInitializeFailed)
                {
                    // The store returns a receipt, which goes to the server with the item's
                    // general sku rather than its Google Play sku; both trailing callbacks report
                    // a failed purchase the same way.
                    GooglePurchaseManager.Instance.OnPurchaseClicked(_myShopItem.shopItem.googlePlaySku, delegate (string receipt)
                   {
                       // A null or empty receipt is replaced by a new random GUID string before
                       // the server call.
                       if (string.IsNullOrEmpty(receipt))
                       {
                           receipt = Guid.NewGuid().ToString();
                       }
                       ServerManager.Instance.PurchaseProducts(this._myShopItem.shopItem.sku, receipt, delegate (ServerManager.PurchaseResponseStruct result)
                       {
                           DialogBox.Instance.CloseLoading();
                           Purchase();
                           BazaarBridge.Instance.Consume();
                           DialogBox.Instance.ShowInfo(Localization.Get("succesBuy"));
                           NGUITools.SetActive(OpenChestManager.Instance.gameObject, true);
                           OpenChestManager.Instance.Set(result.chestResult, false);
                           GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(new EventHitBuilder()
                          .SetEventCategory("Finance")
                          .SetEventAction("Source Star Special Offer Buy: " + this._myShopItem.chest.minStarReward));
                       }, delegate (string error)
                       {
                           DialogBox.Instance.CloseLoading();
                           DialogBox.Instance.ShowOkDialog(Localization.Get(error), new EventDelegate.Callback(DialogBox.Instance.Close));
                           GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(new EventHitBuilder()
                         .SetEventCategory("Shop")
                         .SetEventAction("Fail Buy: " + this._myShopItem.shopItem.sku + " USER ID: " + User.Instance.ID));
                       });
                   }, delegate ()
                   {
                       DialogBox.Instance.CloseLoading();
                       DialogBox.Instance.ShowOkDialog(Localization.Get("failBuy"), new EventDelegate.Callback(DialogBox.Instance.Close));
                       GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(new EventHitBuilder()
                     .SetEventCategory("Shop")
                     .SetEventAction("Fail Buy: " + this._myShopItem.shopItem.sku + " USER ID: " + User.Instance.ID));
                   }, delegate ()
                   {
                       DialogBox.Instance.CloseLoading();
                       DialogBox.Instance.ShowOkDialog(Localization.Get("failBuy"), new EventDelegate.Callback(DialogBox.Instance.Close));
                       GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(new EventHitBuilder()
                     .SetEventCategory("Shop")
                     .SetEventAction("Fail Buy: " + this._myShopItem.shopItem.sku + " USER ID: " + User.Instance.ID));
                   });
                }
                else
                {
                    DialogBox.Instance.CloseLoading();
                }
            }
        }
    }
}
