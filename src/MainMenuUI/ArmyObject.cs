/*
 * Fills one card tile in the army menu in one of four modes: a catalogue entry (Set), a degree
 * badge (SetDergree), an owned card with upgrade progress (SetUpgrade) or a card for sale
 * (SetBuy). Each mode writes its own labels, texture and shader, then binds the caller's callback
 * to a button with EventDelegate.Set, which replaces whatever handler a reused tile had before.
 * Ownership and upgrade eligibility come from User.Instance.cards. Per-degree arrays are indexed
 * with degree - 1, so owned cards must have a degree of at least 1, while texture lookups take the
 * degree itself, with 0 where no owned degree applies.
 */
using Server;
using System.Linq;
using UnityEngine;

namespace MainMenuUI
{
    public class ArmyObject : MonoBehaviour
    {
        [SerializeField] private UILabel nameLabel = null;
        [SerializeField] private UILabel degreeLabel = null;
        [SerializeField] private UILabel attackLabel = null;
        [SerializeField] private UILabel healthLabel = null;
        [SerializeField] private UITexture pic = null;
        [SerializeField] private UISprite degreeSprite = null;
        [SerializeField] private UILabel upgradeCostLabel = null;
        [SerializeField] private UILabel buyCostLabel = null;
        [SerializeField] private UIButton upgradeBtn = null;
        [SerializeField] private UIButton buyBtn = null;
        [SerializeField] private UIButton btn = null;
        [SerializeField] private UILabel _cardCountLabel = null;
        [SerializeField] private UIProgressBar _progressBar = null;
        [SerializeField] private GameObject _upgradeAvailableGo = null;
        [SerializeField] private Shader _defaultShader = null;
        [SerializeField] private Shader _grayscaleShader = null;
        [SerializeField] private GameObject _upgradeCardPreAvailableGo = null;

        public void Set(Card card, EventDelegate.Callback callback)
        {
            // Grayscale marks cards the user does not own, judged by matching card ID against the
            // owned list.
            pic.shader = User.Instance.cards.Any(t => t.card.ID == card.ID) ? _defaultShader : _grayscaleShader;
            // The upgrade marker is set before the coming-soon check, so it is updated in both
            // branches.
            NGUITools.SetActive(_upgradeCardPreAvailableGo, CheckHasUpgradeCard(card.ID));

            nameLabel.text = Localization.Get(card.name);
            pic.mainTexture = ArmyTextureManager.GetTexture(card.name, 0);
            // Coming-soon cards keep the texture but replace the name, and a click runs the
            // callback and then shows an info dialog.
            if (card.cardState == CardState.COMING_SOON)
            {
                nameLabel.text = Localization.Get("comingSoon");
                EventDelegate.Set(btn.onClick, delegate
                {
                    callback();
                    DialogBox.Instance.ShowInfo(Localization.Get("comingSoon"));
                });
                // Returning here keeps the plain binding below from overwriting the coming-soon
                // click handler.
                return;
            }
            EventDelegate.Set(btn.onClick, callback);
        }

        /// <summary>
        /// Returns true when any owned entry with this ID can upgrade now, that is, it is below
        /// max_degree and holds at least the card count for its degree. Example: degree 2 with
        /// upgradeNumber {10, 20, ...} reads index 1, so 25 cards gives true and 15 gives false.
        /// </summary>
        private bool CheckHasUpgradeCard(uint cardId)
        {
            foreach (UserCard card in User.Instance.cards)
            {
                if (card.card.ID != cardId) continue;
                // The max_degree test is evaluated first, so a maxed card never indexes
                // upgradeNumber past its end.
                if (card.degree != card.card.max_degree && card.number >= card.card.upgradeNumber[card.degree - 1])
                {
                    return true;
                }
            }

            return false;
        }

        public void SetDergree(UserCard userCard, EventDelegate.Callback callback)
        {
            degreeLabel.text = string.Format(Localization.Get("degree"), Localization.Get(userCard.degree.ToString()));
            degreeSprite.spriteName = userCard.degree.ToString();
            pic.mainTexture = ArmyTextureManager.GetTexture(userCard.card.name, userCard.degree);
            EventDelegate.Set(btn.onClick, callback);
        }

        public void SetUpgrade(UserCard userCard, EventDelegate.Callback callback)
        {
            // Shows owned cards against the count needed for the next degree, read at degree - 1.
            _cardCountLabel.text = string.Format(Localization.Get("cardNumber"), userCard.number.ToString(),
                userCard.card.upgradeNumber[userCard.degree - 1].ToString());
            // The float cast keeps the fraction; 15 cards of 20 needed gives 0.75.
            _progressBar.value = (float) userCard.number / userCard.card.upgradeNumber[userCard.degree - 1];
            // Same rule as CheckHasUpgradeCard, applied to this one owned entry.
            NGUITools.SetActive(_upgradeAvailableGo, userCard.degree != userCard.card.max_degree && userCard.number >= userCard.card.upgradeNumber[userCard.degree - 1]);
            
            nameLabel.text = Localization.Get(userCard.card.name);
            degreeLabel.text = string.Format(Localization.Get("degree"), Localization.Get(userCard.degree.ToString()));
            degreeSprite.spriteName = userCard.degree.ToString();
            // Resizes the sprite to the native size of the degree sprite just chosen.
            degreeSprite.MakePixelPerfect();
            pic.mainTexture = ArmyTextureManager.GetTexture(userCard.card.name, userCard.degree);
            pic.shader = _defaultShader;
            attackLabel.text = string.Format(Localization.Get("damage"), userCard.card.damages[userCard.degree - 1].amount);
            healthLabel.text = string.Format(Localization.Get("health"), userCard.card.healths[userCard.degree - 1].amount);
            // Below max degree the upgrade price for the current degree is shown and the upgrade
            // button gets the callback. At max degree both buttons are hidden and no handler is
            // bound.
            if (userCard.degree != userCard.card.max_degree)
            {
                upgradeCostLabel.text = userCard.card.upgrade_prices[userCard.degree-1].price.ToString();
                NGUITools.SetActive(buyBtn.gameObject, false);
                NGUITools.SetActive(upgradeBtn.gameObject, true);
                EventDelegate.Set(upgradeBtn.onClick, callback);
            }
            else
            {
                NGUITools.SetActive(buyBtn.gameObject, false);
                NGUITools.SetActive(upgradeBtn.gameObject, false);
            }
        }

        /// <summary>
        /// Shows the card at its first-degree stats (index 0) with the texture for degree 0,
        /// grayscale because it is not yet owned, and binds the buy button.
        /// </summary>
        public void SetBuy(Card card, EventDelegate.Callback callback)
        {
            nameLabel.text = Localization.Get(card.name);
            degreeLabel.text = string.Format(Localization.Get("degree"), Localization.Get(1.ToString()));
            degreeSprite.spriteName = 1.ToString();
            degreeSprite.MakePixelPerfect();
            attackLabel.text = string.Format(Localization.Get("damage"), card.damages[0].amount);
            healthLabel.text = string.Format(Localization.Get("health"), card.healths[0].amount);
            buyCostLabel.text = card.price.ToString();
            pic.mainTexture = ArmyTextureManager.GetTexture(card.name, 0);
            pic.shader = _grayscaleShader;
            NGUITools.SetActive(buyBtn.gameObject, true);
            NGUITools.SetActive(upgradeBtn.gameObject, false);
            EventDelegate.Set(buyBtn.onClick, callback);
        }
    }
}
