/*
 * Offers one featured card the user does not own yet: the first COMING_SOON card in
 * MainManager.CARDS, or the first PURCHASEABLE one when no card is coming soon. Set decides
 * visibility and price text; when there is no such card or the user already has it, the entry
 * hides itself and resets the enclosing scroll view. OnClick opens the card detail panel, whose
 * confirm callback runs the store purchase and then PurchaseProducts on the server. On success the
 * user's cards are replaced and both the panel and the entry are hidden.
 */
using System;
using System.Linq;
using MainMenuUI;
using Server;
using UnityEngine;

public class OfferShopNewCard : OfferShop
{
    [SerializeField] private ShopNewCardPanel _newCardPanel;
    [SerializeField] private UILabel _priceLabel;
    [SerializeField] private UITexture _picTexture;
    private Product _shopItem;
    private Card _card;
    
    void Awake()
    {
        // A blank Product is set on wake, so visibility and the labels are settled before any real
        // offer is assigned.
        Set(new Product());
    }

    public override void Set(IOffer shopCard)
    {
        // The cast requires a Product, and the product is stored before base.Set runs.
        var item = ((Product) shopCard);
        _shopItem = item;
        base.Set(shopCard);
        // AllowShowCard already fills _card as a side effect; the next line reads the same card
        // again through GetCard.
        if (AllowShowCard)
        {
            _card = GetCard;
            _picTexture.mainTexture = ArmyTextureManager.GetTexture(_card.name, 0, false);
            // Only a purchasable card shows a price. A COMING_SOON card, which GetCard prefers,
            // shows the comingSoon text instead.
            if (_card.cardState == CardState.PURCHASEABLE)
            {
                // The price follows the market rule: the item price outside Google Play, the
                // store-localized price on it, and "?" if Google initialization failed.
                if (GameConstants.Market != MarketType.GOOGLE_PLAY)
                    _priceLabel.text = string.Format(Localization.Get("shopCost"), _shopItem.price);
                else if (GameConstants.Market == MarketType.GOOGLE_PLAY)
                {
                    if (!GameConstants.GoogleInitializeFailed)
                    {
                        _priceLabel.modifier = UILabel.Modifier.None;
                        _priceLabel.text =
                            GooglePurchaseManager.Instance.GetLocalizePrice(_shopItem.googlePlaySku);
                    }
                    else
                    {
                        _priceLabel.text = "?";
                    }
                }
            }
            else
            {
                _priceLabel.text = Localization.Get("comingSoon");
            }
        }
        else
        {
            NGUITools.SetActive(gameObject, false);
            // The scroll view is taken from two levels up, and its position is reset after this
            // entry is hidden.
            transform.parent.parent.GetComponent<UIScrollView>().ResetPosition();
        }
    }

    /// <summary>
    /// True only when some card is COMING_SOON or PURCHASEABLE and no user card has the chosen
    /// card's ID. For example, if card 7 is coming soon and the user owns card 7, this is false and
    /// the entry hides.
    /// </summary>
    private bool AllowShowCard
    {
        get
        {
            if (MainMenuUI.MainManager.CARDS.Any(t => t.cardState == CardState.COMING_SOON) ||
                MainMenuUI.MainManager.CARDS.Any(t => t.cardState == CardState.PURCHASEABLE))
            {
                _card = GetCard;
                if (!User.Instance.cards.Any(t => t.card.ID == _card.ID))
                    return true;
            }

            return false;
        }
    }

    /// <summary>
    /// A COMING_SOON card wins over a PURCHASEABLE one. The result is null when no card is in
    /// either state, which AllowShowCard rules out before reading it.
    /// </summary>
    private Card GetCard
    {
        get
        {
            var newCard = MainMenuUI.MainManager.CARDS
              .Find(t => t.cardState == CardState.COMING_SOON);
            if (newCard == null)
               newCard = MainMenuUI.MainManager.CARDS
                .Find(t => t.cardState == CardState.PURCHASEABLE);
            return newCard;
        }
    }

    public override void Purchase()
    {
        // Hides the detail panel and this entry, then resets the scroll view, matching the hidden
        // state that Set produces.
        NGUITools.SetActive(_newCardPanel.gameObject, false);
        NGUITools.SetActive(gameObject, false);
        transform.parent.parent.GetComponent<UIScrollView>().ResetPosition();
    }

