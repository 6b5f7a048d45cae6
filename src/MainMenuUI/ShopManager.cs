/*
 * Builds the main menu shop on Start from the product and shop data held in MainManager. Products
 * are first split by type, and then each category's slots are bound to buy actions, followed by
 * offers, stickers and the early-access card. Medal packs go through the market's own purchase
 * flow and are then confirmed with ServerManager. Stars and chests are paid in medals by calling
 * ServerManager directly with a generated token. On a successful buy the code updates User,
 * records a particle index and the "onMatch" flag, and logs analytics; on failure it closes the
 * loading dialog and shows a localized message.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.UI;
using Server;

namespace MainMenuUI
{
    public class ShopManager : MonoBehaviour
    {
        /// <summary>
        /// Cached singleton. The constructor sets it, and the Instance getter falls back to a scene
        /// search when it is null.
        /// </summary>
        private static ShopManager _instance;
        [SerializeField] GameObject _medalObjectsParent;
        [SerializeField] GameObject _starObjectsParent;
        [SerializeField] GameObject _backPackObjectsParent;
        [SerializeField] GameObject _offersObjectsParent;
        [SerializeField] GameObject _stickerObjectsParent;
        [SerializeField] GameObject _offersCardsParent;
        [SerializeField] OfferShop[] _offerCards;
        [SerializeField] OfferShop[] _offerItems;
        [SerializeField] OfferShop _earlyAccesCard;
        [SerializeField] GameObject _offersItemsParent;
        [SerializeField] GameObject vipGo;
        [SerializeField] GameObject recoveryShop;
        [SerializeField] List<Product> _medalProducts;
        [SerializeField] List<Product> _starProducts;
        [SerializeField] List<Product> _backPackProducts;
        [SerializeField] Product _earlyAccessProduct;
        [SerializeField] List<MyShopItem> _stickerProducts;

        [SerializeField] ShopStarPanel _starPanel;
        [SerializeField] ShopChestPanel _chestPanel;
        [SerializeField] ShopOfferPanel _offerPanel;
        [SerializeField] UIInput _inputField;
        [SerializeField] TabManager _tabManager;
        /// <summary>
        /// Searches the scene with FindObjectOfType only while the cached field is null. It returns
        /// null if the scene has no ShopManager.
        /// </summary>
        public static ShopManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<ShopManager>();
                }
                return _instance;
            }
        }
        ShopManager()
        {
            _instance = this;
        }

        /// <summary>
        /// The index arrives as text, for example from a UI event argument. int.Parse throws for
        /// anything that is not an integer.
        /// </summary>
        public void SetTab(string index)
        {
            _tabManager.SelectIndex(int.Parse(index));
        }

        /// <summary>
        /// Shows loading, then sends the typed code to the server. Each callback closes the loading
        /// dialog itself.
        /// </summary>
        public void ClaimCode()
        {
            DialogBox.Instance.ShowLoading();
            ServerManager.Instance.ClaimCode(_inputField.value, (newStar) =>
            {
                DialogBox.Instance.CloseLoading();
                // The reward shown is newStar minus the star count User still holds, so it must be
                // computed before SetStar. For example, 40 held and 90 returned shows 50.
                DialogBox.Instance.ShowOkDialog(string.Format(Localization.Get("claimCode", true), newStar - User.Instance.star), DialogBox.Instance.Close);
                MainManager.Instance.ParticleManager.LastIndex = 18;
                PlayerPrefs.SetInt("onMatch", 1);
                User.Instance.SetStar((int)newStar);
            }, (errorCode) =>
            {
                // The server's error code doubles as the localization key for the message shown.
                DialogBox.Instance.CloseLoading();
                DialogBox.Instance.ShowError(Localization.Get(errorCode, true));
            });
        }

        /// <summary>
        /// Only deactivates the VIP object. It is called at Start for premium users and after a
        /// "PW_Special" purchase.
        /// </summary>
        void HideVIP()
        {
            NGUITools.SetActive(vipGo, false);
        }

        /// <summary>
        /// The panel is activated before Set, so it is live when filled with the clone, the cost
        /// text and the confirm callback.
        /// </summary>
        public void ShowShopOfferPanel(GameObject clone, string cost, EventDelegate.Callback callback)
        {
            NGUITools.SetActive(_offerPanel.gameObject, true);
            _offerPanel.Set(clone, cost, callback);
        }

        /// <summary>
        /// Recovery differs by market. On GOOGLE_PLAY, or any market other than the two named, the
        /// call does nothing.
        /// </summary>
        public void RecoveryPurchase()
        {
            if (GameConstants.Market == MarketType.BAZAAR)
            {
                BazaarBridge.Instance.Consume();
            }
            else if (GameConstants.Market == MarketType.MYKET)
            {
                PurchseManager.Instance.Recovery();
            }
        }

        /// <summary>
        /// Rebuilds the three lists from MainManager.PRODUCTS, replacing whatever the inspector
        /// assigned. Types not named in the switch are ignored.
        /// </summary>
        void SetProducts()
        {
            _medalProducts = new List<Product>();
            _starProducts = new List<Product>();
            _backPackProducts = new List<Product>();
            foreach (var item in MainManager.PRODUCTS)
            {
                switch (item.type)
                {
                    case ShopItemType.Medal:
                        _medalProducts.Add(item);
                        break;
                    case ShopItemType.Star:
                        _starProducts.Add(item);
                        break;
                    case ShopItemType.Chest:
                        _backPackProducts.Add(item);
                        break;
                    case ShopItemType.EarlyAccess:
                        // Only the last EarlyAccess product found is kept. If there is none, the
                        // field keeps whatever it already held.
                        _earlyAccessProduct = item;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Binds the user's shop data to fixed slots and never goes past the shorter of data and
        /// slots. Items that are not stickers fill _offerItems in order through a separate counter,
        /// so stickers mixed into the list leave no gaps, and items beyond the slot count are
        /// dropped. Stickers are gathered into a fresh _stickerProducts list, which SetStickers
        /// reads afterwards.
        /// </summary>
        void SetOffers()
        {
            var offerObjectCounter = 0;
            _stickerProducts = new List<MyShopItem>();
            for (int i = 0; i < MainManager.USERSHOP.shopCards.Count && i < _offerCards.Length; i++)
            {
                ((IShopOffer)_offerCards[i]).Set(MainManager.USERSHOP.shopCards[i]);
            }
            for (int i = 0; i < MainManager.USERSHOP.myShopItems.Count; i++)
            {
                if (MainManager.USERSHOP.myShopItems[i].myShopItemType != MyShopItemType.Sticker)
                {
                    if (_offerItems.Length > offerObjectCounter)
                    {
                        ((IShopOffer)_offerItems[offerObjectCounter]).Set(MainManager.USERSHOP.myShopItems[i]);
                        offerObjectCounter++;
                    }
                }
                else
                    _stickerProducts.Add(MainManager.USERSHOP.myShopItems[i]);

            }
            // Sticker data goes to the sticker parent's children in order. Children beyond the
            // data count are left untouched here and are destroyed later by SetStickers.
            for (int i = 0; i < _stickerProducts.Count && i < _stickerObjectsParent.transform.childCount; i++)
            {
                _stickerObjectsParent.transform.GetChild(i).GetComponent<IShopOffer>().Set(_stickerProducts[i]);
            }
            // Bound only when SetProducts found an EarlyAccess product, or when the field already
            // held one.
            if (_earlyAccessProduct != null)
            {
                _earlyAccesCard.Set(_earlyAccessProduct);
            }
        }

        /// <summary>
        /// Each medal product is bound to the child at the same index, so the parent needs at least
        /// as many children as there are products; GetChild throws otherwise. shopObject and mp are
        /// locals of each iteration, so every click handler captures its own product and slot.
        /// </summary>
        void SetMedalObjects()
        {
            for (int i = 0; i < _medalProducts.Count; i++)
            {
                var shopObject = _medalObjectsParent.transform.GetChild(i).GetComponent<ShopObject>();
                var mp = _medalProducts[i];
                shopObject.Set(mp, () =>
                {
                    DialogBox.Instance.ShowLoading();
                    // Every market except GOOGLE_PLAY goes through PurchseManager, whose success
                    // callback hands back a sku and a purchase token for server confirmation.
                    if (GameConstants.Market != MarketType.GOOGLE_PLAY)
                    {
                        PurchseManager.Instance.OnPurchaseClick(mp.sku, (sku, token) =>
                        {
                            ServerManager.Instance.PurchaseProducts(sku, token, (result) =>
                            {
                                // Computed before SetMedal, while User still holds the old count.
                                // For example, 100 held and 250 returned logs 150 in the finance
                                // event.
                                var medalChanged = result.newMedal - User.Instance.medal;
                                DialogBox.Instance.CloseLoading();
                                BazaarBridge.Instance.Consume();
                                DialogBox.Instance.ShowInfo(Localization.Get("succesBuy", true));
                                // The slot's particle index is passed on to MainManager's
                                // ParticleManager, alongside the "onMatch" flag, before the new
                                // medal count is applied.
                                MainManager.Instance.ParticleManager.LastIndex = shopObject.ParticleIndex;
                                PlayerPrefs.SetInt("onMatch", 1);
                                User.Instance.SetMedal(result.newMedal);
#region Analytics
                                GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Shop").SetEventAction("Purchase: " + mp.sku + " USER ID: " + User.Instance.ID));
                                GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Finance").SetEventAction("S: " + medalChanged));
#endregion
                                // The "PW_Special" sku also makes the user premium, hides the VIP
                                // entry, runs MainManager's VIP check and adds the "vip"
                                // achievement.
                                if (mp.sku == "PW_Special")
                                {
                                    User.Instance.is_premium = true;
                                    HideVIP();
                                    MainManager.Instance.VipCheck();
                                    AchievementKeys.Instance.AddAchievement("vip", 1);
                                }

                            }, (errorCode) =>
                            {
                                // A server rejection shows its error code, localized, in an OK
                                // dialog.
                                DialogBox.Instance.CloseLoading();
                                DialogBox.Instance.ShowOkDialog(Localization.Get(errorCode, true), DialogBox.Instance.Close);
                            });
                        }, () =>
                        {
                            // Called when the market purchase does not succeed. The server is not
                            // contacted on this path.
                            DialogBox.Instance.CloseLoading();
                            DialogBox.Instance.ShowOkDialog(Localization.Get("failBuy", true), DialogBox.Instance.Close);
#region Analytics
                            GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Shop").SetEventAction("Fail Buy: " + mp.sku + " USER ID: " + User.Instance.ID));
#endregion
                        });
                    }
                    else if (GameConstants.Market == MarketType.GOOGLE_PLAY)
                    {
                        // If Google purchasing failed to initialize, the click only closes the
                        // loading dialog and shows no message.
                        if (!GameConstants.GoogleInitializeFailed)
                        {
                            GooglePurchaseManager.Instance.OnPurchaseClicked(mp.googlePlaySku, (receipt) =>
                            {
                                // An empty receipt is replaced by a new GUID, so the server call
                                // always receives a non-empty token string.
                                if (string.IsNullOrEmpty(receipt))
                                {
                                    receipt = Guid.NewGuid().ToString();
                                }
                                // The server receives the general sku, not googlePlaySku, so both
                                // market paths confirm with the same product key.
                                ServerManager.Instance.PurchaseProducts(mp.sku, receipt, (result) =>
                                {
                                    var medalChanged = result.newMedal - User.Instance.medal;
                                    DialogBox.Instance.CloseLoading();
                                    BazaarBridge.Instance.Consume();
                                    DialogBox.Instance.ShowInfo(Localization.Get("succesBuy", true));
                                    MainManager.Instance.ParticleManager.LastIndex = shopObject.ParticleIndex;
                                    PlayerPrefs.SetInt("onMatch", 1);
                                    User.Instance.SetMedal(result.newMedal);
#region Analytics
                                    GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Shop").SetEventAction("Purchase: " + mp.sku + " USER ID: " + User.Instance.ID));
                                    GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Finance").SetEventAction("Source Medal Buy: " + medalChanged));
#endregion
                                    if (mp.sku == "PW_Special")
                                    {
                                        User.Instance.is_premium = true;
                                        HideVIP();
                                        MainManager.Instance.VipCheck();
                                        AchievementKeys.Instance.AddAchievement("vip", 1);
                                    }
                                }, (errorCode) =>
                                {
                                    DialogBox.Instance.CloseLoading();
                                    DialogBox.Instance.ShowOkDialog(Localization.Get(errorCode, true), DialogBox.Instance.Close);
                                });
                            }, () =>
                            {
                                // The two failure callbacks given to OnPurchaseClicked behave the
                                // same way: each closes loading, shows "failBuy" and logs the
                                // failed sku.
                                DialogBox.Instance.CloseLoading();
                                DialogBox.Instance.ShowOkDialog(Localization.Get("failBuy", true), DialogBox.Instance.Close);
#region Analytics
                                GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Shop").SetEventAction("Fail Buy: " + mp.sku + " USER ID: " + User.Instance.ID));
#endregion

                            }, () =>
                            {
                                DialogBox.Instance.CloseLoading();
                                DialogBox.Instance.ShowOkDialog(Localization.Get("failBuy", true), DialogBox.Instance.Close);
#region Analytics
                                GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Shop").SetEventAction("Fail Buy: " + mp.sku + " USER ID: " + User.Instance.ID));
#endregion
                            });
                        }
                        else
                        {
                            DialogBox.Instance.CloseLoading();
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Star packs cost medals. A click opens the star panel, and its confirm action calls the
        /// server directly with a fresh GUID as the token, with no market purchase involved.
        /// </summary>
        void SetStarObjects()
        {
            for (int i = 0; i < _starProducts.Count; i++)
            {
                var shopObject = _starObjectsParent.transform.GetChild(i).GetComponent<ShopObject>();
                var sp = _starProducts[i];
                shopObject.Set(sp, () =>
                {
                    NGUITools.SetActive(_starPanel.gameObject, true);
                    _starPanel.Set(shopObject.SpriteName, sp, () =>
                    {
                        ServerManager.Instance.PurchaseProducts(sp.sku, Guid.NewGuid().ToString(), (result) =>
                        {
                            // Both differences are read before SetMedalAndStar. Medals spent is
                            // old minus new, and stars gained is new minus old; for example,
                            // medals going from 300 to 200 and stars from 10 to 60 log 100 and 50.
                            var medalChanged = User.Instance.medal - result.newMedal;
                            var starChanged = result.star - User.Instance.star;
                            NGUITools.SetActive(_starPanel.gameObject, false);
                            DialogBox.Instance.ShowInfo(Localization.Get("succesBuy", true));
                            MainManager.Instance.ParticleManager.LastIndex = shopObject.ParticleIndex;
                            PlayerPrefs.SetInt("onMatch", 1);
                            User.Instance.SetMedalAndStar(result.star, result.newMedal);
#region Analytics
                            GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Shop").SetEventAction("Purchase: " + sp.sku + " USER ID: " + User.Instance.ID));
                            GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Finance").SetEventAction("Source Star Buy: " + starChanged));
                            GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Finance").SetEventAction("Sink Medal Buy: " + medalChanged));
#endregion
                        }, (errorCode) =>
                        {
                            // A "tokenIsWrong" error on this medal-paid purchase is shown with the
                            // "lowMedal" message instead.
                            if (errorCode == "tokenIsWrong")
                            {
                                errorCode = "lowMedal";
                            }
                            DialogBox.Instance.CloseLoading();
                            NGUITools.SetActive(_starPanel.gameObject, false);
                            DialogBox.Instance.ShowOkDialog(Localization.Get(errorCode, true), DialogBox.Instance.Close);
                        });
                    });
                });
            }
        }

        /// <summary>
        /// Chest products are bound the same way as stars. Confirming shows loading, buys with a
        /// fresh GUID token, and then opens OpenChestManager with the server's chest result.
        /// </summary>
        void SetBackPackObjects()
        {
            for (int i = 0; i < _backPackProducts.Count; i++)
            {
                var sp = _backPackProducts[i];
                var shopObject = _backPackObjectsParent.transform.GetChild(i).GetComponent<ShopObject>();
                shopObject.Set(sp, () =>
                {
                    NGUITools.SetActive(_chestPanel.gameObject, true);
                    _chestPanel.Set(shopObject.SpriteName, sp, () =>
                    {
                        DialogBox.Instance.ShowLoading();
                        ServerManager.Instance.PurchaseProducts(sp.sku, Guid.NewGuid().ToString(), (result) =>
                        {
                            DialogBox.Instance.CloseLoading();
                            NGUITools.SetActive(_chestPanel.gameObject, false);
                            NGUITools.SetActive(OpenChestManager.Instance.gameObject, true);
                            OpenChestManager.Instance.Set(result.chestResult, true);
#region Analytics
                            GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Shop").SetEventAction("Purchase: " + sp.sku + " USER ID: " + User.Instance.ID));
#endregion
                        }, (errorCode) =>
                        {
                            // As with stars, "tokenIsWrong" is shown as "lowMedal". Unlike the
                            // star flow, the chest panel is left open after an error.
                            if (errorCode == "tokenIsWrong")
                            {
                                errorCode = "lowMedal";
                            }
                            DialogBox.Instance.CloseLoading();
                            DialogBox.Instance.ShowOkDialog(Localization.Get(errorCode, true), DialogBox.Instance.Close);
                        });
                    });
                });
            }
        }

        /// <summary>
        /// Destroys the sticker slots beyond the number of sticker products, so SetOffers must have
        /// filled _stickerProducts first. Destroy takes effect at the end of the frame, so
        /// childCount and the child indices stay stable during the loop.
        /// </summary>
        void SetStickers()
        {
            if (_stickerProducts.Count < _stickerObjectsParent.transform.childCount)
            {
                for (int i = _stickerProducts.Count; i < _stickerObjectsParent.transform.childCount; i++)
                {
                    Destroy(_stickerObjectsParent.transform.GetChild(i).gameObject);
                }
            }
        }

        /// <summary>
        /// SetProducts must run first, because the binding methods read its lists, and SetOffers
        /// must run before SetStickers. For users who are already premium, the VIP entry is hidden
        /// before any slots are bound.
        /// </summary>
        void Start()
        {
            SetProducts();
            if (User.Instance.is_premium)
            {
                HideVIP();
            }
            SetMedalObjects();
            SetBackPackObjects();
            SetStarObjects();
            SetOffers();
            SetStickers();
        }

    }
}
