/*
 * Builds the end-of-match screen from the server's result. SetGraphic picks the victory, loss or
 * draw panel and records whether the player lost. Set fills in the reward chest, the star and
 * trophy changes, or the tournament reward. After a won normal match, Set goes on through
 * DoubleStar to TaplighCheck, which loads a rewarded ad for the current market; after a full view
 * it asks the server for extra stars and rewrites the star label. DoubleStar reads the flag
 * SetGraphic writes, so SetGraphic must run before Set for the ad offer to match the result.
 */
using UnityEngine;
using Server;
using TrueSync;
using GoogleMobileAds.Api;
using UnityEngine.Advertisements;

public class EndMatchManager : MonoBehaviour
{
    [SerializeField] private UILabel starLabel;
    [SerializeField] private UILabel trophyLabel;


    /// <summary>
    /// Hidden at the start of TaplighCheck and shown only once an ad has loaded; its click handler
    /// is replaced on each successful load.
    /// </summary>
    [SerializeField] private UIButton adButton;


    [SerializeField] private GameObject _victoryGo;
    [SerializeField] private GameObject _looseGo;
    [SerializeField] private GameObject _drawGo;

    [SerializeField] private MatchManager matchManager;


    [SerializeField] private UISprite _chestSprite;
    [SerializeField] private UILabel _chestLabel;
    [SerializeField] private GameObject _chestGo;

    /// <summary>
    /// True after a loss or a draw, and false after a win or before SetGraphic has run; DoubleStar
    /// offers the ad only while it is false.
    /// </summary>
    private bool _loose;

    [SerializeField] private GameObject _okBtnGo;

    [SerializeField] private GameObject _normalModeGo;
    [SerializeField] private GameObject _tournomentModeGo;

    [SerializeField] private UILabel _tournomentRewardCount;
    [SerializeField] private GameObject _tournomentStarGo;
    [SerializeField] private GameObject _tournomentMedalGo;
    [SerializeField] private GameObject _tournomentCardGo;
    [SerializeField] private UITexture _tournomentPicTexture;

    private EndMatchRecieveStruct _endMatchData;

    private float timer;
    private bool _startTimer;
    
    /// <summary>
    /// Each enable restarts the countdown from zero, so every showing of the screen waits the full
    /// five seconds again before the OK button appears.
    /// </summary>
    private void OnEnable()
    {
        timer = 0f;
        _startTimer = true;
    }

    /// <summary>
    /// Once the count goes strictly past five seconds, the OK button is activated and counting
    /// stops, so this happens a single time per enable.
    /// </summary>
    private void Update()
    {
        if (_startTimer)
        {
            timer += Time.deltaTime;
            if (timer > 5f)
            {
                NGUITools.SetActive(_okBtnGo,true);
                _startTimer = false;
                timer = 0f;
            }
        }
    }
    /// <summary>
    /// Chooses the result panel from the winner's type: Player is a victory, Opponent a loss and
    /// Other a draw. The last two both count as a loss for the ad offer.
    /// </summary>
    public void SetGraphic(PlayerType playerType)
    {
        switch (playerType)
        {
            case PlayerType.Player:
                NGUITools.SetActive(_victoryGo,true);
                NGUITools.SetActive(_looseGo,false);
                NGUITools.SetActive(_drawGo,false);

                _loose = false;
                
                // A win in tutorial mode sets the local tutorial step to 21 and sends it to the
                // server, keeping the loading dialog up until that call's callback runs.
                if (GameConstants.TutorialMode)
                {
                    Server.User.Instance.tut = 21;
                    
                    DialogBox.Instance.ShowLoading();
                    
                    ServerManager.Instance.SetTutorailState(21, () =>
                    {
                        DialogBox.Instance.CloseLoading();
                    });
                }

                break;
            case PlayerType.Opponent:
                _loose = true;
                NGUITools.SetActive(_victoryGo,false);
                NGUITools.SetActive(_looseGo,true);
                NGUITools.SetActive(_drawGo,false);
                break;
            case PlayerType.Other:
                _loose = true;
                NGUITools.SetActive(_victoryGo,false);
                NGUITools.SetActive(_looseGo,false);
                NGUITools.SetActive(_drawGo,true);
                break;
        }
    }

