/*
 * Fills one shop tile from a Product and binds its click callback. What the labels show depends on
 * the product type: medals show count and price, with Google Play builds using the store's
 * localized price; stars show count and plain price; chests show a localized name and formatted
 * price. Special and unknown types leave the labels as they are. ParticleIndex and SpriteName
 * expose values set on the tile for other code to read.
 */
using UnityEngine;
using Server;

namespace MainMenuUI
{
    public class ShopObject : MonoBehaviour
    {
        [SerializeField] private UILabel starCountLabel = null;
        [SerializeField] private UILabel costLabel = null;
        [SerializeField] private UIButton button = null;
        [SerializeField] private UISprite _sprite = null;
        [SerializeField] private int _particleIndex = 0;

        /// <summary>
        /// The product last passed to Set, which the case branches read their values from.
        /// </summary>
        private Product _shopObjectGlobal;

        public int ParticleIndex
        {
            get { return _particleIndex; }
        }

        public string SpriteName
        {
            get { return _sprite.spriteName; }
        }

        /// <summary>
        /// The callback is bound before the type switch, so every product type stays clickable,
        /// Special included.
        /// </summary>
        public void Set(Product shopObjectGlobal, EventDelegate.Callback callback)
        {
            _shopObjectGlobal = shopObjectGlobal;
            EventDelegate.Set(button.onClick, callback);

            switch (shopObjectGlobal.type)
            {
                case ShopItemType.Medal:
                    starCountLabel.text = _shopObjectGlobal.number.ToString();
                    // Outside Google Play the product's own price is formatted through the
                    // "shopCost" string.
                    if (GameConstants.Market != MarketType.GOOGLE_PLAY)
                    {
                        costLabel.text = string.Format(Localization.Get("shopCost"), _shopObjectGlobal.price);
                    }
                    else
                    {
                        // After a failed billing initialization "?" is shown instead of asking
                        // GooglePurchaseManager for a price.
                        if (GameConstants.Market == MarketType.GOOGLE_PLAY && GameConstants.GoogleInitializeFailed)
                        {
                            costLabel.text = "?";
                        }
                        else
                        {
                            // Turns off the label's text modifier so the store-supplied price
                            // string is shown exactly as returned.
                            costLabel.modifier = UILabel.Modifier.None;
                            costLabel.text =
                                GooglePurchaseManager.Instance.GetLocalizePrice(_shopObjectGlobal.googlePlaySku);
                        }
                    }
                    break;
                case ShopItemType.Star:
                    starCountLabel.text = _shopObjectGlobal.number.ToString();
                    costLabel.text = _shopObjectGlobal.price.ToString();
                    break;
                case ShopItemType.Chest:
                    starCountLabel.text = Localization.Get(_shopObjectGlobal.sku);
                    costLabel.text = string.Format(Localization.Get("shopCost2"), _shopObjectGlobal.price);
                    break;
                case ShopItemType.Special:
                    break;
                default:
                    break;
            }
        }
    }
}
