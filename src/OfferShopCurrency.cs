/*
 * Renders and sells one entry of the personal shop, and its behavior depends on the item type:
 * free star gifts, ad-rewarded medals, medal packs bought with real money, star packs paid in
 * medals, and stickers. Set fills the amount and price labels, and for stickers it also spawns a
 * preview. OnClick runs the matching flow (store purchase, ad view or medal check) and then sends
 * PurchaseMyShop to the server. Each server success handler computes the logged balance change
 * from the old user values, then overwrites the user state and calls Purchase, which marks the
 * item bought. The market setting chooses between the PurchseManager/TaplighManager path and the
 * GooglePurchaseManager/UnityAdManager path.
 */
using System;
using MainMenuUI;
using Server;
using UnityEngine;

public class OfferShopCurrency : OfferShop
{
    /// <summary>
    /// Exposes the item last passed to Set. Because the backing field is serialized, it can hold an
    /// inspector-assigned value before Set runs.
    /// </summary>
    public MyShopItem MyShopItem
    {
        get { return _myShopItem; }
    }

    [SerializeField] private UILabel _amountLabel;
    [SerializeField] private UILabel _priceLabel;
    [SerializeField] private MyShopItem _myShopItem;
    [SerializeField] private GameObject _stickerPlace;

    public override void Set(IOffer shopItem)
    {
        // The cast assumes callers pass a MyShopItem; any other IOffer throws InvalidCastException
        // here. The cost area is toggled from hasPurchased before the item is stored in the field.
        var item = ((MyShopItem) shopItem);
        if (item.hasPurchased)
            DeactiveCost();
        else
            ActiveCost();
        _myShopItem = item;
        // Labels are filled per type; a type not listed here leaves both labels as they were.
        switch (_myShopItem.myShopItemType)
        {
            case MyShopItemType.StarFree:
                // StarFree and VideoMedal show only an amount, each through its own format key,
                // and never touch the price label.
                _amountLabel.text = string.Format(Localization.Get("shopCost3"), _myShopItem.number);
                break;
            case MyShopItemType.VideoMedal:
                _amountLabel.text = string.Format(Localization.Get("shopCost2"), _myShopItem.number);
                break;
            case MyShopItemType.MedalOffer:
                _amountLabel.text = string.Format(Localization.Get("count"), _myShopItem.number);
                // Outside Google Play the price comes from the item itself through the shopCost
                // format. On Google Play the localized price string is requested from the store by
                // SKU, and "?" is shown when Google billing failed to initialize.
                if (GameConstants.Market != MarketType.GOOGLE_PLAY)
                    _priceLabel.text = string.Format(Localization.Get("shopCost"), _myShopItem.price);
                else if (GameConstants.Market == MarketType.GOOGLE_PLAY)
                {
                    if (!GameConstants.GoogleInitializeFailed)
                    {
                        // Clearing the label modifier makes the store's price string display
                        // exactly as returned rather than reformatted.
                        _priceLabel.modifier = UILabel.Modifier.None;
                        _priceLabel.text = GooglePurchaseManager.Instance.GetLocalizePrice(_myShopItem.shopItem.googlePlaySku);
                    }
                    else
                    {
                        _priceLabel.text = "?";
                    }
                }
                break;
            case MyShopItemType.StarOffer:
                _amountLabel.text = string.Format(Localization.Get("count"), _myShopItem.number);
                // The StarOffer price is shown as a bare number, and OnClick passes this same
                // label text to the offer panel.
                _priceLabel.text = _myShopItem.price.ToString();
                break;
            case MyShopItemType.Sticker:
            {
                // Old sticker previews are removed first. Unity's Destroy takes effect at the end
                // of the frame, so childCount stays constant during the loop and every index stays
                // valid.
                for (int i = 0; i < _stickerPlace.transform.childCount; i++)
                {
                    Destroy(_stickerPlace.transform.GetChild(i).gameObject);
                }
                // A fresh sticker object is created under the placeholder from the manager's
                // object for this sticker name, and its animation is started without sound.
                var stickerObject = NGUITools.AddChild(_stickerPlace,
                        StickerManager.Instance.GetNewStickerObject(_myShopItem.sticker.name).gameObject)
                    .GetComponent<NewStickerObject>();
                stickerObject.SetAnimationOnWithoutSound();
                // The sticker name doubles as the localization key for the amount label.
                _amountLabel.text = Localization.Get(_myShopItem.sticker.name);
                if (GameConstants.Market != MarketType.GOOGLE_PLAY)
                    _priceLabel.text = string.Format(Localization.Get("shopCost"), _myShopItem.price);
                else if (GameConstants.Market == MarketType.GOOGLE_PLAY)
                {
                    if (!GameConstants.GoogleInitializeFailed)
                    {
                        _priceLabel.modifier = UILabel.Modifier.None;
                        _priceLabel.text =GooglePurchaseManager.Instance.GetLocalizePrice(_myShopItem.shopItem.googlePlaySku);
                    }
                    else
                    {
                        _priceLabel.text = "?";
                    }
                }

                break;
            }
        }
    }
    
