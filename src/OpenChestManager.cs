/*
 * Shows the rewards of an opened chest one at a time, then as a summary grid, with an optional ad
 * bonus. Set stores the server's OpenChestResult and builds a queue of RewardCard entries from it,
 * keeping a copy for the summary. The queue holds the gap between the result and the user's
 * current star and medal totals, the card energies, and any new card. Each Click while
 * AllowNextCard is true reveals the next entry. When the queue is empty the chest closes, the
 * summary grid is filled, and, if ads are allowed, an ad tile may be offered that swaps _result
 * for a bonus result. CLoseChest finally writes _result to User.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using Server;
using ChartboostSDK;
using CaldaTor.Infrastructure.Structs;
using System;

/// <summary>
/// One reward entry. For STAR, MEDAL and CARD, lastNumber is the amount held before the chest and
/// newNumber is the amount gained; a NEWCARD entry always has 0 and 1.
/// </summary>
[System.Serializable]
public class RewardCard {
    public RewardType rewardType;
    public UserCard userCard;
    public int lastNumber;
    public int newNumber;
}

public class OpenChestManager : MonoBehaviour {

    static OpenChestManager _instance;

    /// <summary>
    /// The constructor records the instance; the getter falls back to searching the scene when none
    /// is recorded.
    /// </summary>
    public static OpenChestManager Instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType<OpenChestManager>();
            }
            return _instance;
        }
    }
    OpenChestManager() {
        _instance = this;
    }

    [SerializeField] GameObject _closeGo;
    [SerializeField] GameObject _cardGo;
    [SerializeField] GameObject _chestGo;

    [SerializeField] UITexture _picTexture;
    [SerializeField] UISprite _backPackSprite;
    [SerializeField] UILabel _nameLabel;
    [SerializeField] UILabel _cardCountLabel;
    [SerializeField] UILabel _globalLabel;

    [SerializeField] GameObject _newCardGo;
    [SerializeField] GameObject _counterGo;

    [SerializeField] Texture _starTexture;
    [SerializeField] Texture _medalTexture;

    [SerializeField] GameObject _gridParent;

    [SerializeField] RewardCardObject _rewardCardObjectPrefab;
    [SerializeField] RewardCardObject _adRewardPrefab;

    [SerializeField] List<RewardCard> _rewardCards;
    [SerializeField] List<RewardCard> _catchRewardCards;

    /// <summary>
    /// Gate for the next reveal. Click calls GenerateCard only while this is true and clears it at
    /// once. Within this class it is set true only in OnEnable, so later reveals wait for it to be
    /// set true again.
    /// </summary>
    public static bool AllowNextCard = false;

    [SerializeField] Animator _cardAnimator;
    [SerializeField] Animator _chestAnimator;

    /// <summary>
    /// Holds the chest result from Set, or the bonus result after a completed ad; CLoseChest
    /// applies whichever it holds at that point.
    /// </summary>
    OpenChestResult _result;
    /// <summary>
    /// Becomes true once the queue is exhausted and the summary is built; after that Click only
    /// shows the close button.
    /// </summary>
    bool _end = false;
    /// <summary>
    /// Decides whether the ad offer is checked when the summary appears.
    /// </summary>
    bool _showAd;

    /// <summary>
    /// Must run before any reveal, since it rebuilds both queues and clears _end.
    /// </summary>
    public void Set(OpenChestResult result,bool showAd = true) {

        _showAd = showAd;


        GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(new EventHitBuilder().
            SetEventCategory("OpenChest").SetEventAction(result.chest.name));

        // Chest ids below 12 use the id itself as the sprite name, e.g. id 3 shows sprite "3";
        // every other id shows "Offer".
        if (result.chest.ID < 12) {
            _backPackSprite.spriteName = result.chest.ID.ToString();
        }
        else {
            _backPackSprite.spriteName = "Offer";
        }

        // Clears the previous chest's summary tiles. Unity's Destroy takes effect at the end of
        // the frame, so childCount and the child indices stay fixed while this loop runs.
        if (_gridParent.transform.childCount > 0) {
            for (int i = 0; i < _gridParent.transform.childCount; i++) {
                Destroy(_gridParent.transform.GetChild(i).gameObject);
            }
        }

        // Undoes the closed state left by the previous chest so this one can play its opening
        // again.
        _chestAnimator.SetBool("onClose", false);
        _end = false;

        _result = result;
        // MakeRewardCards reads _result, so _result is assigned first.
        MakeRewardCards();

        // GenerateCard removes entries from _rewardCards as it shows them, so this copy keeps the
        // full list for the summary grid.
        _catchRewardCards = new List<RewardCard>();

        foreach (var item in _rewardCards) {
            _catchRewardCards.Add(item);
        }

        if (result.reward.newCard != null) {
            if (result.reward.newCard.card.name == "MachineGun") {
                AchievementKeys.Instance.AddAchievement("buyMachinGun", 1);
            }

            GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(new EventHitBuilder().
                SetEventCategory("Buy Army").SetEventAction("Buy " + result.reward.newCard.card.name));
        }
    }

    /// <summary>
    /// Queue order is star, medal, each card energy in server order, then the new card. Star and
    /// medal entries appear only when the result's total exceeds the user's current total, and they
    /// carry the gain. For example, with 100 stars now and newStar 130, the entry is lastNumber 100
    /// and newNumber 30.
    /// </summary>
    void MakeRewardCards() {
        _rewardCards = new List<RewardCard>();

        if (_result.newStar > User.Instance.star) {

            var newRewardCard = new RewardCard {
                rewardType = RewardType.STAR,
                userCard = null,
                lastNumber = User.Instance.star,
                newNumber = _result.newStar - User.Instance.star,
            };
            _rewardCards.Add(newRewardCard);
        }
        if (_result.newMedal > User.Instance.medal) {
            var newRewardCard = new RewardCard {
                rewardType = RewardType.MEDAL,
                userCard = null,
                lastNumber = User.Instance.medal,
                newNumber = _result.newMedal - User.Instance.medal,
            };
            _rewardCards.Add(newRewardCard);
        }

        // Each energy is matched to the user's own card by id. lastNumber is that card's current
        // number, so every energy must refer to a card the user already owns.
        for (int i = 0; i < _result.reward.cardEnergies.Count; i++) {

            var userCad = GetUserCardFromCard(_result.reward.cardEnergies[i].card);
            int newCardNumber = _result.reward.cardEnergies[i].number;

            var newRewardCard = new RewardCard {
                rewardType = RewardType.CARD,
                userCard = userCad,
                lastNumber = userCad.number,
                newNumber = newCardNumber,
            };
            _rewardCards.Add(newRewardCard);
        }

        if (_result.reward.newCard != null) {
            var newRewardCard = new RewardCard {
                rewardType = RewardType.NEWCARD,
                userCard = _result.reward.newCard,
                lastNumber = 0,
                newNumber = 1,
            };
            _rewardCards.Add(newRewardCard);
        }
    }

    /// <summary>
    /// Linear search of User.Instance.cards by card ID; returns the first match, or null when none
    /// matches.
    /// </summary>
    UserCard GetUserCardFromCard(Card card) {

        foreach (var item in User.Instance.cards) {
            if (card.ID == item.card.ID) {
                return item;
            }
        }
        return null;
    }

    /// <summary>
    /// Offers one extra reward for watching an ad: Tapligh on every market except Google Play, and
    /// Unity Ads on Google Play. The ad tile joins the summary grid only after an ad has loaded.
    /// Tapping it shows the ad, and a fully watched ad triggers a VideoChest request whose result
    /// fills the tile.
    /// </summary>
    void TaplighCheck() {

        if (GameConstants.Market != MarketType.GOOGLE_PLAY) {
            TaplighManager.Instance.LoadAd(TaplighManager.Instance.mainUnit,(PWLoadAdResult adResult,string unit) => {
                if (adResult == PWLoadAdResult.AD_READY) {
                    var rco = NGUITools.AddChild(_gridParent, _adRewardPrefab.gameObject).GetComponent<RewardCardObject>();
                    StartCoroutine(Reposition());

                    EventDelegate.Set(rco.GetComponent<UIButton>().onClick, () => {

                        DialogBox.Instance.ShowLoading();
                        TaplighManager.Instance.ShowAd(unit, (PWShowAdResult adViewResult) => {


                            if (adViewResult == PWShowAdResult.AD_VIEW_COMPELETE) {
                                // The chest's own totals are committed before the bonus request,
                                // so the comparisons below measure only the bonus. For example,
                                // with 100 stars before the chest, newStar 130 and a bonus result
                                // of 150, the tile shows 20.
                                User.Instance.SetMedalAndStar(_result.newStar, _result.newMedal);
                                DialogBox.Instance.CloseLoading();

                                ServerManager.Instance.VideoChest(_result.userChestId, (OpenChestResult result) => {

                                    // The tile shows a single reward. Each later match overwrites
                                    // lastReward, so a card energy wins over medals, and medals
                                    // win over stars.
                                    RewardCard lastReward = new RewardCard();

                                    if (result.newStar > User.Instance.star) {

                                        var newRewardCard = new RewardCard {
                                            rewardType = RewardType.STAR,
                                            userCard = null,
                                            lastNumber = User.Instance.star,
                                            newNumber = result.newStar - User.Instance.star,
                                        };
                                        lastReward = newRewardCard;

                                        GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(new EventHitBuilder().
                        SetEventCategory("Finance").SetEventAction("Source Star Backpack Ad Watch: " + newRewardCard.newNumber));
                                    }
                                    if (result.newMedal > User.Instance.medal) {

                                        var newRewardCard = new RewardCard {
                                            rewardType = RewardType.MEDAL,
                                            userCard = null,
                                            lastNumber = User.Instance.medal,
                                            newNumber = result.newMedal - User.Instance.medal,
                                        };
                                        lastReward = newRewardCard;

                                        GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(new EventHitBuilder().
                        SetEventCategory("Finance").SetEventAction("Source Medal Backpack Ad Watch: " + newRewardCard.newNumber));
                                    }

                                    // A bonus result may come without a cardEnergies list, so the
                                    // list is checked before the loop.
                                    if (result.reward.cardEnergies != null) {
                                        for (int i = 0; i < result.reward.cardEnergies.Count; i++) {

                                            var userCad = GetUserCardFromCard(result.reward.cardEnergies[i].card);
                                            int newCardNumber = result.reward.cardEnergies[i].number;

                                            var newRewardCard = new RewardCard {
                                                rewardType = RewardType.CARD,
                                                userCard = userCad,
                                                lastNumber = userCad.number,
                                                newNumber = newCardNumber,
                                            };

                                            lastReward = newRewardCard;
                                        }
                                    }                                    

                                    // There is no NEWCARD case, because this handler never gives
                                    // lastReward that type.
                                    switch (lastReward.rewardType) {
                                        case RewardType.STAR:
                                            rco.Set(lastReward.newNumber, _starTexture, "star");
                                            break;
                                        case RewardType.MEDAL:
                                            rco.Set(lastReward.newNumber, _medalTexture, "medal");
                                            break;
                                        case RewardType.CARD:
                                            rco.Set(lastReward.newNumber, ArmyTextureManager.GetTexture(lastReward.userCard.card.name), lastReward.userCard.card.name);
                                            break;
                                    }

                                    // CLoseChest applies this result: the totals after the bonus.
                                    _result = result;
                                    // The "showReward" flag plays the reveal of the now-filled
                                    // tile.
                                    rco.GetComponent<Animator>().SetBool("showReward", true);


                                    GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(new EventHitBuilder().
                                         SetEventCategory("Ad").SetEventAction("Watch Ad"));
                                });
                            }
                            else {
                                // A skipped or failed view only hides the loading dialog; no bonus
                                // is requested.
                                DialogBox.Instance.CloseLoading();
                            }
                        });
                    });
                }
            });
        }

        // This branch repeats the same steps using Unity Ads and the "main" placement.
        if (GameConstants.Market == MarketType.GOOGLE_PLAY) {

            UnityAdManager.Instance.LoadAd("main", () => {

            var rco = NGUITools.AddChild(_gridParent, _adRewardPrefab.gameObject).GetComponent<RewardCardObject>();
            StartCoroutine(Reposition());

            EventDelegate.Set(rco.GetComponent<UIButton>().onClick, () => {

                DialogBox.Instance.ShowLoading();
                UnityAdManager.Instance.ShowAd("main",(ShowResult adViewResult) => {

                    if (adViewResult== ShowResult.Finished) {
                        User.Instance.SetMedalAndStar(_result.newStar, _result.newMedal);
                        DialogBox.Instance.CloseLoading();

                        ServerManager.Instance.VideoChest(_result.userChestId, (OpenChestResult result) => {

                            RewardCard lastReward = new RewardCard();

                            if (result.newStar > User.Instance.star) {

                                var newRewardCard = new RewardCard {
                                    rewardType = RewardType.STAR,
                                    userCard = null,
                                    lastNumber = User.Instance.star,
                                    newNumber = result.newStar - User.Instance.star,
                                };
                                lastReward = newRewardCard;

                                GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(new EventHitBuilder().
                SetEventCategory("Finance").SetEventAction("Source Star Backpack Ad Watch: " + newRewardCard.newNumber));
                            }
                            if (result.newMedal > User.Instance.medal) {

                                var newRewardCard = new RewardCard {
                                    rewardType = RewardType.MEDAL,
                                    userCard = null,
                                    lastNumber = User.Instance.medal,
                                    newNumber = result.newMedal - User.Instance.medal,
                                };
                                lastReward = newRewardCard;

                                GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(new EventHitBuilder().
                SetEventCategory("Finance").SetEventAction("Source Medal Backpack Ad Watch: " + newRewardCard.newNumber));
                            }

                            if (result.reward.cardEnergies != null) {
                                for (int i = 0; i < result.reward.cardEnergies.Count; i++) {

                                    var userCad = GetUserCardFromCard(result.reward.cardEnergies[i].card);
                                    int newCardNumber = result.reward.cardEnergies[i].number;

                                    var newRewardCard = new RewardCard {
                                        rewardType = RewardType.CARD,
                                        userCard = userCad,
                                        lastNumber = userCad.number,
                                        newNumber = newCardNumber,
                                    };

                                    lastReward = newRewardCard;
                                }
                            }

                            switch (lastReward.rewardType) {
                                case RewardType.STAR:
                                    rco.Set(lastReward.newNumber, _starTexture, "star");
                                    break;
                                case RewardType.MEDAL:
                                    rco.Set(lastReward.newNumber, _medalTexture, "medal");
                                    break;
                                case RewardType.CARD:
                                    rco.Set(lastReward.newNumber, ArmyTextureManager.GetTexture(lastReward.userCard.card.name), lastReward.userCard.card.name);
                                    break;
                            }

                            // CLoseChest applies this result: the totals after the bonus.
                            _result = result;
                            rco.GetComponent<Animator>().SetBool("showReward", true);


                            GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(new EventHitBuilder().
                                 SetEventCategory("Ad").SetEventAction("Watch Ad"));


                        });

                    }
                    else {
                        DialogBox.Instance.CloseLoading();
                    }

                });
            });
            }, null);
        }
    }

    /// <summary>
    /// Reads the animators from the card and chest objects, replacing any assigned in the
    /// inspector.
    /// </summary>
    void Start() {
        _cardAnimator = _cardGo.GetComponent<Animator>();
        _chestAnimator = _chestGo.GetComponent<Animator>();
    }

    /// <summary>
    /// Turning _chestGo off and on again restarts its animation each time the panel opens. The
    /// close button stays hidden until every reward has been shown.
    /// </summary>
    void OnEnable() {
        NGUITools.SetActive(_cardGo, false);
        NGUITools.SetActive(_chestGo, false);
        NGUITools.SetActive(_chestGo, true);
        NGUITools.SetActive(_closeGo, false);
        AllowNextCard = true;
    }

    /// <summary>
    /// A tap while a reveal is still running plays both animations at triple speed instead of
    /// skipping ahead.
    /// </summary>
    public void Click() {

        if (!_end) {
            if (AllowNextCard) {
                // Speed goes back to normal for each new reveal, undoing any triple-speed tap on
                // the previous one.
                _chestAnimator.speed = 1;
                _cardAnimator.speed = 1;
                AllowNextCard = false;
                GenerateCard();
            }
            else {
                _chestAnimator.speed = 3;
                _cardAnimator.speed = 3;
            }
        }
        else {
            NGUITools.SetActive(_closeGo, true);
        }
    }


    /// <summary>
    /// Applies _result to the user: the star and medal totals, plus the card and chest lists, which
    /// are replaced wholesale by the server's lists. After a completed ad, _result is the bonus
    /// result, so its totals are the ones kept. In tutorial mode the tutorial advances after the
    /// panel hides.
    /// </summary>
    public void CLoseChest() {
        User.Instance.SetMedalAndStar(_result.newStar, _result.newMedal);

        User.Instance.cards = _result.newUserCards;
        User.Instance.chests = _result.newUserChests;
        NGUITools.SetActive(gameObject, false);

        if (GameConstants.TutorialMode) {
            TutorialsManager.Instance.NextTutorial();
        }
    }

    /// <summary>
    /// Shows the head of the queue and removes it or, once the queue is empty, builds the summary.
    /// Re-enabling _cardGo restarts the card animation for each reward.
    /// </summary>
    void GenerateCard() {

        if (_rewardCards.Count > 0) {
            _chestAnimator.SetBool("onClick", true);
            NGUITools.SetActive(_cardGo, false);
            NGUITools.SetActive(_cardGo, true);
            var card = _rewardCards[0];

            switch (card.rewardType) {
                case RewardType.STAR:
                    var starNumber = card.newNumber;
                    NGUITools.SetActive(_counterGo, true);
                    NGUITools.SetActive(_newCardGo, false);

                    // The count label gets the gain, and the global label gets the previous amount
                    // and the gain. For example, a STAR entry of 100 and 30 formats
                    // "cardCountChest" with 30 and "globalCardChest" with 100 and 30.
                    _cardCountLabel.text = string.Format(Localization.Get("cardCountChest"), card.newNumber);
                    _globalLabel.text = string.Format(Localization.Get("globalCardChest"), card.lastNumber, card.newNumber);
                    _picTexture.mainTexture = _starTexture;
                    _nameLabel.text = Localization.Get("star");

                    GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(new EventHitBuilder().
                        SetEventCategory("Finance").SetEventAction("Source Star Backpack: " + starNumber));
                    break;
                case RewardType.MEDAL:
                    var medalNumber = card.newNumber;
                    NGUITools.SetActive(_counterGo, true);
                    NGUITools.SetActive(_newCardGo, false);
                    _cardCountLabel.text = string.Format(Localization.Get("cardCountChest"), card.newNumber);
                    _globalLabel.text = string.Format(Localization.Get("globalCardChest"), card.lastNumber, card.newNumber);
                    _picTexture.mainTexture = _medalTexture;
                    _nameLabel.text = Localization.Get("medal");

                    GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(new EventHitBuilder().
                        SetEventCategory("Finance").SetEventAction("Source Medal Backpack: " + medalNumber));
                    break;
                case RewardType.CARD:
                    NGUITools.SetActive(_counterGo, true);
                    NGUITools.SetActive(_newCardGo, false);
                    _cardCountLabel.text = string.Format(Localization.Get("cardCountChest"), card.newNumber);
                    _globalLabel.text = string.Format(Localization.Get("globalCardChest"), card.lastNumber, card.newNumber);
                    _picTexture.mainTexture = ArmyTextureManager.GetTexture(card.userCard.card.name);
                    _nameLabel.text = Localization.Get(card.userCard.card.name);
                    break;
                // New cards hide the counter and show the new-card badge; _globalLabel keeps
                // whatever the previous entry set.
                case RewardType.NEWCARD:
                    NGUITools.SetActive(_counterGo, false);
                    NGUITools.SetActive(_newCardGo, true);
                    _cardCountLabel.text = string.Format(Localization.Get("cardCountChest"), card.newNumber);
                    _picTexture.mainTexture = ArmyTextureManager.GetTexture(card.userCard.card.name);
                    _nameLabel.text = Localization.Get(card.userCard.card.name);
                    break;
            }
            // Remove matches by reference, which here is always the element at index 0.
            _rewardCards.Remove(_rewardCards[0]);

        }
        else {
            // The _end check ensures the summary is built only once, even if GenerateCard runs
            // again on an empty queue.
            if (!_end) {
                _chestAnimator.SetBool("onClose", true);
                _end = true;
                NGUITools.SetActive(_cardGo, false);
                // Every caught entry gets a tile, in queue order; a new card shows its count of 1.
                for (int i = 0; i < _catchRewardCards.Count; i++) {
                    var rco = NGUITools.AddChild(_gridParent, _rewardCardObjectPrefab.gameObject).GetComponent<RewardCardObject>();
                    var card = _catchRewardCards[i];
                    switch (card.rewardType) {

                        case RewardType.STAR:
                            rco.Set(card.newNumber, _starTexture, "star");
                            break;
                        case RewardType.MEDAL:
                            rco.Set(card.newNumber, _medalTexture, "medal");
                            break;
                        case RewardType.CARD:
                            rco.Set(card.newNumber, ArmyTextureManager.GetTexture(card.userCard.card.name), card.userCard.card.name);
                            break;
                        case RewardType.NEWCARD:
                            rco.Set(card.newNumber, ArmyTextureManager.GetTexture(card.userCard.card.name), card.userCard.card.name);
                            break;
                    }
                }

                StartCoroutine(Reposition());

                // The ad check runs after the summary tiles exist, so any ad tile is added after
                // them.
                if (_showAd) {
                    TaplighCheck();
                }
            }
        }
    }

    /// <summary>
    /// Waits 0.1 seconds before laying out the grid, so tiles added or destroyed in the same frame
    /// have settled.
    /// </summary>
    IEnumerator Reposition() {
        yield return new WaitForSeconds(0.1f);
        _gridParent.GetComponent<UIGrid>().Reposition();
    }
}
