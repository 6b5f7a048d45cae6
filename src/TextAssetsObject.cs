/*
 * Shows a card's picture and a localized description taken from a serialized list of named text
 * asset pairs.
 */
using System.Collections.Generic;
using UnityEngine;
using Server;

public class TextAssetsObject : MonoBehaviour
{
    [SerializeField]
    private UITexture picSprite;
    [SerializeField]
    private UILabel descriptionLabel;
    [SerializeField]
    private List<TextAssetLocalize> textAssets;

    public List<TextAssetLocalize> TextAssets
    {
        get { return textAssets; }
        set { textAssets = value; }
    }

    public void Set(Card card)
    {
        picSprite.mainTexture = ArmyTextureManager.GetTexture(card.name);
        descriptionLabel.text = getTextAsset(card.name);
    }

    /// <summary>
    /// Returns the text of the first entry whose name matches, using index 0 for English and index
    /// 1 for Persian, where it also sets the right-to-left modifier. Any other language skips that
    /// entry and the search continues; with no match the result is null.
    /// </summary>
    private string getTextAsset(string cardName)
    {
        foreach (TextAssetLocalize textAsset in textAssets)
        {
            if (textAsset.name == cardName)
            {
                switch (Localization.language)
                {
                    case "English":
                        descriptionLabel.modifier = UILabel.Modifier.None;
                        return textAsset.textAssets[0].text;
                    case "Persian":
                        descriptionLabel.modifier = UILabel.Modifier.Rtl;
                        return textAsset.textAssets[1].text;
                    default:
                        break;
                }
            }
        }

        return null;
    }
}

[System.Serializable]
public class TextAssetLocalize
{
    public string name;
    public TextAsset[] textAssets;
}
