/*
 * Shows one user card in a strategy slot or deck-list item: a degree sprite plus a picture whose
 * size and offset depend on the card. Cards named "Trench" are marked with isTrench, which
 * StrategyManager checks before it allows a swap. Move turns on DragAndDropSnap so the card can be
 * dragged.
 */
using Server;
using UnityEngine;

public class ArmyStrategyObject : MonoBehaviour {
    [SerializeField]
    private UISprite degreeSprite;

    [SerializeField]
    private UITexture picSprite;

    private UserCard _card;

    public UserCard Card {
        get { return _card; }
    }

    public bool isTrench;

    /// <summary>
    /// The sprite name is the card's degree as text. Non-trench cards use a 60x60 picture centred
    /// in the slot. A trench card is drawn 80x200 and raised by 50 when twoTrench is true. With
    /// twoTrench false it gets the same 60x60 centred layout as other cards. _card is replaced
    /// before anything else, so Card already returns the new card even if a texture lookup then
    /// fails.
    /// </summary>
    public void Set(UserCard userCard,bool twoTrench = true) {
        _card = userCard;
        degreeSprite.spriteName = userCard.degree.ToString();
        degreeSprite.MakePixelPerfect();
        isTrench = userCard.card.name == "Trench";
        if (!isTrench) {
            picSprite.mainTexture = ArmyTextureManager.GetTexture(userCard.card.name, userCard.degree, hasAnother: false);
            picSprite.width = 60;
            picSprite.height = 60;
            picSprite.transform.localPosition = Vector3.zero;
        } else {
            if (twoTrench) {
                picSprite.mainTexture = ArmyTextureManager.GetTexture(userCard.card.name, userCard.degree);
                picSprite.transform.localPosition = new Vector3(0,50,0);
                picSprite.width = 80;
                picSprite.height = 200;
            } else {
                picSprite.mainTexture = ArmyTextureManager.GetTexture(userCard.card.name, userCard.degree,false);
                picSprite.width = 60;
                picSprite.height = 60;
                picSprite.transform.localPosition = Vector3.zero;
            }
            
        }
        
    }

    private bool selected;
    public void Move() {
        GetComponent<DragAndDropSnap>().enabled = true;
    }
}
