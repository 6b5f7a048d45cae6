/*
 * Puts a copy of an offer into the panel with the copy's own cost hidden, shows the given cost and
 * wires the button.
 */
using UnityEngine;

public class ShopOfferPanel : MonoBehaviour
{
    [SerializeField]
    private UILabel _costLabel;
    [SerializeField]
    private UIButton _button;
    [SerializeField]
    private GameObject _objectParent;

    public void Set(GameObject clone,string cost, EventDelegate.Callback callback)
    {
        // Only the first child is destroyed. Destroy takes effect at frame end, so the old child
        // still exists while the new one is added.
        if (_objectParent.transform.childCount>0)
        {
            Destroy(_objectParent.transform.GetChild(0).gameObject);
        }
        NGUITools.AddChild(_objectParent,clone).GetComponent<IShopOffer>().HiddenCost();
        _costLabel.text = string.Format(Localization.Get("shopCost3"), cost);
        EventDelegate.Set(_button.onClick, callback);
        // Added after the callback, so each click also closes this panel.
        EventDelegate.Add(_button.onClick, () =>
        {
            NGUITools.SetActive(gameObject, false);
        });
    }
	
}
