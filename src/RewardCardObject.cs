/*
 * Fills one reward card with a count formatted through the cardCountChest key, a picture texture,
 * and a localized card name.
 */
using UnityEngine;

public class RewardCardObject : MonoBehaviour
{
    [SerializeField]
    private UILabel _countLabel;
    [SerializeField]
    private UITexture _picTexture;
    [SerializeField]
    private UILabel _nameLabel;

    public void Set(int newNumber, Texture texture, string cardName)
    {
        _countLabel.text = string.Format(Localization.Get("cardCountChest"), newNumber);
        _picTexture.mainTexture = texture;
        _nameLabel.text = Localization.Get(cardName);
    }
}
