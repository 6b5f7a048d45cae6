/*
 * Base shop offer view that switches between an unbought cost display and a bought marker.
 * Purchase switches to bought by default, while Set and OnClick do nothing here and are left to
 * subclasses.
 */
using MainMenuUI;
using Server;
using UnityEngine;

public class OfferShop : MonoBehaviour, IShopOffer
{
    [SerializeField] private GameObject _unBoughtGo;
    [SerializeField] private GameObject _boughtGo;

    public virtual void Set(IOffer shopCard)
    {
    }


    public void HiddenCost()
    {
        NGUITools.SetActive(_unBoughtGo, false);
        NGUITools.SetActive(_boughtGo, false);
        // Also deactivates the parent of the unbought object, hiding the whole cost area.
        NGUITools.SetActive(_unBoughtGo.transform.parent.gameObject,false);
    }

    public virtual void DeactiveCost()
    {
        NGUITools.SetActive(_unBoughtGo, false);
        NGUITools.SetActive(_boughtGo, true);
    }

    public void ActiveCost()
    {
        NGUITools.SetActive(_unBoughtGo, true);
        NGUITools.SetActive(_boughtGo, false);
    }

    public virtual void Purchase()
    {
        DeactiveCost();
    }

    public virtual void OnClick()
    {
    }
}