    public override void OnClick()
    {
        base.OnClick();
        NGUITools.SetActive(_newCardPanel.gameObject, true);

        // The panel receives the live price label and the chosen card; the lambda is its confirm
        // action.
        _newCardPanel.Set(_priceLabel, _card, () =>
        {
            DialogBox.Instance.ShowLoading();
            if (GameConstants.Market != MarketType.GOOGLE_PLAY)
            {
                PurchseManager.Instance.OnPurchaseClick(_shopItem.sku, (sku, token) =>
                {
                    // The server receives the SKU and the token returned by the store callback.
                    ServerManager.Instance.PurchaseProducts(sku, token,
                    result =>
                    {
                        DialogBox.Instance.CloseLoading();
                        Purchase();
                        BazaarBridge.Instance.Consume();
                        DialogBox.Instance.ShowInfo(Localization.Get("succesBuy"));
                        // Cards are replaced with the server's list, so a later AllowShowCard
                        // finds the card owned.
                        User.Instance.cards = result.newUserCards;
                        GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(
                            new EventHitBuilder().SetEventCategory("Shop").SetEventAction("Succeed Buy: " + _shopItem.sku + " NEW CARD "+User.Instance.ID));
                    }, error =>
                    {
                        DialogBox.Instance.CloseLoading();
                        // The server's error string is used directly as a localization key.
                        DialogBox.Instance.ShowOkDialog(Localization.Get(error), DialogBox.Instance.Close);
                        GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(
                            new EventHitBuilder().SetEventCategory("Shop").SetEventAction("Fail Buy: " + _shopItem.sku + " USER ID: " + User.Instance.ID));
                    });
                }, () =>
                {
                    DialogBox.Instance.CloseLoading();
                    DialogBox.Instance.ShowOkDialog(Localization.Get("failBuy"), DialogBox.Instance.Close);
                    GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(
                        new EventHitBuilder().SetEventCategory("Shop").SetEventAction("Fail Buy: " + _shopItem.sku + " USER ID: " + User.Instance.ID));
                });
            }
            else if (GameConstants.Market == MarketType.GOOGLE_PLAY)
            {
                if (!GameConstants.GoogleInitializeFailed)
                {
                    GooglePurchaseManager.Instance.OnPurchaseClicked(_shopItem.googlePlaySku, (receipt) =>
                        {
                            if (string.IsNullOrEmpty(receipt))
                                receipt = Guid.NewGuid().ToString();
                            // Google receipts go to the same server call, paired with this
                            // product's sku; an empty receipt is first replaced by a GUID.
                            ServerManager.Instance.PurchaseProducts(_shopItem.sku, receipt,
                                result =>
                                {
                                    DialogBox.Instance.CloseLoading();
                                    Purchase();
                                 
                                    DialogBox.Instance.ShowInfo(Localization.Get("succesBuy"));
                                    User.Instance.cards = result.newUserCards;
                                    GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(
                                        new EventHitBuilder().SetEventCategory("Shop").SetEventAction("Succeed Buy: " + _shopItem.sku + " NEW CARD "+User.Instance.ID));
                                }, error =>
                                {
                                    DialogBox.Instance.CloseLoading();
                                    DialogBox.Instance.ShowOkDialog(Localization.Get(error), DialogBox.Instance.Close);
                                    GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(
                                        new EventHitBuilder().SetEventCategory("Shop").SetEventAction("Fail Buy: " + _shopItem.sku + " USER ID: " + User.Instance.ID));
                                });
                        },
                        () =>
                        {
                            DialogBox.Instance.CloseLoading();
                            DialogBox.Instance.ShowOkDialog(Localization.Get("failBuy"), DialogBox.Instance.Close);
                            GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(
                                new EventHitBuilder().SetEventCategory("Shop").SetEventAction("Fail Buy: " + _shopItem.sku + " USER ID: " + User.Instance.ID));
                        }, () =>
                        {
                            DialogBox.Instance.CloseLoading();
                            DialogBox.Instance.ShowOkDialog(Localization.Get("failBuy"), DialogBox.Instance.Close);
                            GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(
                                new EventHitBuilder().SetEventCategory("Shop").SetEventAction("Fail Buy: " + _shopItem.sku + " USER ID: " + User.Instance.ID));
                        });
                }
                else
                {
                    // When Google billing is unavailable, the loading dialog simply closes.
                    DialogBox.Instance.CloseLoading();
                }
            }
        });
    }
}
