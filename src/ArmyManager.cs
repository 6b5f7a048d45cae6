/*
 * Builds the army page of the main menu: a row of selectable card buttons from the shared card
 * list, and, for the selected card, a set of owned and buyable slots, its text panel and a live
 * preview army. Set rebuilds the row and reselects the card stored in lastSelect. It runs on start
 * and again whenever the user data changes. Select clears the previous slots and preview before
 * building new ones. Upgrade clicks go through the card info panel to the server, and the success
 * path calls Set again. Shooting is switched back on every three seconds.
 */
using System.Collections;
using System.Linq;
using Server;
using UnityEngine;

public class ArmyManager : MonoBehaviour
{
    #region [Serializable]

    [SerializeField] private GameObject cardsParent;
    [SerializeField] private GameObject armiesParent;


    /// <summary>
    /// Prefab for each button in the top card row; armyObject below is the prefab for the per-copy
    /// slots under it.
    /// </summary>
    [SerializeField] private MainMenuUI.ArmyObject defaultArmy;
    [SerializeField] private MainMenuUI.ArmyObject armyObject;

    /// <summary>
    /// Target army for the preview; Select returns it to a default state on every selection.
    /// </summary>
    [SerializeField] private Army sibleArmy;
    [SerializeField] private CardInfoPanel _cardInfoPanel;
    [SerializeField] private TextAssetsObject textAssetsObject;

    /// <summary>
    /// Preview area; its first child survives every selection and each later child is destroyed.
    /// </summary>
    [SerializeField] private GameObject armyTestParent;

    [SerializeField] private ColliderManager colliderManager;

    [SerializeField] private AudioClip[] sounds;
    [SerializeField] private AudioSource audioSource;

    [SerializeField] private UpgradeCardPanel _upgradeCardPanel;
    #endregion

    #region [Private Fields]

    /// <summary>
    /// Index into the filtered, ordered list built in Set, not into MainManager.CARDS; it starts at
    /// 0, so the first visible card is selected on the first build.
    /// </summary>
    private int lastSelect;

    #endregion

    #region [Public Methods]

    public void PlaySound(AudioClip clip)
    {
        audioSource.clip = clip;
        audioSource.Play();
    }


    #endregion

    #region [Private Methods]

    private void Start()
    {
        Set();
        // Subscribed once here and removed in OnDestroy; while the page is hidden, Set skips the
        // rebuild.
        Server.User.OnUserUpdated += Set;
        // Every three seconds from now, shooting is turned back on, undoing the POINT branch in
        // ArmyShootManager that turns it off.
        InvokeRepeating(nameof(ActiveCanShoot),0,3);
    }


    private void OnDestroy()
    {
        Server.User.OnUserUpdated -= Set;
    }

    private void Set()
    {
        try
        {
            if (!gameObject.activeSelf) return;
            DestroyAll();
            var cards = MainMenuUI.MainManager.CARDS;
            // ToList makes a new list, so the shared CARDS list keeps its hidden cards and its
            // order.
            cards = cards.Where(t => t.cardState != CardState.HIDEEN).OrderBy(t => t.order).ToList();
            for (var i = 0; i < cards.Count; i++)
            {
                var cardObject = NGUITools.AddChild(cardsParent, defaultArmy.gameObject).GetComponent<MainMenuUI.ArmyObject>();
                // A for loop has one variable for all passes, so each button's lambda needs its
                // own copy of i; without it every button would see cards.Count.
                var index = i;
                cardObject.Set(cards[i],()=> Select(cards[index],index));
                // One layout coroutine starts per button; each waits 0.1 s, so the later ones
                // repeat the same layout over the finished row.
                StartCoroutine(ResetPosition(cardsParent));
            }

            // Hidden cards are left out above, so lastSelect always points at a card with a button.
            Select(cards[lastSelect],lastSelect);
        }
        catch (System.Exception e)
        {
            // Any throw, such as cards[lastSelect] on an empty filtered list, is only logged, and
            // the page stays partly built.
            Debug.LogError(e);
        }
    }