    /// <summary>
    /// Stores the data and fills the screen. With a tourReward it shows the tournament panel;
    /// otherwise it shows the normal panel, unless the match name is "tour", in which case neither
    /// panel is shown.
    /// </summary>
    public void Set(EndMatchRecieveStruct endMatchData)
    {
        _endMatchData = endMatchData;
        
        // The chest block is shown only when a reward chest is present; its label is the localized
        // chest name and its sprite is named by the chest ID.
        if (endMatchData.rewardChest != null)
        {
            NGUITools.SetActive(_chestGo,true);
            
            _chestLabel.text = Localization.Get(endMatchData.rewardChest.chest.name,true);
            _chestSprite.spriteName = endMatchData.rewardChest.chest.ID.ToString();
        }
        else
        {
            NGUITools.SetActive(_chestGo,false);
        }

        if (endMatchData.tourReward == null)
        {
            if (GlobalManager.Instance.matchName != "tour")
            {
                NGUITools.SetActive(_normalModeGo,true);
                NGUITools.SetActive(_tournomentModeGo,false);
                
                if (GlobalManager.Instance.matchName == "normal")
                {
                    // The data holds totals that are compared with the user's stored counts: a
                    // star total of 130 against a stored 100 shows 30.
                    int starCount = _endMatchData.star - Server.User.Instance.star;

                    starLabel.text = string.Format(Localization.Get("count",true), starCount);
                    
                    int tropyCount = _endMatchData.trophy - Server.User.Instance.trophy;

                    // A positive difference uses the count2 format; zero or a drop uses count3
                    // with the absolute value, so a change of -8 shows 8 in the count3 text.
                    trophyLabel.text = string.Format(tropyCount > 0 ? Localization.Get("count2",true) : Localization.Get("count3",true), Mathf.Abs(tropyCount));
                    
                    // Only this normal-mode branch can lead to the ad offer; scenario matches
                    // never call DoubleStar.
                    DoubleStar();
                    
                    GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(new EventHitBuilder()
                        .SetEventCategory("Finance").SetEventAction("Source Star Win Match: " + starCount));
                }
                else
                {
                    // Any match name other than "normal" and "tour" is looked up as a scenario, so
                    // the name must match one of SCENARIOS for entrance_star to be read.
                    Scenario scenario = CurrnetScenario;
                    
                    // The entrance fee is added to the displayed gain: totals of 130 and 100 with
                    // an entrance_star of 20 show 50.
                    int starCount = _endMatchData.star - Server.User.Instance.star + scenario.entrance_star;

                    starLabel.text = string.Format(Localization.Get("count",true), starCount);
                    
                    int tropyCount = _endMatchData.trophy - Server.User.Instance.trophy;

                    trophyLabel.text = string.Format(tropyCount > 0 ? Localization.Get("count2",true) : Localization.Get("count3",true), Mathf.Abs(tropyCount));
                    
                    GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(new EventHitBuilder()
                        .SetEventCategory("Finance").SetEventAction("Source Star Win Match: " + starCount));
                }
            }
            else
            {
                // A tour match without a tourReward shows neither mode panel, only the result and
                // chest parts.
                NGUITools.SetActive(_normalModeGo,false);
                NGUITools.SetActive(_tournomentModeGo,false);
            }
            
        }
        else
        {
            NGUITools.SetActive(_normalModeGo,false);
            NGUITools.SetActive(_tournomentModeGo,true);
            
            // Only one reward kind is shown, checked in the order stars, medals, cards. If none is
            // positive, the tournament panel stays visible with its icons and count untouched.
            if (endMatchData.tourReward.star > 0)
            {
                if (endMatchData.tourReward.star > 0)
                {
                    _tournomentRewardCount.text = string.Format(Localization.Get("count",true), endMatchData.tourReward.star);    
                
                    NGUITools.SetActive(_tournomentStarGo,true);
                    NGUITools.SetActive(_tournomentMedalGo,false);
                    NGUITools.SetActive(_tournomentCardGo,false);
                    
                    GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(new EventHitBuilder()
                        .SetEventCategory("Finance").SetEventAction("Source Star Win Tournoment Match: " + endMatchData.tourReward.star));
                }
            }
            else if (endMatchData.tourReward.medal > 0)
            {
                if (endMatchData.tourReward.medal > 0)
                {
                    _tournomentRewardCount.text = string.Format(Localization.Get("count",true), endMatchData.tourReward.medal);    
                
                    NGUITools.SetActive(_tournomentMedalGo,true);
                    NGUITools.SetActive(_tournomentStarGo,false);
                    NGUITools.SetActive(_tournomentCardGo,false);
                    
                    GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(new EventHitBuilder()
                        .SetEventCategory("Finance").SetEventAction("Source Medal Win Tournoment Match: " + endMatchData.tourReward.medal));
                }
            }
            else if(endMatchData.tourReward.cardAmount > 0)
            {
                NGUITools.SetActive(_tournomentCardGo,true);
                NGUITools.SetActive(_tournomentMedalGo,false);
                NGUITools.SetActive(_tournomentStarGo,false);
                
                
                _tournomentRewardCount.text = string.Format(Localization.Get("count",true), endMatchData.tourReward.cardAmount);   
                _tournomentPicTexture.mainTexture = ArmyTextureManager.GetTexture(endMatchData.tourReward.card.name);
            }
        }


    }
    
