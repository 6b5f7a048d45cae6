/*
 * Shows a card upgrade: the new degree, the previous health and damage with their gains, the name
 * and the picture. SpeedUp makes its animation run ten times faster.
 */
using Server;
using UnityEngine;

public class UpgradeCardPanel : MonoBehaviour
{
    [SerializeField]
    private UILabel _degreeLabel;
    [SerializeField]
    private UILabel _healthLabel;
    [SerializeField]
    private UILabel _damageLabel;
    [SerializeField]
    private UILabel _nameLabel;
    [SerializeField]
    private UITexture _picTexture;
    public void Set(UserCard userCard)
    {
        // Resets the speed in case SpeedUp left it at ten.
        GetComponent<Animator>().speed = 1f;
        _degreeLabel.text= Localization.Get(userCard.degree.ToString());
        // Values come from the previous level at index degree minus 2, with the gain up to index
        // degree minus 1, so degree must be at least 2. For degree 3 and healths 100, 120, 150,
        // the label gets 120 and " + 30".
        _healthLabel.text = string.Format(Localization.Get("healthUpgrade"), userCard.card.healths[userCard.degree-2].amount, " + " + (userCard.card.healths[userCard.degree - 1].amount- userCard.card.healths[userCard.degree - 2].amount));
        _damageLabel.text = string.Format(Localization.Get("damageUpgrade"), userCard.card.damages[userCard.degree - 2].amount, " + " + (userCard.card.damages[userCard.degree - 1].amount - userCard.card.damages[userCard.degree - 2].amount));
        _nameLabel.text = Localization.Get(userCard.card.name);
        _picTexture.mainTexture = ArmyTextureManager.GetTexture(userCard.card.name);
    }
    public void SpeedUp()
    {
        GetComponent<Animator>().speed = 10f;
    }
}