    void Select(Server.Card card,int cardIndex)
    {
        // Resets the target with 10000, human, opponent before each preview, and the loop below
        // removes whatever sits in its first two bomb positions.
        sibleArmy.Set(10000, ArmyType.HUMAN, PlayerType.Opponent);
        for (var i = 0; i < 2; i++)
        {
            if (sibleArmy.bombPositions[i].childCount > 0)
            {
                Destroy(sibleArmy.bombPositions[i].GetChild(0).gameObject);
            }
        }
        
        lastSelect = cardIndex;
        if (armiesParent.transform.childCount > 0)
        {
            // Destroy takes effect at the end of the frame, so childCount and GetChild(i) stay
            // stable during the loop and every child is reached.
            for (var i = 0; i < armiesParent.transform.childCount; i++)
            {
                Destroy(armiesParent.transform.GetChild(i).gameObject);
            }
        }
        
        if (armyTestParent.transform.childCount > 1)
        {
            // Starting at 1 keeps the first child of the preview area in place.
            for (int i = 1; i < armyTestParent.transform.childCount; i++)
            {
                Destroy(armyTestParent.transform.GetChild(i).gameObject);
            }
        }
        
        // Coming-soon cards stop after the clearing above, so they get no slots, no text panel and
        // no preview.
        if (card.cardState == CardState.COMING_SOON) return;
        AddCards(card);
        StartCoroutine(ResetPosition(armiesParent));
        
        NGUITools.SetActive(textAssetsObject.gameObject,true);
        textAssetsObject.Set(card);

        colliderManager.UpdateColliders();
        
      var preview =  NGUITools.AddChild(armyTestParent, Prefabs.GetArmy(card.name)).GetComponent<Snap>();
      // The Army sits on the preview's first child; it gets 1 of 1 health and the team color from
      // GetColor before the preview snaps to (1,1).
      preview.transform.GetChild(0).GetComponent<Army>().MaxHealth = 1;
        preview.transform.GetChild(0).GetComponent<Army>().Health = 1;
        preview.transform.GetChild(0).GetComponent<Army>().ChangeColor(GetColor);
      preview.SnapTo(1,1);

      // Keyed on the prefab name: an Engineer preview turns the target into a player-side vehicle
      // set with 10 instead of 10000.
      if (preview.name.Contains("Engineer"))
      {
          sibleArmy.Set(10, ArmyType.VEHICLE, PlayerType.Player);
      }
        ActiveCanShoot();
    }

    void ActiveCanShoot()
    {
        MatchManager.CAN_SHOOT = true;
    }

    Color GetColor
    {
        get
        {
            // The preference falls back to blue's string form; only a value that parses to red
            // gives the red team color, and anything else gives plain blue.
            if (ColorParse.Parse(PlayerPrefs.GetString("Color", Color.blue.ToString()))==Color.red)
            {
                return GameConstants.RedColor;
            }
            return Color.blue;
        }
    }
    
    void AddCards(Server.Card card)
    {
        // Counts the user's copies of this card so that AddUnboughtCards can fill the rest of the
        // limit.
        var boughtCount = 0;
        foreach (var userCard in Server.User.Instance.cards)
            if (userCard.card.name == card.name)
            {
                boughtCount++;
                var currentCard = userCard;
                NGUITools.AddChild(armiesParent, armyObject.gameObject).GetComponent<MainMenuUI.ArmyObject>().SetUpgrade(currentCard, () =>
                {
                    NGUITools.SetActive(_cardInfoPanel.gameObject,true);
                    _cardInfoPanel.SetUpgrade(currentCard, () =>
                    {
                        // Both checks index by degree - 1, so degree 1 reads the first price and
                        // the first required copy count. The price must not exceed the current
                        // stars, or the low-gold dialog shows.
                        if (userCard.card.upgrade_prices[userCard.degree - 1].price <= User.Instance.star)
                            if (currentCard.number >= currentCard.card.upgradeNumber[currentCard.degree - 1])
                            {
                                DialogBox.Instance.ShowLoading();
                                ServerManager.Instance.UpgradeCard(currentCard.ID,
                                    result =>
                                    {
                                        // Taken before SetCards stores the new balance: with 500
                                        // stars and a returned balance of 300, the analytics event
                                        // logs 200 spent.
                                        var starCount = User.Instance.star - result.star;
                                        User.Instance.SetCards(currentCard.ID,result.star,result.degree,result.number);
                                        NGUITools.SetActive(_upgradeCardPanel.gameObject,true);
                                        NGUITools.SetActive(_cardInfoPanel.gameObject,false);
                                        // Rebuilds the whole page from the updated user data and
                                        // reselects lastSelect.
                                        Set();
                                        MainMenuUI.MainManager.Instance.UpdateCurrency();
                                        DialogBox.Instance.CloseLoading();
                                        // Each achievement check grants only while the
                                        // achievement's stored value is still 0, so each one is
                                        // granted at most once.
                                        CheckSergentLevel(currentCard.degree);
                                       CheckCardAchievement(currentCard,9,"Helicopter","hellicopter3Lieutenant");
                                       CheckCardAchievement(currentCard,13,"RocketLauncher","rocketLuncherMajor");
                                       CheckCardAchievement(currentCard,16,"Terrorist","terrorist2BrigadierGeneral");
                                       CheckCardAchievement(currentCard,20,"Tesla","teslaFullGeneral");
                                       PlaySound(sounds[0]);
                                       _upgradeCardPanel.Set(currentCard);
                                       GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Finance").SetEventAction($"Sink Star Upgrade Card: {starCount}"));
                                        },
                                    () =>
                                    {
                                        // A server failure shows the same low-gold message as the
                                        // local price check.
                                        DialogBox.Instance.ShowOkDialog(Localization.Get("lowGold"),
                                            DialogBox.Instance.Close);
                                    });
                            }
                            else
                            {
                                // Reached when the stars suffice but the user holds fewer copies
                                // than the next degree needs.
                                DialogBox.Instance.ShowError(Localization.Get("notenoughCard"));
                            }
                        else
                            DialogBox.Instance.ShowOkDialog(Localization.Get("lowGold"), DialogBox.Instance.Close);
                    });
                });
            }

        AddUnboughtCards(card, boughtCount);
    }

