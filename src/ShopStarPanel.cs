/*
 * Fills a star pack entry: replaces the button's click handlers, sets the sprite at pixel-perfect
 * size, and shows the price through shopCost2 and the star count through shopCost3.
 */
using UnityEngine;
using Server;
public class ShopStarPanel : MonoBehaviour
{
    [SerializeField]
    private UISprite _picSprite;
    [SerializeField]
    private UILabel _costLabel;
    [SerializeField]
    private UILabel _amountLabel;
    [SerializeField]
    private UIButton _button;

    public void Set(string spriteName,Product product,EventDelegate.Callback callback)
    {
        EventDelegate.Set(_button.onClick, callback);
        _picSprite.spriteName = spriteName;
        _picSprite.MakePixelPerfect();
        _costLabel.text =string.Format(Localization.Get("shopCost2"),product.price);
        _amountLabel.text = string.Format(Localization.Get("shopCost3"), product.number);
    }
}
