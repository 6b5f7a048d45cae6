/*
 * Fills an upgrade panel for one owned card: its name, degree, picture and collected-count
 * progress. Below the top degree it also shows the current damage and health, the gain the next
 * degree brings, and the upgrade price. Degree counts from 1, so every per-degree array is read at
 * degree - 1 for the current level and at degree for the next.
 */
using Server;
using UnityEngine;

public class CardInfoPanel : MonoBehaviour
{
    [SerializeField] private UILabel _nameLabel;
    [SerializeField] private UILabel _degreeLabel;
    [SerializeField] private UILabel _healthLabel;
    [SerializeField] private UILabel _damageLabel;
    [SerializeField] private UILabel _upgradeCostLabel;
    [SerializeField] private UITexture _picTexture;
    [SerializeField] private UIButton _upgradeBtn;
    [SerializeField] private GameObject _upgradeAvalable;
    [SerializeField] private UILabel _cardCountLabel;
    [SerializeField] private UIProgressBar _progressBar;
    
    
    public void SetUpgrade(UserCard userCard, EventDelegate.Callback callback)
    {
        _nameLabel.text = Localization.Get(userCard.card.name);
        _degreeLabel.text = Localization.Get(userCard.degree.ToString());
        _picTexture.mainTexture = ArmyTextureManager.GetTexture(userCard.card.name, userCard.degree);

        // The label and the bar both compare the collected count with the count this degree needs.
        // For example, 6 of 10 gives a bar value of 0.6; the multiply by 1.0f keeps the division
        // from being integer division, which would give 0.
        _cardCountLabel.text = string.Format(Localization.Get("cardNumber"),userCard.number, userCard.card.upgradeNumber[userCard.degree - 1]);
        _progressBar.value = (userCard.number*1.0f) / userCard.card.upgradeNumber[userCard.degree - 1];
        
        
        // The price is read at degree - 1 even at the top degree, so the price array must hold an
        // entry for that level too.
        var upgradePrice = userCard.card.upgrade_prices[userCard.degree - 1].price;

        // Only this branch reads index degree, because at the top degree there is no next entry to
        // subtract from.
        if (userCard.degree != userCard.card.max_degree)
        {
            _damageLabel.text = string.Format(Localization.Get("damageUpgrade"),userCard.card.damages[userCard.degree - 1].amount," + " + (userCard.card.damages[userCard.degree].amount- userCard.card.damages[userCard.degree - 1].amount));
            _healthLabel.text = string.Format(Localization.Get("healthUpgrade"),userCard.card.healths[userCard.degree - 1].amount," + " + (userCard.card.healths[userCard.degree].amount- userCard.card.healths[userCard.degree - 1].amount));
            _upgradeCostLabel.text = upgradePrice.ToString();

            // The button is shown and bound to the caller's callback whenever an upgrade exists,
            // even when the marker below stays hidden.
            NGUITools.SetActive(_upgradeBtn.gameObject,true);
            EventDelegate.Set(_upgradeBtn.onClick,callback);
            
            // The availability marker needs both enough stars for the price and enough collected
            // cards. Either shortfall hides it.
            if (upgradePrice <= User.Instance.star)
            {
                if (userCard.number >= userCard.card.upgradeNumber[userCard.degree-1])
                {
                    NGUITools.SetActive(_upgradeAvalable,true);
                }
                else
                {
                    NGUITools.SetActive(_upgradeAvalable,false);
                }
            }
            else
            {
                NGUITools.SetActive(_upgradeAvalable,false);
            }
        }
        else
        {
            // An empty second format argument drops the gain text at the top degree, and the
            // upgrade button is hidden.
            _damageLabel.text = string.Format(Localization.Get("damageUpgrade"),userCard.card.damages[userCard.degree - 1].amount,"");
            _healthLabel.text = string.Format(Localization.Get("healthUpgrade"),userCard.card.healths[userCard.degree - 1].amount,"");
            NGUITools.SetActive(_upgradeBtn.gameObject,false);
        }
    }
}
