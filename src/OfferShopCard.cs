/*
 * Shop offer for one card. Set casts the offer to ShopCard, fills the picture, count and price
 * labels and chooses the bought or unbought display. OnClick rejects cards already bought and
 * otherwise opens the offer panel. Its confirm callback checks the star balance and sends a
 * purchase; on success the returned cards, stars and medals replace the user's, and the card is
 * marked purchased.
 */
using System;
using MainMenuUI;
using Server;
using UnityEngine;

public class OfferShopCard : OfferShop
{
    [SerializeField] private UILabel _cardNumberLabel;
    [SerializeField] private UILabel _costLabel;
    [SerializeField] private UITexture _picTexture;
    [SerializeField] private GameObject _newCardGo;

    private ShopCard _shopCard;

    public ShopCard ShopCard
    {
        get { return _shopCard; }
        set { _shopCard = value; }
    }



    public override void OnClick()
    {
        base.OnClick();
        if (_shopCard.hasPurchased)
        {
            DialogBox.Instance.ShowError(Localization.Get("hasBeenPurchasedError",true));
            return;
        }

        ShopManager.Instance.ShowShopOfferPanel(gameObject,
            _costLabel.text,
            new EventDelegate.Callback(() =>
            {
                // The balance is checked here first; below the price an error shows and no request
                // is sent.
                if (User.Instance.star >= _shopCard.price)
                {
                    // A new GUID token is made for each confirmation.
                    var purchaseInfo = new ServerManager.PurchaseMyShopStruct()
                    {
                        shopCardId = _shopCard.ID,
                        token = Guid.NewGuid().ToString()
                    };
                    DialogBox.Instance.ShowLoading();
                    ServerManager.Instance.PurchaseMyShop(
                        purchaseInfo,
                        result =>
                        {
                            // The cost is taken before the new balance is applied: 500 stars
                            // before and 350 returned logs 150.
                            var cost = User.Instance.star - result.newStar;
                            DialogBox.Instance.CloseLoading();
                            DialogBox.Instance.ShowInfo(Localization.Get("succesBuy",true));
                            User.Instance.cards = result.newUserCards;
                            User.Instance.SetMedalAndStar(result.newStar, result.newMedal);
                            Purchase();
                            GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(
                                new EventHitBuilder()
                                    .SetEventCategory("Finance")
                                    .SetEventAction("Sink Star Offer Buy: " + cost));
                        });
                }
                else
                    DialogBox.Instance.ShowError(Localization.Get("lowStar",true));
            })
        );
    }

    public override void Purchase()
    {
        base.Purchase();
        _shopCard.hasPurchased = true;
    }



    public override void Set(IOffer shopCard)
    {
    
    
        // Throws InvalidCastException if the offer is not a ShopCard.
        var shopCardTemp = (ShopCard)shopCard;
        _shopCard = shopCardTemp;
        if (_shopCard.hasPurchased)
        {
            DeactiveCost();
        }
        else
        {
            ActiveCost();
        }
        _picTexture.mainTexture = ArmyTextureManager.GetTexture(ShopCard.card.name);
        _cardNumberLabel.text = string.Format(Localization.Get("count",true), ShopCard.number);
        _costLabel.text = ShopCard.price.ToString();
        
        if(_newCardGo != null)
        {
            // A count of exactly one shows the new-card marker and replaces the count text with
            // the newArmy label.
            if (_shopCard.number == 1)
            {
                NGUITools.SetActive(_newCardGo, true);
                _cardNumberLabel.text = Localization.Get("newArmy", true);
            }
            else
            {
                NGUITools.SetActive(_newCardGo, false);
            }
        }
     
    }
}
