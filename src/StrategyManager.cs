/*
 * Lets the player arrange a seven-card team in the leftTeam slots, with the player's other cards
 * shown as a draggable list under deckParent. Tab one shows the server layout from user.grids. Tab
 * two shows a layout kept in PlayerPrefs under "deck". Switching to tab two first sends the
 * current layout to the server, and switching back stores the tab-two layout locally. Drag
 * callbacks on both the slots and the list items swap cards between a slot and a list item. Save
 * either sends the slot layout to the server or writes it to PlayerPrefs, depending on which tab
 * is selected.
 */
using Newtonsoft.Json;
using Server;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class StrategyManager : MonoBehaviour {
    [SerializeField]
    private ArmyStrategyObject[] leftTeam;

    [SerializeField]
    private TabObject[] tabs;

    [SerializeField]
    private GameObject deckParent;

    [SerializeField]
    private ArmyCardObject deckObject;

    private User user;
    private bool tab2Select = false;

    [SerializeField]
    private GameObject noArmyGo;

    /// <summary>
    /// tab2Select is cleared before SetStrategyOne runs, so opening the screen never overwrites the
    /// locally stored layout.
    /// </summary>
    private void OnEnable() {
        user = User.Instance;
        tab2Select = false;
        tabs[0].onClick = SetStrategyOne;
        tabs[1].onClick = SetStrategyTwo;
        SelectTab(tabs[0]);
        SetStrategyOne();
    }
    /// <summary>
    /// Reads the first seven slots, each giving its card ID plus the SnapNormal col as x and row as
    /// y. The property builds a new list every time it is read. leftTeam must have at least seven
    /// entries, and each of those slots must already hold a card.
    /// </summary>
    private List<Deck> NewDeck {
        get {
            List<Deck> decks = new List<Deck>();
            for (int i = 0; i < 7; i++) {
                Deck deck = new Deck();
                deck.user_card_id = leftTeam[i].Card.ID;
                deck.x = leftTeam[i].GetComponent<SnapNormal>().col;
                deck.y = leftTeam[i].GetComponent<SnapNormal>().row;
                decks.Add(deck);
            }
            return decks;
        }
    }

    #region Tab Handling
    public void SelectTab(TabObject tab) {
        for (int i = 0; i < tabs.Length; i++)
            tabs[i].Deselect();
        tab.Select();
    }
    #endregion

    #region Onclick Methods
    public void Save() {
        // Tab one sends the layout to the server and copies it into User only after the server
        // accepts it. Any other tab only saves it in PlayerPrefs.
        if (tabs[0].selected) {
            DialogBox.Instance.ShowLoading();
            ServerManager.Instance.ChangeDeck(NewDeck, () => {
                DialogBox.Instance.CloseLoading();
                User.Instance.ChangeDeck(NewDeck);
            }, () => {
                DialogBox.Instance.CloseLoading();
            });
        }
        else {
            PlayerPrefs.SetString("deck", JsonConvert.SerializeObject(NewDeck));
        }
    }
    public void SetStrategyOne() {
        // The local layout is saved only when leaving tab two, which captures the slots before
        // user.grids reloads them.
        if (tab2Select)
            PlayerPrefs.SetString("deck", JsonConvert.SerializeObject(NewDeck));
        tab2Select = false;
        SetTeam(deckCards(user.grids), user.grids);
        SetOtherDeck(deckCards(user.grids));
    }
    public void SetStrategyTwo() {
        // Selecting tab two again while it is already shown does nothing. That keeps the server
        // call and the reload from running twice.
        if (tab2Select)
            return;
        DialogBox.Instance.ShowLoading();
        // The current slots hold the tab-one layout here, so that layout is saved to the server
        // before the local one is loaded. On failure the screen stays as it is and tab2Select
        // stays false.
        ServerManager.Instance.ChangeDeck(NewDeck, () => {
            DialogBox.Instance.CloseLoading();
            user.ChangeDeck(NewDeck);
            tab2Select = true;
            if (!PlayerPrefs.HasKey("deck"))
                PlayerPrefs.SetString("deck", JsonConvert.SerializeObject(user.grids));
            var deck = JsonConvert.DeserializeObject<List<Deck>>(PlayerPrefs.GetString("deck"));
            // A stored layout that no longer matches the player's cards is replaced with the
            // server layout, both in PlayerPrefs and in the local variable.
            if (!CheckDeckAndUserCard(deck)) {
                PlayerPrefs.SetString("deck", JsonConvert.SerializeObject(user.grids));
                deck = JsonConvert.DeserializeObject<List<Deck>>(PlayerPrefs.GetString("deck"));
            }
            SetTeam(deckCards(deck), deck);
            SetOtherDeck(deckCards(deck));
        }, () => {
            DialogBox.Instance.CloseLoading();
        });
    }
    /// <summary>
    /// For each deck entry, counts the user cards with that ID and adds up the counts. The result
    /// must be exactly 7. For example, seven entries that each match one card give 7, which passes.
    /// If one entry's card has gone, the total is 6, which fails.
    /// </summary>
    public static bool CheckDeckAndUserCard(List<Deck> decks) {
        if (decks.Sum(t1 => User.Instance.cards.Count(t => t1.user_card_id == t.ID)) == 7)
            return true;
        return false;
    }
    /// <summary>
    /// Rebuilds the list from the user cards whose IDs are not in decks, compared through
    /// IdComparer. The old children are destroyed first. Unity destroys them only at the end of the
    /// frame, which is why the layout is redone through Reposition.
    /// </summary>
    public void SetOtherDeck(List<UserCard> decks) {
        for (int i = 0; i < deckParent.transform.childCount; i++)
            Destroy(deckParent.transform.GetChild(i).gameObject);
        foreach (UserCard card in user.cards.Except(decks, new IdComparer()).ToList()) {

            ArmyCardObject armyObject = NGUITools.AddChild(deckParent, deckObject.gameObject)
                .GetComponent<ArmyCardObject>();
            // A Reposition coroutine is started for every card added, so the table is laid out
            // again after each batch of additions.
            StartCoroutine(Reposition());
            armyObject.Set(card, false);
            armyObject.armyStrategyObject.Set(card);
            // On drop, each team slot within 0.1 units of the drop point on both x and y is
            // checked. A non-trench card always swaps with the slot. A trench card swaps only when
            // the slot's DragAndDropSnap reports EmptyUpNow. In a swap, the slot takes the dragged
            // card and the list item shows the slot's previous card. Only non-trench swaps move
            // the tutorial on.
            armyObject.GetComponent<DragAndDropCard>().onDragEnd = (pos) => {

                bool setted = false;
                foreach (ArmyStrategyObject leftCard in leftTeam) {
                    if (Mathf.Abs(leftCard.transform.position.x - pos.x) < 0.1f &&
                        Mathf.Abs(leftCard.transform.position.y - pos.y) < 0.1f) {
                        if (!armyObject.armyStrategyObject.isTrench) {
                            UserCard c = leftCard.Card;
                            leftCard.Set(armyObject.Card);
                            setted = true;
                            armyObject.Set(c, false);
                            armyObject.armyStrategyObject.Set(c);
                            if (GameConstants.TutorialMode) {
                                TutorialsManager.Instance.NextTutorial();
                            }
                        } else if (leftCard.GetComponent<DragAndDropSnap>().EmptyUpNow) {
                            UserCard c = leftCard.Card;
                            leftCard.Set(armyObject.Card);
                            setted = true;
                            armyObject.Set(c, false);
                            armyObject.armyStrategyObject.Set(c);
                        }

                    }
                }

                // The count error is shown when the item's inner view is still active and no swap
                // happened.
                if (armyObject.armyStrategyObject.gameObject.activeSelf && !setted) {
                    DialogBox.Instance.ShowError(Localization.Get("armyCountError"));
                }
            };
        }

        NGUITools.SetActive(noArmyGo, !user.cards.Except(decks, new IdComparer()).Any());
    }
    /// <summary>
    /// Waits 0.1 s before laying out the UITable, then another 0.1 s before resetting the scroll
    /// view, so the scroll reset sees the finished layout.
    /// </summary>
    private IEnumerator Reposition() {
        yield return new WaitForSeconds(0.1f);
        deckParent.GetComponent<UITable>().Reposition();
        yield return new WaitForSeconds(0.1f);
        deckParent.transform.parent.GetComponent<UIScrollView>().ResetPosition();
    }
    /// <summary>
    /// cards and grid are read by slot index, so each must have at least as many entries as
    /// leftTeam has slots. Each slot is snapped to its grid x and y.
    /// </summary>
    public void SetTeam(List<UserCard> cards, List<Deck> grid) {
        for (int i = 0; i < leftTeam.Length; i++) {
            ArmyStrategyObject leftCard = leftTeam[i];
            leftCard.Set(cards[i]);
            leftCard.GetComponent<SnapNormal>().SnapTo(grid[i].x, grid[i].y);
            // A slot dropped within 0.2 units of a list item on both x and y swaps cards with that
            // item. A trench list item swaps only when the slot's DragAndDropSnap reports EmptyUp.
            // Restart is called on the slot before it shows the new card. Every list item the drop
            // misses also calls Restart, as does an empty list.
            leftCard.GetComponent<DragAndDropSnap>().onDragEnd = (pos) => {

                if (deckParent.transform.childCount > 0) {
                    for (int j = 0; j < deckParent.transform.childCount; j++) {

                        GameObject deck = deckParent.transform.GetChild(j).gameObject;
                        if (Mathf.Abs(deck.transform.position.x - pos.x) < 0.2f &&
                            Mathf.Abs(deck.transform.position.y - pos.y) < 0.2f) {
                            if (!deck.GetComponent<ArmyCardObject>().isTrench) {
                                UserCard c = deck.GetComponent<ArmyCardObject>().Card;
                                deck.GetComponent<ArmyCardObject>().Set(leftCard.Card, false);
                                deck.GetComponent<ArmyCardObject>().armyStrategyObject.Set(leftCard.Card);
                                leftCard.GetComponent<DragAndDropSnap>().Restart();
                                leftCard.Set(c);


                                if (GameConstants.TutorialMode) {
                                    TutorialsManager.Instance.NextTutorial();
                                }
                            } else if (leftCard.GetComponent<DragAndDropSnap>().EmptyUp) {
                                UserCard c = deck.GetComponent<ArmyCardObject>().Card;
                                deck.GetComponent<ArmyCardObject>().Set(leftCard.Card, false);
                                deck.GetComponent<ArmyCardObject>().armyStrategyObject.Set(leftCard.Card);
                                leftCard.GetComponent<DragAndDropSnap>().Restart();
                                leftCard.Set(c);
                            }
                        } else {
                            leftCard.GetComponent<DragAndDropSnap>().Restart();
                        }
                    }
                } else {
                    leftCard.GetComponent<DragAndDropSnap>().Restart();
                }
            };
        }
    }
    #endregion
    #region Modification

    /// <summary>
    /// Returns the user's cards in the order of the deck entries. An entry with no matching card
    /// adds nothing, so the result can be shorter than decks.
    /// </summary>
    public List<UserCard> deckCards(List<Deck> decks) {


        List<UserCard> cs = new List<UserCard>();
        foreach (Deck t in decks) {
            foreach (UserCard c in user.cards) {
                if (c.ID == t.user_card_id) {
                    cs.Add(c);
                }
            }
        }

        return cs;
    }
    #endregion
}

/// <summary>
/// Compares user cards by ID alone, so Except treats two card objects with the same ID as the same
/// card. Two nulls count as equal, and a null never equals a non-null card.
/// </summary>
public class IdComparer : IEqualityComparer<UserCard> {
    public int GetHashCode(UserCard co) {
        return co.ID.GetHashCode();
    }

    public bool Equals(UserCard x1, UserCard x2) {
        if (x1 == x2)
            return true;
        if (x1 == null || x2 == null)
            return false;
        return x1.ID == x2.ID;
    }


}