    /// <summary>
    /// Searches the scenario list linearly by the current match name and returns the first scenario
    /// with that name, or null when none matches.
    /// </summary>
    private Scenario CurrnetScenario
    {
        get
        {
            foreach (Scenario scenario in MainMenuUI.MainManager.SCENARIOS)
            {
                if (scenario.name == GlobalManager.Instance.matchName) return scenario;
            }

            return null;
        }
    }
    
    /// <summary>
    /// Returns at once for any mode other than "normal" and when _loose is set, so the ad is
    /// offered only after a won normal match.
    /// </summary>
    public void DoubleStar()
    {
        if (GlobalManager.Instance.matchName != "normal") return;

        if (_loose) return;
        
        TaplighCheck();
        
    }


    /// <summary>
    /// Loads one rewarded ad from a provider picked by market, then wires the ad button to show
    /// that ad and claim the server reward.
    /// </summary>
    private void TaplighCheck()
    {
        // The star total is captured before any ad runs, so the reward shown later is the server's
        // new total minus this value.
        int currentStar = Server.User.Instance.star;
        
        // The button starts hidden so it appears only when a load succeeds; a failed load leaves
        // it hidden.
        NGUITools.SetActive(adButton.gameObject,false);
        
        if (GameConstants.Market != MarketType.GOOGLE_PLAY)
        {
            TaplighManager.Instance.LoadAd(TaplighManager.Instance.matchUnit, (adResult,unit) =>
            {
                if (adResult == PWLoadAdResult.AD_READY)
                {
                    NGUITools.SetActive(adButton.gameObject,true);
                    
                    // EventDelegate.Set replaces the click handlers, so repeated loads do not
                    // stack several ad claims on one button.
                    EventDelegate.Set(adButton.onClick,()=>{
                    
                        DialogBox.Instance.ShowLoading();
            
                        TaplighManager.Instance.ShowAd(unit, (adViewResult) =>
                        {
                            // Only a completed view asks the server for the reward; any other
                            // result just closes the loading dialog and leaves the button visible
                            // for another try.
                            if (adViewResult == PWShowAdResult.AD_VIEW_COMPELETE)
                            {
                                // The first callback receives the new star total; the second only
                                // closes the loading dialog. After a successful claim the button
                                // is hidden, so the reward cannot be requested twice here.
                                ServerManager.Instance.MatchVideo(newStar =>
                                    {
                                        DialogBox.Instance.CloseLoading();
                        
                                        NGUITools.SetActive(adButton.gameObject,false);

                                        // With 100 stars captured and a new total of 160, the
                                        // label shows 60, replacing the match gain that Set wrote.
                                        starLabel.text = string.Format(Localization.Get("count",true), (newStar - currentStar));
                                        
                                        GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(new EventHitBuilder()
                                            .SetEventCategory("Finance").SetEventAction("Source Star Watch Ad Win Match: " + (newStar - currentStar)));

                                    }, () =>
                                        {
                                            DialogBox.Instance.CloseLoading();
                                        });
                            }
                            else
                            {
                                DialogBox.Instance.CloseLoading();
                            }
                        });
                    });
                }
            });
        }
        
        
        // Same flow for the Google Play market, using UnityAdManager with the key "match".
        if (GameConstants.Market == MarketType.GOOGLE_PLAY)
        {
            UnityAdManager.Instance.LoadAd("match", () =>
            {
                NGUITools.SetActive(adButton.gameObject,true);
                EventDelegate.Set(adButton.onClick, () =>
                {   
                    DialogBox.Instance.ShowLoading();
                    
                    UnityAdManager.Instance.ShowAd("match", (adViewResult) =>
                    {
                        // Only ShowResult.Finished claims the reward; any other result closes the
                        // loading dialog.
                        if (adViewResult == ShowResult.Finished)
                        {
                            ServerManager.Instance.MatchVideo(newStar =>
                                {
                                    DialogBox.Instance.CloseLoading();
                        
                                    NGUITools.SetActive(adButton.gameObject,false);
                        
                                    starLabel.text = string.Format(Localization.Get("count",true), (newStar - currentStar));    
                                    
                                    GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(new EventHitBuilder()
                                        .SetEventCategory("Finance").SetEventAction("Source Star Watch Ad Win Match: " + (newStar - currentStar)));
                                }
                                , () =>
                                    {
                                        DialogBox.Instance.CloseLoading();
                                    });
                        }
                        else
                        {
                            DialogBox.Instance.CloseLoading();
                        }
                    });
                });  
            });
        }
        
    }
    


    /// <summary>
    /// Leaves the end screen by returning to the menu through GlobalManager.
    /// </summary>
    public void End()
    {
        
        GlobalManager.Instance.GoToMenu();
        
    }
       

}