    void AddUnboughtCards(Server.Card card, int boughtCount)
    {
        // Adds one buy slot per copy still allowed by limit_number: a limit of 3 with 1 bought
        // gives 2 slots, and once bought reaches the limit the loop does not run.
        for (var i = 0; i < card.limit_number - boughtCount; i++)
        {
            NGUITools.AddChild(armiesParent, armyObject.gameObject).GetComponent<MainMenuUI.ArmyObject>()
                .SetBuy(card, () =>
                {
                    // Buy slots only show a not-available message; no purchase starts from here.
                    DialogBox.Instance.ShowError(Localization.Get("notAvailable"));
                });
        }
    }

    void CheckSergentLevel(int currentLevel)
    {
        // Degree 4 or higher grants the sergeant achievement, and only while its value is still 0.
        if (currentLevel >= 4)
        {
            if (UserAchievement.FindAchievement("sergeantArmy").value == 0)
            {
                AchievementKeys.Instance.AddAchievement("sergeantArmy",1);
            }
        }
    }


    void CheckCardAchievement(UserCard currentCard, int minDegree, string cardName, string key)
    {
        // All three must hold: degree at least minDegree, an exact card name match, and the
        // achievement still at 0. For example, a Helicopter at degree 9 with stored value 0 grants
        // its key.
        if (currentCard.degree >= minDegree)
        {
            if (currentCard.card.name == cardName)
            {
                if (UserAchievement.FindAchievement(key).value == 0)
                {
                    AchievementKeys.Instance.AddAchievement(key,1);
                }
            }
        }
    }
    
    
    void DestroyAll()
    {
        // Hides the text panel and empties the button row and the slot row; the preview area and
        // the target army are cleared in Select instead.
        NGUITools.SetActive(textAssetsObject.gameObject,false);
        if (cardsParent.transform.childCount > 0)
        {
            for (var i = 0; i < cardsParent.transform.childCount; i++)
            {
                Destroy(cardsParent.transform.GetChild(i).gameObject);
            }
        }

        if (armiesParent.transform.childCount > 0)
        {
            for (var i = 0; i < armiesParent.transform.childCount; i++)
            {
                Destroy(armiesParent.transform.GetChild(i).gameObject);
            }
        }
    }


    /// <summary>
    /// The first 0.1 s wait comes before the UITable on go repositions its children. The second
    /// comes before the UIScrollView, which must sit on go's parent, resets its position.
    /// </summary>
    IEnumerator ResetPosition(GameObject go)
    {
        yield return new WaitForSeconds(0.1f);
        go.GetComponent<UITable>().Reposition();
        yield return new WaitForSeconds(0.1f);
        go.transform.parent.GetComponent<UIScrollView>().ResetPosition();
    }

    #endregion
}
