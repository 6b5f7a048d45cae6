/*
 * Fills a shop chest entry from a Product: the sprite, the price through the shopCost2 key, and
 * three description lines keyed by the sku plus d1, d2 and d3 (sku chest1 reads chest1d1). The
 * button's click handlers are replaced by the callback.
 */
using UnityEngine;
using Server;

public class ShopChestPanel : MonoBehaviour
{
    [SerializeField]
    private UISprite _picSprite;
    [SerializeField]
    private UILabel _description1;
    [SerializeField]
    private UILabel _description2;
    [SerializeField]
    private UILabel _description3;
    [SerializeField]
    private UILabel _cost;
    [SerializeField]
    private UIButton _button;

    public void Set(string spriteName, Product product, EventDelegate.Callback callback)
    {
        _picSprite.spriteName = spriteName;
        _cost.text = string.Format(Localization.Get("shopCost2"), product.price);
        _description1.text = Localization.Get(product.sku + "d1");
        _description2.text = Localization.Get(product.sku + "d2");
        _description3.text = Localization.Get(product.sku + "d3");
        
        EventDelegate.Set(_button.onClick, callback);
    }
}
