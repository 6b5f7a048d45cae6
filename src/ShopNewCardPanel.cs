/*
 * Shows a new card in the shop with a price copied from another label, the card's localized name
 * and texture, and a video URL chosen by language.
 */
using UnityEngine;
using Server;

public class ShopNewCardPanel : MonoBehaviour {

    [SerializeField]
    private UITexture _picTexture;
    [SerializeField]
    private UILabel _nameLabel;
    [SerializeField]
    private UnityEngine.Video.VideoPlayer _videoPlayer;
    [SerializeField]
    private UIButton _purchaseButton;
    [SerializeField]
    private UILabel _priceLabel;
    [SerializeField]
	private string _englishVideoURL;
    [SerializeField]
	private string _persianVideoURL;
    
    
	public void Set(UILabel priceLabel,Card card,EventDelegate.Callback buttonCallback)
    {
        _priceLabel.modifier = priceLabel.modifier;
        _priceLabel.text = priceLabel.text;
        // Only purchasable cards get the purchase callback. Otherwise a coming-soon error dialog
        // shows, and the button keeps whatever handlers it had before.
        if (card.cardState == CardState.PURCHASEABLE)
        {
            EventDelegate.Set(_purchaseButton.onClick, buttonCallback);
        }
        else
        {
            DialogBox.Instance.ShowError(Localization.Get("comingSoon"));
        }
        _nameLabel.text = Localization.Get(card.name);
        _picTexture.mainTexture = ArmyTextureManager.GetTexture(card.name);
        //video
        _videoPlayer.url = (Localization.language ==  "Persian" ? _persianVideoURL : _englishVideoURL) ;
	}

}