    /// <summary>
    /// Setting hasPurchased after the base call makes the next OnClick stop at the
    /// hasBeenPurchasedError dialog, and makes a later Set choose DeactiveCost.
    /// </summary>
    public override void Purchase()
    {
        base.Purchase();
        _myShopItem.hasPurchased = true;
    }

    public override void OnClick()
    {
        base.OnClick();
        // Refuses a second purchase of the same entry before any request is sent.
        if (_myShopItem.hasPurchased)
        {
            DialogBox.Instance.ShowError(Localization.Get("hasBeenPurchasedError"));
            return;
        }

        switch (_myShopItem.myShopItemType)
        {
            case MyShopItemType.StarFree:
            {
                // A random GUID fills the token field of the request for this item type.
                var request = new ServerManager.PurchaseMyShopStruct()
                {
                    myShopItemId = _myShopItem.ID,
                    token = Guid.NewGuid().ToString()
                };
                DialogBox.Instance.ShowLoading();
                ServerManager.Instance.PurchaseMyShop(request,
                    result =>
                    {
                       // The delta is taken before SetMedalAndStar replaces the balance. For
                       // example, star 40 and newStar 55 log 15; computing it afterwards would
                       // give 0.
                       var r= result.newStar - User.Instance.star;
                        DialogBox.Instance.CloseLoading();
                        User.Instance.cards = result.newUserCards;
                        User.Instance.SetMedalAndStar(result.newStar, result.newMedal);
                        // The item is marked bought only inside the server reply, after cards and
                        // balances are updated.
                        Purchase();
                        DialogBox.Instance.ShowInfo(Localization.Get("succesBuy"));
                        GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(
                            new EventHitBuilder().SetEventCategory("Finance").SetEventAction("Source Star Free Buy: "+r));
                    });
                break;
            
            }
            case MyShopItemType.VideoMedal:
            {
                // Outside Google Play the ad goes through TaplighManager: it is shown only when
                // loading reports AD_READY, and any other load result shows the noAdReady error.
                if (GameConstants.Market != MarketType.GOOGLE_PLAY)
                {
                    TaplighManager.Instance.LoadAd(TaplighManager.Instance.mainUnit, (adResult, unitCode) =>
                    {
                        if (adResult == PWLoadAdResult.AD_READY)
                            TaplighManager.Instance.ShowAd(unitCode, adViewResult =>
                            {
                                // Only a completed view is rewarded. Any other view result returns
                                // without a message or a server call.
                                if (adViewResult != PWShowAdResult.AD_VIEW_COMPELETE) return;

                                var request = new ServerManager.PurchaseMyShopStruct()
                                {
                                    myShopItemId = _myShopItem.ID,
                                    token = Guid.NewGuid().ToString()
                                };
                                DialogBox.Instance.ShowLoading();
                                ServerManager.Instance.PurchaseMyShop(request,
                                    result =>
                                    {
                                        // Uses the same pre-update delta as the star case, but on
                                        // medals; for example, medal 10 and newMedal 20 log 10.
                                        var r = result.newMedal - User.Instance.medal;
                                        DialogBox.Instance.CloseLoading();
                                        User.Instance.cards = result.newUserCards;
                                        User.Instance.SetMedalAndStar(result.newStar, result.newMedal);
                                        Purchase();
                                        DialogBox.Instance.ShowInfo(Localization.Get("succesBuy"));
                                         GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(
                                            new EventHitBuilder().SetEventCategory("Finance").SetEventAction("Source Medal Free Watch Ad Buy: " + r));
                                    });
                            });
                        else
                            DialogBox.Instance.ShowError(Localization.Get("noAdReady"));
                    });
                }
                else if (GameConstants.Market == MarketType.GOOGLE_PLAY)
                {
                    // On Google Play UnityAdManager loads the "main" placement. The second
                    // callback reports that no ad is ready, and only ShowResult.Finished leads to
                    // the server request.
                    UnityAdManager.Instance.LoadAd("main", () =>
                    {
                        UnityAdManager.Instance.ShowAd("main", (adViewResult) =>
                        {
                            if (adViewResult == UnityEngine.Advertisements.ShowResult.Finished)
                            {
                                var request = new ServerManager.PurchaseMyShopStruct()
                                {
                                    myShopItemId = _myShopItem.ID,
                                    token = Guid.NewGuid().ToString()
                                };
                                DialogBox.Instance.ShowLoading();
                                ServerManager.Instance.PurchaseMyShop(request,
                                    result =>
                                    {
                                        var r = result.newMedal - User.Instance.medal;
                                        DialogBox.Instance.CloseLoading();
                                        User.Instance.cards = result.newUserCards;
                                        User.Instance.SetMedalAndStar(result.newStar, result.newMedal);
                                        Purchase();
                                        DialogBox.Instance.ShowInfo(Localization.Get("succesBuy"));
                                        GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(
                                            new EventHitBuilder().SetEventCategory("Finance").SetEventAction("Source Medal Free Watch Ad Buy: " + r));
                                    });
                            }
                        });
                    }, () =>
                    {
                        DialogBox.Instance.ShowError(Localization.Get("noAdReady"));
                    });
                }
                break;
            }
            case MyShopItemType.StarOffer:
                // The offer panel receives this entry's gameObject and the displayed price text;
                // the lambda runs as the panel's confirm action.
                ShopManager.Instance.ShowShopOfferPanel(gameObject, _priceLabel.text, () =>
                {
                    // The medal balance is checked locally before the server is asked. For
                    // example, medal 30 with price 50 shows lowMedal and sends nothing.
                    if (User.Instance.medal >= _myShopItem.price)
                    {
                        var request = new ServerManager.PurchaseMyShopStruct()
                        {
                            myShopItemId = _myShopItem.ID,
                            token = Guid.NewGuid().ToString()
                        };
                        DialogBox.Instance.ShowLoading();
                        ServerManager.Instance.PurchaseMyShop(request,
                            result =>
                            {
                                // Two events are logged: stars gained as a source and medals spent
                                // as a sink. With medal 100→70 and star 5→25, they read 20 and 30.
                                var rStar = result.newStar - User.Instance.star;
                                var rMedal = User.Instance.medal - result.newMedal;
                                DialogBox.Instance.CloseLoading();
                                User.Instance.cards = result.newUserCards;
                                User.Instance.SetMedalAndStar(result.newStar, result.newMedal);
                                Purchase();
                                DialogBox.Instance.ShowInfo(Localization.Get("succesBuy"));
                                GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(
                                    new EventHitBuilder().SetEventCategory("Finance").SetEventAction("Source Star Offer Buy: " + rStar));
                                GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(
                                   new EventHitBuilder().SetEventCategory("Finance").SetEventAction("Sink Medal Offer Buy: " + rMedal));
                            });
                    }
                    else
                    {
                        DialogBox.Instance.ShowError(Localization.Get("lowMedal"));
                    }
                });
                break;
            case MyShopItemType.MedalOffer:
            {
                // The loading dialog opens before the market branch, so success, store failure and
                // the Google-init-failed path each close it.
                DialogBox.Instance.ShowLoading();
                if (GameConstants.Market != MarketType.GOOGLE_PLAY)
                {
                    // The token that the store callback supplies is sent to the server in place of
                    // a GUID.
                    PurchseManager.Instance.OnPurchaseClick(_myShopItem.shopItem.sku, (sku, token) =>
                    {
                        var request = new ServerManager.PurchaseMyShopStruct()
                        {
                            myShopItemId = _myShopItem.ID,
                            token = token
                        };
                        ServerManager.Instance.PurchaseMyShop(request,
                            result =>
                            {
                                var r= result.newMedal - User.Instance.medal;
                                DialogBox.Instance.CloseLoading();
                                User.Instance.cards = result.newUserCards;
                                User.Instance.SetMedalAndStar(result.newStar, result.newMedal);
                                Purchase();
                                // Consume runs only after the server has granted the medals,
                                // following SetMedalAndStar and Purchase.
                                BazaarBridge.Instance.Consume();
                                DialogBox.Instance.ShowInfo(Localization.Get("succesBuy"));
                                GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(
                                    new EventHitBuilder().SetEventCategory("Finance").SetEventAction("Source Medal Offer Buy: " + r));                              
                            });
                        
                    }, () =>
                    {
                        // A store failure logs the SKU and the user ID under the Shop category
                        // instead of as a Finance event.
                        DialogBox.Instance.CloseLoading();
                        DialogBox.Instance.ShowOkDialog(Localization.Get("failBuy"), DialogBox.Instance.Close);
                        GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(
                            new EventHitBuilder().SetEventCategory("Shop").SetEventAction("Fail Buy: " + _myShopItem.shopItem.sku+" USER ID: "+User.Instance.ID));
                    });
                }
                else if (GameConstants.Market == MarketType.GOOGLE_PLAY)
                {
                    // Google Play purchases run only when billing initialized; otherwise the
                    // loading dialog is closed with no message.
                    if (!GameConstants.GoogleInitializeFailed)
                    {
                        // The two trailing callbacks handle failure identically, with the failBuy
                        // dialog and a Shop log.
                        GooglePurchaseManager.Instance.OnPurchaseClicked(_myShopItem.shopItem.googlePlaySku, (receipt) =>
                            {
                                // A null or empty receipt is replaced by a new GUID so that the
                                // request always carries a token.
                                if (string.IsNullOrEmpty(receipt))
                                    receipt = Guid.NewGuid().ToString();
                                var request = new ServerManager.PurchaseMyShopStruct()
                                {
                                    myShopItemId = _myShopItem.ID,
                                    token = receipt
                                };
                                ServerManager.Instance.PurchaseMyShop(request,
                                        result =>
                                        {
                                            var r = result.newMedal - User.Instance.medal;
                                            DialogBox.Instance.CloseLoading();
                                            User.Instance.cards = result.newUserCards;
                                            User.Instance.SetMedalAndStar(result.newStar, result.newMedal);
                                            Purchase();
                                            BazaarBridge.Instance.Consume();
                                            DialogBox.Instance.ShowInfo(Localization.Get("succesBuy"));
                                            GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(
                                                new EventHitBuilder().SetEventCategory("Finance").SetEventAction("Source Medal Offer Buy: " + r));
                                        });
                            },
                            () =>
                            {
                                DialogBox.Instance.CloseLoading();
                                DialogBox.Instance.ShowOkDialog(Localization.Get("failBuy"), DialogBox.Instance.Close);
                                GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(
                                    new EventHitBuilder().SetEventCategory("Shop").SetEventAction("Fail Buy: " + _myShopItem.shopItem.sku + " USER ID: " + User.Instance.ID));
                            }, () =>
                            {
                                DialogBox.Instance.CloseLoading();
                                DialogBox.Instance.ShowOkDialog(Localization.Get("failBuy"), DialogBox.Instance.Close);
                                GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(
                                    new EventHitBuilder().SetEventCategory("Shop").SetEventAction("Fail Buy: " + _myShopItem.shopItem.sku + " USER ID: " + User.Instance.ID));
                            });
                    }
                    else
                    {
                        DialogBox.Instance.CloseLoading();
                    }
                }

                
                break;
            }
            case MyShopItemType.Sticker:
            {
                DialogBox.Instance.ShowLoading();
                if (GameConstants.Market != MarketType.GOOGLE_PLAY)
                {
                    // Non-Google sticker purchases use the sticker's own SKU. Success appends the
                    // returned sticker to the user's collection instead of updating cards and
                    // balances.
                    PurchseManager.Instance.OnPurchaseClick(_myShopItem.sticker.sku, (sku, token) =>
                    {
                        var request = new ServerManager.PurchaseMyShopStruct()
                        {
                            myShopItemId = _myShopItem.ID,
                            token = token
                        };
                        ServerManager.Instance.PurchaseMyShop(request,
                            result =>
                            {
                                DialogBox.Instance.CloseLoading();
                                BazaarBridge.Instance.Consume();
                                DialogBox.Instance.ShowInfo(Localization.Get("succesBuy"));
                                User.Instance.stickers.Add(result.newSticker);
                                Purchase();
                                GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(
                                    new EventHitBuilder().SetEventCategory("Shop").SetEventAction("Purchase: " + _myShopItem.sticker.sku+" USER ID: "+User.Instance.ID));                            
                            });
                    }, () =>
                    {
                        DialogBox.Instance.CloseLoading();
                        DialogBox.Instance.ShowOkDialog(Localization.Get("failBuy"), DialogBox.Instance.Close);
                        // The failure event records the sticker ID, while the success event
                        // records its SKU.
                        GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(
                            new EventHitBuilder().SetEventCategory("Shop").SetEventAction("Fail Buy: " + _myShopItem.sticker.ID + " USER ID: " + User.Instance.ID));
                    });
                }
                else if (GameConstants.Market == MarketType.GOOGLE_PLAY)
                {
                    if (!GameConstants.GoogleInitializeFailed)
                    {
                        // On Google Play the sticker is bought with the linked shopItem's
                        // googlePlaySku. Success updates cards and balances and logs a medal
                        // delta, in the same way as the medal offer.
                        GooglePurchaseManager.Instance.OnPurchaseClicked(_myShopItem.shopItem.googlePlaySku, (receipt) =>
                            {
                                if (string.IsNullOrEmpty(receipt))
                                    receipt = Guid.NewGuid().ToString();
                                var request = new ServerManager.PurchaseMyShopStruct()
                                {
                                    myShopItemId = _myShopItem.ID,
                                    token = receipt
                                };
                                ServerManager.Instance.PurchaseMyShop(request,
                                    result =>
                                    {
                                        var r = result.newMedal - User.Instance.medal;
                                        DialogBox.Instance.CloseLoading();
                                        User.Instance.cards = result.newUserCards;
                                        User.Instance.SetMedalAndStar(result.newStar, result.newMedal);
                                        Purchase();
                                        BazaarBridge.Instance.Consume();
                                        DialogBox.Instance.ShowInfo(Localization.Get("succesBuy"));
                                        GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(
                                            new EventHitBuilder().SetEventCategory("Finance").SetEventAction("Source Medal Offer Buy: " + r));
                                    });
                            },
                            () =>
                            {
                                DialogBox.Instance.CloseLoading();
                                DialogBox.Instance.ShowOkDialog(Localization.Get("failBuy"), DialogBox.Instance.Close);
                                GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(
                                    new EventHitBuilder().SetEventCategory("Shop").SetEventAction("Fail Buy: " + _myShopItem.shopItem.sku + " USER ID: " + User.Instance.ID));
                            }, () =>
                            {
                                DialogBox.Instance.CloseLoading();
                                DialogBox.Instance.ShowOkDialog(Localization.Get("failBuy"), DialogBox.Instance.Close);
                                GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(
                                    new EventHitBuilder().SetEventCategory("Shop").SetEventAction("Fail Buy: " + _myShopItem.shopItem.sku + " USER ID: " + User.Instance.ID));
                            });
                    }
                    else
                    {
                        DialogBox.Instance.CloseLoading();
                    }
                }
                break;
            }
        }
    }
}
