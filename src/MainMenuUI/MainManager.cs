/*
 * Runs the main menu scene. On start it signs the user in and then fetches cards, achievements,
 * scenarios, products, messages and the tour one after another, each request started only from the
 * previous one's success callback, and fills the static lists that other code reads. When the
 * chain ends, OnLoginEnd shows the first page, unlocks achievements earned at login and sets up
 * the rewarded-ad button. UpdateCurrency animates star, medal and war chest gains against the last
 * values saved in PlayerPrefs. The page methods keep a list of opened pages that CloseAllPage and
 * the Escape key use to go back to the first page.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using Newtonsoft.Json;
using Server;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using AnalyticsResult = UnityEngine.Analytics.AnalyticsResult;
using Object = System.Object;

#endregion

namespace MainMenuUI
{
    /// <summary>
    /// Scene component that acts as a singleton. Many methods assume User.Instance is already set,
    /// so they are only meaningful after the login callback in Start has run.
    /// </summary>
    public class MainManager : MonoBehaviour
    {
        /// <summary>
        /// Filled by the login chain in Start and stays null until its request has succeeded; the
        /// lists below follow the same rule.
        /// </summary>
        public static List<Card> CARDS;
        public static List<Product> PRODUCTS;
        public static List<UserMessage> MESSAGES;
        public static UserShop USERSHOP;
        public static List<Achievement> ACHIEVEMENTS;
        public static List<Scenario> SCENARIOS;
        public static Tour TOUR;
        public static List<StickerDB> STICKERS;

        /// <summary>
        /// Set in the constructor and, if still null, looked up by the Instance getter.
        /// </summary>
        private static MainManager _instance;

        [SerializeField] private GameObject _shopPanel;

        [SerializeField] private GameObject firstPage;

        [SerializeField] private GameObject newAlbumGo;

        [SerializeField] private GameObject tutorialGo;

        [SerializeField] private UIButton videoBtn;

        [SerializeField] private UILabel _starLabel;
        [SerializeField] private UILabel _medalLabel;
        [SerializeField] private UILabel _warChestCountLabel;
        [SerializeField] private UILabel nameLabel;
        [SerializeField] private UILabel _rankLabel;
        [SerializeField] private UILabel trophyLabel;

        private float loadingProgress;
        [SerializeField] private UIProgressBar loadingBar;
        [SerializeField] private GameObject loadingBarParticle;
        [SerializeField] private GameObject _loadingCompeleteSFX;
        [SerializeField] private GameObject firstLoadingGo;

        [SerializeField] private GameObject vipGo;

        [SerializeField] private GameObject matchOnlineGo;

        [SerializeField] private GameObject inputNameGo;


        [SerializeField] private UIInput inputLabel;


        /// <summary>
        /// OnEnable replaces this with an empty list, so entries set in the Inspector are not kept.
        /// The page methods add each page they show, and CloseAllPage reads the last entry to find
        /// the page on screen.
        /// </summary>
        [SerializeField] private List<GameObject> _openPages;

        /// <summary>
        /// Starts as an empty lambda so it can be invoked before any listener is attached; the page
        /// methods pass it the name of the page being shown.
        /// </summary>
        public static Action<string> CHANGE_PAGE = s => { };

        /// <summary>
        /// False until OnLoginEnd has waited out its delay; Update uses it to choose how the Escape
        /// key behaves.
        /// </summary>
        private bool _loginEnd;

        [SerializeField] private ParticleSystem _starGameParticle;
        [SerializeField] private CurrencyAnimation _starCurrencyAnimation;
        [SerializeField] private CurrencyAnimation _medalCurrencyAnimation;

        [SerializeField] private ParticleSystem _warChestParticle;
        [SerializeField] private CurrencyAnimation _warChestCurrencyAnimation;

        [SerializeField] private MessageButton _messageButton;

        [SerializeField] private ParticleManager _particleManager;

        [SerializeField] private GameObject _newOffer;
        public GameObject ShopPanel => _shopPanel;
        
        public ParticleManager ParticleManager => _particleManager;

        /// <summary>
        /// Uses the field set by the constructor and falls back to a scene search only when that
        /// field is null.
        /// </summary>
        public static MainManager Instance
        {
            get
            {
                if (_instance == null)
                    _instance = FindObjectOfType<MainManager>();

                return _instance;
            }
        }

        /// <summary>
        /// While true, Update keeps moving the fake loading bar; OnLoginEnd sets it to false after
        /// the login delay.
        /// </summary>
        private bool loading = true;
        /// <summary>
        /// Invoked at the end of every UpdateCurrency call so other components can refresh after
        /// the labels change.
        /// </summary>
        public Action updateCurrencyEnd = () => { };

        /// <summary>
        /// Stores the object being built as the shared instance, so Instance works before any scene
        /// search.
        /// </summary>
        private MainManager()
        {
            _instance = this;
        }

        /// <summary>
        /// Runs on every enable, so a re-enabled menu treats login as unfinished and starts with an
        /// empty page history.
        /// </summary>
        private void OnEnable()
        {
            _loginEnd = false;
            NGUITools.SetActive(matchOnlineGo, false);
            _openPages = new List<GameObject>();
        }


        /// <summary>
        /// Resets online match state and achievement hooks, then starts the login chain. Analytics
        /// session start and game-start events are sent on every menu load.
        /// </summary>
        public void Start()
        {
            AchievementKeys.Instance.OnAchievementJobEnd = () => { };
            RealtimeServerManager.Instance.CloseWebSocket();
            MatchManager.ONLINE = false;
            GoogleAnalyticManager.Instance.googleAnalytics.StartSession();
            GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(
                new EventHitBuilder().SetEventCategory("Start Match").SetEventAction("Start Game"));
            UnityEngine.Analytics.AnalyticsEvent.GameStart();
            AchievementKeys.Instance.OnSendAction = NewAlbum;
            // Showing this dialog does not stop the code: Login below is still called. The user's
            // only way out of the dialog is a reload of the "menu" scene.
            if (Application.internetReachability == NetworkReachability.NotReachable)
                DialogBox.Instance.ShowOkDialog(Localization.Get("notReachable"),
                    () =>
                    {
                        DialogBox.Instance.Close();
                        SceneManager.LoadScene("menu");
                    });

            // Login takes three callbacks: success with the user, a connection failure that shows
            // an error and reloads the menu scene, and a third that opens the name input so
            // SubmitName can register the player.
            ServerManager.Instance.Login(user =>
            {
                User.Instance = user;
                // Only neighbouring entries are compared, so a repeated achievement key is removed
                // only when it sits right after an entry with the same key. After a removal, the
                // following item moves into that place and is compared with the same entry again.
                for (int i = 0; i < User.Instance.achievements.Count; i++)
                {
                    int next = i + 1;
                    if (next < User.Instance.achievements.Count)
                    {
                        if (User.Instance.achievements[i].achievement.key ==
                            User.Instance.achievements[next].achievement.key)
                        {
                            User.Instance.achievements.RemoveAt(next);
                            i--;
                        }
                    }
                }


                // Each fetch starts only inside the success callback of the one before it, so the
                // order is fixed and OnLoginEnd runs only after all six have returned.
                ServerManager.Instance.GetCards(cards =>
                {
                    CARDS = cards;

                    ServerManager.Instance.GetAchievements(achievements =>
                    {
                        ACHIEVEMENTS = achievements;

                        ServerManager.Instance.GetScenarios(senarios =>
                        {
                            SCENARIOS = senarios;

                            ServerManager.Instance.GetProducts(products =>
                            {
                                PRODUCTS = products;

                                ServerManager.Instance.GetMessage(messages =>
                                {
                                    MESSAGES = messages;
                                    // Only the newest message, the last in the list, is checked;
                                    // the new-message marker appears only when that one is unseen.
                                    if (messages != null && messages.Count > 0)
                                    {
                                        if (!messages[messages.Count - 1].seen)
                                        {
                                            _messageButton.SetNewMessage();
                                        }
                                    }


                                    ServerManager.Instance.GetTour(newTour =>
                                    {
                                        TOUR = newTour;

                                        // Runs as a coroutine because OnLoginEnd waits two seconds
                                        // before showing the first page.
                                        StartCoroutine(OnLoginEnd());
                                    });
                                });
                            });
                        });
                    });
                });
            }, () =>
            {
                // Same recovery as the offline case: the dialog's OK button closes it and reloads
                // the menu scene.
                DialogBox.Instance.ShowOkDialog(Localization.Get("connectError"),
                    () =>
                    {
                        DialogBox.Instance.Close();
                        SceneManager.LoadScene("menu");
                    });
            }, () => { inputNameGo.SetActive(true); });
        }

        /// <summary>
        /// Does nothing for an empty name. Otherwise it shows the loading box and hides the name
        /// input only in the Register success callback, so on failure the loading box stays open.
        /// </summary>
        public void SubmitName()
        {
            if (!string.IsNullOrEmpty(inputLabel.value))
            {
                DialogBox.Instance.ShowLoading();
                ServerManager.Instance.Register(inputLabel.value,
                    () =>
                    {
                        DialogBox.Instance.CloseLoading();
                        NGUITools.SetActive(inputNameGo, false);
                    });
            }
        }


        /// <summary>
        /// Asks once per install for a store rating, and only after more than two wins. The flag is
        /// set to 1 before the dialog opens, so declining still counts as asked.
        /// </summary>
        private void ShowComment()
        {
            if (User.Instance.wins > 2)
            {
                if (!PlayerPrefs.HasKey("comment"))
                    PlayerPrefs.SetInt("comment", 0);

                // Key missing or 0 means never asked; any other value skips the prompt.
                if (PlayerPrefs.GetInt("comment") == 0)
                {
                    PlayerPrefs.SetInt("comment", 1);
                    DialogBox.Instance.ShowYesDialog(Localization.Get("rateUs"),
                        () =>
                        {
                            // Each market type opens its own rating page. For any other market
                            // value nothing opens, but the dialog still closes.
                            switch (GameConstants.Market)
                            {
                                case MarketType.BAZAAR:
                                    BazaarBridge.Instance.Rate();
                                    break;
                                case MarketType.GOOGLE_PLAY:
                                    Application.OpenURL("market://details?id=com.Fennera.paperWar");
                                    break;
                                case MarketType.MYKET:
                                    Application.OpenURL("https://myket.ir/app/com.Fennera.paperWar");
                                    break;
                            }


                            DialogBox.Instance.Close();
                        }, DialogBox.Instance.Close);
                }
            }
        }

        /// <summary>
        /// Shows the VIP marker only for premium users and hides it otherwise.
        /// </summary>
        public void VipCheck()
        {
            if (User.Instance.is_premium)
                NGUITools.SetActive(vipGo, true);
            else
                NGUITools.SetActive(vipGo, false);
        }


        /// <summary>
        /// Writes each key only when it is missing, so the values from an earlier session stay.
        /// UpdateCurrency compares the user's current totals with these stored values to decide
        /// what to animate.
        /// </summary>
        private void SetPrefs()
        {
            if (!PlayerPrefs.HasKey("lastStar"))
                PlayerPrefs.SetInt("lastStar", User.Instance.star);

            if (!PlayerPrefs.HasKey("lastMedal"))
                PlayerPrefs.SetInt("lastMedal", User.Instance.medal);
            
            if (!PlayerPrefs.HasKey("onMatch"))
                PlayerPrefs.SetInt("onMatch", 0);
            
            if (!PlayerPrefs.HasKey("lastWarChest"))
                PlayerPrefs.SetInt("lastWarChest", User.Instance.warChest);

            // Tutorial mode stays on below step 29. In that mode Update ignores Escape once login
            // has ended.
            if (User.Instance.tut < 29)
                GameConstants.TutorialMode = true;
        }

        /// <summary>
        /// Fetches the personal shop. The new-offer badge is shown when the shop's renewTime
        /// differs from the DateTime stored under "lastOffer" as JSON.
        /// </summary>
        public void GetUserShop()
        {
            ServerManager.Instance.GetMyShop(newUserShop =>
            {
                // On the first run the stored value is the current time, which is compared against
                // renewTime in the next step.
                if (!PlayerPrefs.HasKey("lastOffer"))
                {
                    PlayerPrefs.SetString("lastOffer", JsonConvert.SerializeObject(DateTime.Now));
                }
                // The comparison is exact, so any change to the server's renewTime brings the
                // badge back.
                NGUITools.SetActive(_newOffer , newUserShop.renewTime != JsonConvert.DeserializeObject<DateTime>(PlayerPrefs.GetString("lastOffer")));
                USERSHOP = newUserShop;
                TimeManager.Instance.SetOfferRemaining();
            });
        }
        
        /// <summary>
        /// Saves the current shop's renewTime so the badge stays hidden until the server sends a
        /// different one. USERSHOP must already be set by GetUserShop.
        /// </summary>
        public void DeactiveNewOffer()
        {
            NGUITools.SetActive(_newOffer , false);
            PlayerPrefs.SetString("lastOffer", JsonConvert.SerializeObject(USERSHOP.renewTime));

        }

        /// <summary>
        /// Finishes login after all data is loaded: sets up VIP, prefs and timers, waits two
        /// seconds so the completion effects can play, then shows the first page and grants
        /// achievements earned so far.
        /// </summary>
        private IEnumerator OnLoginEnd()
        {
            // Below step 20 the tutorial scene is loaded. The rest of this coroutine is not
            // skipped by this branch.
            if (User.Instance.tut < 20)
                SceneManager.LoadScene("Tutorial");

            // The shop is fetched only when the tutorial is finished (step 29 or more).
            if (User.Instance.tut >= 29)
            {
                GetUserShop();
            }


            VipCheck();
            SetPrefs();
            TimeManager.Instance.StartTimeManager();
            NGUITools.SetActive(loadingBarParticle, true);
            NGUITools.SetActive(_loadingCompeleteSFX, true);
            // The loading flag is still true during this wait, so Update keeps filling the bar up
            // to 0.99.
            yield return new WaitForSeconds(2f);

            TutorialsManager.Instance.StartTutorial();
            _loginEnd = true;
            ShowComment();
            CheckTutorial();


            loading = false;
            NotebookEvents.Run();
            Action showFirstPage = () => { NGUITools.SetActive(firstPage, true); };
            NGUITools.SetActive(loadingBar.gameObject, false);
            NGUITools.SetActive(loadingBarParticle, false);
            NGUITools.SetActive(firstLoadingGo, false);
            // The first page is passed as an action together with the START page type; the page is
            // not activated directly here.
            NotebookEvents.SetPage(showFirstPage, PageType.START);
            CHANGE_PAGE(firstPage.name);
            UpdateCurrency();
            TaplighCheck();
            CounterManager.Instance.UpdateCounter();

            // CheckNewAlbum stops at the first claimable, unclaimed achievement and logs one
            // analytics event when it finds one.
            NGUITools.SetActive(newAlbumGo, CheckNewAlbum);

            // Each achievement here is added only while its stored value is 0, so later logins do
            // not add it again.
            if (User.Instance.trophy >= 2200)
            {
                if (UserAchievement.FindAchievement("cup2200").value == 0)
                {
                    AchievementKeys.Instance.AddAchievement("cup2200");
                    GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(
                        new EventHitBuilder().SetEventCategory("Achievement").SetEventAction("Cup 2200"));
                }
            }

            if (User.Instance.is_premium)
            {
                NGUITools.SetActive(vipGo, true);
                if (UserAchievement.FindAchievement("vip").value == 0)
                {
                    AchievementKeys.Instance.AddAchievement("vip");
                }
            }

            // Grants the album achievement when the counted total in ChackAllCompelete matches its
            // fixed number.
            if (ChackAllCompelete)
            {
                if (UserAchievement.FindAchievement("compeleteAlbum").value == 0)
                {
                    AchievementKeys.Instance.AddAchievement("compeleteAlbum");
                }
            }
        }


        /// <summary>
        /// Counts achievements that are claimed or ready to claim. For example, 34 claimed plus 1
        /// claimable gives 35 and returns true; 36 returns false because the check is for equality.
        /// </summary>
        private bool ChackAllCompelete
        {
            get
            {
                int currentCompleted = 0;
                foreach (UserAchievement userAchievement in User.Instance.achievements)
                {
                    if (userAchievement.has_claimed || userAchievement.ClaimAvailable)
                    {
                        currentCompleted++;
                    }
                }

                // Equality, not at least: a count above 35 returns false.
                if (currentCompleted == 35)
                    return true;
                else
                    return false;
            }
        }


        public void NextUpdateAvailableError()
        {
            DialogBox.Instance.ShowError(Localization.Get("nextUpdateAvailable"));
        }

        /// <summary>
        /// Set as AchievementKeys.OnSendAction in Start; its body is empty, so that hook has no
        /// effect here.
        /// </summary>
        public void NewAlbum()
        {
        }

        /// <summary>
        /// Returns true as soon as one achievement can be claimed but has not been. The getter logs
        /// an analytics event each time it returns true.
        /// </summary>
        private bool CheckNewAlbum
        {
            get
            {
                foreach (UserAchievement userAchievement in User.Instance.achievements)
                {
                    if (!userAchievement.has_claimed && userAchievement.ClaimAvailable)
                    {
                        GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(
                            new EventHitBuilder().SetEventCategory("Album").SetEventAction("New Album Available"));
                        return true;
                    }
                }

                return false;
            }
        }


        /// <summary>
        /// The tutorial object stays visible for every step except exactly 29.
        /// </summary>
        private void CheckTutorial()
        {
            if (User.Instance.tut != 29)
                tutorialGo.SetActive(true);
            else
                tutorialGo.SetActive(false);
        }


        /// <summary>
        /// Hides the video button, then loads a rewarded ad from the provider chosen by market. The
        /// button is shown again only when an ad is ready. After each rewarded or failed view it
        /// calls itself to load the next ad.
        /// </summary>
        private void TaplighCheck()
        {
            // Hiding first keeps the button from showing an ad that has already been used while
            // the next one loads.
            NGUITools.SetActive(videoBtn.gameObject, false);
            if (GameConstants.Market != MarketType.GOOGLE_PLAY)
                TaplighManager.Instance.LoadAd(TaplighManager.Instance.mainUnit,
                    (adResult, unit) =>
                    {
                        // Any load result other than ready leaves the button hidden.
                        if (adResult == PWLoadAdResult.AD_READY)
                        {
                            NGUITools.SetActive(videoBtn.gameObject, true);
                            // EventDelegate.Set replaces the earlier click handlers, so repeated
                            // calls do not stack handlers on the button.
                            EventDelegate.Set(videoBtn.onClick, () =>
                            {
                                DialogBox.Instance.ShowLoading();

                                TaplighManager.Instance.ShowAd(unit,
                                    adViewResult =>
                                    {
                                        if (adViewResult == PWShowAdResult.AD_VIEW_COMPELETE)
                                        {
                                            // The failure callback only closes the loading box;
                                            // the ad button keeps its shown ad until TaplighCheck
                                            // runs again.
                                            ServerManager.Instance.MainVideo(star =>
                                                {
                                                    // The server returns the new star total, not the
                                                    // reward. For example, a returned 120 with 100 held
                                                    // gives numStar 20, which is sent in the finance
                                                    // analytics event.
                                                    int numStar = star - User.Instance.star;
                                                    User.Instance.SetStar(star); 
                                                    UpdateCurrency();
                                                    SendAdAchievement();

                                                    DialogBox.Instance.CloseLoading();
                                                    DialogBox.Instance.ShowOkDialog(Localization.Get("showAd"),
                                                        DialogBox.Instance.Close);

                                                    // Starts loading the next ad after the reward is
                                                    // applied.
                                                    TaplighCheck();


                                                    GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(
                                                        new EventHitBuilder().SetEventCategory("Ad")
                                                            .SetEventAction("Watch Ad"));
                                                    GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(
                                                        new EventHitBuilder().SetEventCategory("Finance")
                                                            .SetEventAction("Source Star Watch Ad Main: " + numStar));
                                                },
                                                () => { DialogBox.Instance.CloseLoading(); });
                                        }
                                        else
                                        {
                                            DialogBox.Instance.CloseLoading();
                                            TaplighCheck();
                                        }
                                    });
                            });
                        }
                    }
                );
            else if (GameConstants.Market == MarketType.GOOGLE_PLAY)
            {
                // The Google Play branch uses the Unity Ads wrapper with the "main" placement and
                // a null second callback; the flow after the ad is the same as in the branch
                // above.
                UnityAdManager.Instance.LoadAd("main", () =>
                {
                    NGUITools.SetActive(videoBtn.gameObject, true);
                    EventDelegate.Set(videoBtn.onClick, () =>
                    {
                        DialogBox.Instance.ShowLoading();

                        UnityAdManager.Instance.ShowAd("main", result =>
                        {
                            if (result == ShowResult.Finished)
                            {
                                ServerManager.Instance.MainVideo(star =>
                                    {
                                        int numStar = star - User.Instance.star;
                                        User.Instance.SetStar(star);
                                        UpdateCurrency();
                                        SendAdAchievement();

                                        DialogBox.Instance.CloseLoading();
                                        DialogBox.Instance.ShowOkDialog(Localization.Get("showAd"),
                                            DialogBox.Instance.Close);

                                        TaplighCheck();
                                        GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(
                                            new EventHitBuilder().SetEventCategory("Ad")
                                                .SetEventAction("Watch Ad"));
                                        GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(
                                            new EventHitBuilder().SetEventCategory("Finance")
                                                .SetEventAction("Source Star Watch Ad Main: " + numStar));
                                    },
                                    () => { DialogBox.Instance.CloseLoading(); });
                            }
                            else
                            {
                                DialogBox.Instance.CloseLoading();
                                TaplighCheck();
                            }
                        });
                    });
                }, null);
            }
        }

        /// <summary>
        /// Adds one to the ad counter and reports it to the "ad100" achievement. The oneAddCheck
        /// guard ignores a second call within half a second, so double callbacks count once.
        /// </summary>
        private void SendAdAchievement()
        {
            // Set by DeactiveAd for 0.5 seconds after each counted ad.
            if (oneAddCheck)
                return;

            StartCoroutine(DeactiveAd());
            CounterManager.Instance.adCount += 1;
            AchievementKeys.Instance.AddAchievement("ad100", CounterManager.Instance.adCount);
            GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(
                new EventHitBuilder().SetEventCategory("Achievement")
                    .SetEventAction("Ad Achievement Send: " + CounterManager.Instance.adCount)
            );
        }

        /// <summary>
        /// Guard flag owned by DeactiveAd; true only during its half-second wait.
        /// </summary>
        private bool oneAddCheck;

        private IEnumerator DeactiveAd()
        {
            oneAddCheck = true;
            yield return new WaitForSeconds(.5f);
            oneAddCheck = false;
        }

        /// <summary>
        /// True for two seconds after an after-match update; during that time the plain branch of
        /// UpdateCurrency does not overwrite the animated labels.
        /// </summary>
        private bool _particleAnimationMode;

        /// <summary>
        /// Refreshes the currency and profile labels. After a match, marked by the "onMatch" pref
        /// being 1, it animates each gain from the stored last value. Otherwise it writes the
        /// current totals straight to the labels and prefs. Both branches update the stored values.
        /// </summary>
        public void UpdateCurrency()
        {
            // "onMatch" is set to 0 by SetPrefs when missing and is reset to 0 at the end of this
            // branch, so the animation runs once for each time the flag is set to 1.
            if (PlayerPrefs.GetInt("onMatch") == 1)
            {          
                // A particle is fetched from the manager on every after-match update; medal gains
                // use this same particle below.
                _starGameParticle = _particleManager.GetParticle;
                _particleAnimationMode = true;
                StartCoroutine(DeactiveParticleAnimationMode());   
            
                // Only an increase animates. A drop or no change just stores and shows the new
                // total.
                if (User.Instance.star > PlayerPrefs.GetInt("lastStar"))
                {
                    _starLabel.text = PlayerPrefs.GetInt("lastStar").ToString();
                    int gain = User.Instance.star - PlayerPrefs.GetInt("lastStar");
                    
                    _starCurrencyAnimation.StartAnimation(1, User.Instance.star,
                        () => { _starLabel.text = User.Instance.star.ToString(); });

                    ParticleSystem.EmissionModule emission = _starGameParticle.emission;
                    // The particle rate equals the gain but is capped at 50. For example, a gain
                    // of 30 gives 30 per second, and a gain of 80 gives 50.
                    emission.rateOverTime = Math.Min(gain, 50);
                    _starGameParticle.gameObject.SetActive(true);
                
                    PlayerPrefs.SetInt("lastStar", User.Instance.star);
                }
                else
                {
                    PlayerPrefs.SetInt("lastStar", User.Instance.star);
                
                    _starLabel.text = User.Instance.star.ToString();
                }

                if (User.Instance.medal > PlayerPrefs.GetInt("lastMedal"))
                {
                    _medalLabel.text = PlayerPrefs.GetInt("lastMedal").ToString();
                    int gain = User.Instance.medal - PlayerPrefs.GetInt("lastMedal");
                    
                    _medalCurrencyAnimation.StartAnimation(1, User.Instance.medal,
                        () => { _medalLabel.text = User.Instance.medal.ToString(); });

                    ParticleSystem.EmissionModule emission = _starGameParticle.emission;
                    emission.rateOverTime = Math.Min(gain, 50);
                    _starGameParticle.gameObject.SetActive(true);
                   
                    PlayerPrefs.SetInt("lastMedal", User.Instance.medal);
                }
                else
                {
                    PlayerPrefs.SetInt("lastMedal", User.Instance.medal);
              
                    _medalLabel.text = User.Instance.medal.ToString();
                }
                
                // The war chest label is capped at 10 in every branch. For example, a total of 14
                // is shown as 10.
                if (User.Instance.warChest > PlayerPrefs.GetInt("lastWarChest"))
                {
                    _warChestCountLabel.text = PlayerPrefs.GetInt("lastWarChest").ToString();
                    // The gain is measured against the capped total. With 14 chests and a stored 7
                    // it is 10 − 7 = 3.
                    int gain = Mathf.Min(User.Instance.warChest, 10) - PlayerPrefs.GetInt("lastWarChest"); 
                    
                    _warChestCurrencyAnimation.StartAnimation(1, User.Instance.warChest,
                        () => { _warChestCountLabel.text = Mathf.Min(User.Instance.warChest, 10).ToString(); });

                    ParticleSystem.EmissionModule emission = _warChestParticle.emission;
                    emission.rateOverTime = Math.Min(gain, 50);
                    _warChestParticle.gameObject.SetActive(true);
                    
                    // Here the capped value is stored, while the branches below store the raw
                    // total.
                    PlayerPrefs.SetInt("lastWarChest", Mathf.Min(User.Instance.warChest, 10));
                }
                else
                {
                    PlayerPrefs.SetInt("lastWarChest", User.Instance.warChest);
                    
                    _warChestCountLabel.text = Mathf.Min(User.Instance.warChest, 10).ToString();
                }
                
                PlayerPrefs.SetInt("onMatch", 0);
            }
            else
            {
                // Skipped during the two-second window after a match update, so a call in that
                // window does not overwrite the animation.
                if (!_particleAnimationMode)
                {
                    PlayerPrefs.SetInt("lastStar", User.Instance.star);
                    _starLabel.text = User.Instance.star.ToString();
                    
                    PlayerPrefs.SetInt("lastMedal", User.Instance.medal);
                    _medalLabel.text = User.Instance.medal.ToString();
                    
                    PlayerPrefs.SetInt("lastWarChest", User.Instance.warChest);
                    _warChestCountLabel.text = Mathf.Min(User.Instance.warChest, 10).ToString();
                }
            }

            // Trophy, name and rank are refreshed on every call, whichever branch ran above.
            trophyLabel.text = User.Instance.trophy.ToString();
            nameLabel.text = User.Instance.name;
            _rankLabel.text =
                string.Format(Localization.Get("rank"), Localization.Get(GameConstants.GetRank(User.Instance.trophy)));
            updateCurrencyEnd();
        }

        /// <summary>
        /// Ends the after-match animation window two seconds after it was opened.
        /// </summary>
        private IEnumerator DeactiveParticleAnimationMode()
        {
            yield return new WaitForSeconds(2f);
            _particleAnimationMode = false;
        }

        /// <summary>
        /// Handles the Escape key and fills the fake loading bar each frame until login ends.
        /// </summary>
        private void Update()
        {
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                // Before login ends, Escape always offers to quit. After login it offers to quit
                // only on the first page, goes back to the first page elsewhere, and does nothing
                // in tutorial mode.
                if (!_loginEnd)
                {
                    DialogBox.Instance.ShowYesDialog(Localization.Get("exit"), Application.Quit,
                        DialogBox.Instance.Close);
                }
                else if (!GameConstants.TutorialMode)
                {
                    if (firstPage.activeSelf)
                        DialogBox.Instance.ShowYesDialog(Localization.Get("exit"), Application.Quit,
                            DialogBox.Instance.Close);
                    else
                        CloseAllPage();
                }
            }


            // The bar is not tied to real progress; it only fills while the login chain runs.
            if (loading)
            {
                // Random.Range with integer arguments returns 1, 2 or 3, so each frame adds a
                // third to all of deltaTime. At 60 fps and a divisor of 2 that is about 0.008 per
                // frame, and the value holds at 0.99 until loading ends.
                if (loadingProgress < 0.99f)
                    loadingProgress += Time.deltaTime / UnityEngine.Random.Range(1, 4);
                else
                    loadingProgress = 0.99f;

                loadingBar.value = loadingProgress;
            }
        }


        /// <summary>
        /// Records the page, passes its activation to the notebook as a NEXT page, notifies
        /// CHANGE_PAGE listeners and logs the change. The old page is hidden last, unlike in the
        /// methods below.
        /// </summary>
        public void NextPage(GameObject show, GameObject close)
        {
            _openPages.Add(show);
            NotebookEvents.SetPage(() => { NGUITools.SetActive(show, true); }, PageType.NEXT);
            CHANGE_PAGE(show.name);
            GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(
                new EventHitBuilder().SetEventCategory("Change Page")
                    .SetEventAction("Show Page: " + show.name + " Close Page: " + close.name));
            NGUITools.SetActive(close, false);
        }

        /// <summary>
        /// Same bookkeeping as NextPage, but hides the old page first and hands activation to
        /// NotebookEvents.NextAlone with no page type.
        /// </summary>
        public void NextAlone(GameObject show, GameObject close)
        {
            _openPages.Add(show);
            NGUITools.SetActive(close, false);
            NotebookEvents.NextAlone(() => { NGUITools.SetActive(show, true); });
            CHANGE_PAGE(show.name);
            GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(
                new EventHitBuilder().SetEventCategory("Change Page")
                    .SetEventAction("Show Page: " + show.name + " Close Page: " + close.name));
        }


        public void ShowInfo(GameObject show, GameObject close)
        {
            _openPages.Add(show);
            NGUITools.SetActive(close, false);
            NotebookEvents.SetPage(() => { NGUITools.SetActive(show, true); }, PageType.INFO);
            CHANGE_PAGE(show.name);
            GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(
                new EventHitBuilder().SetEventCategory("Change Page")
                    .SetEventAction("Show Page: " + show.name + " Close Page: " + close.name));
        }

        public void BackPage(GameObject show, GameObject close)
        {
            _openPages.Add(show);
            NGUITools.SetActive(close, false);
            NotebookEvents.SetPage(() => { NGUITools.SetActive(show, true); }, PageType.BACK);
            CHANGE_PAGE(show.name);
            GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(
                new EventHitBuilder().SetEventCategory("Change Page")
                    .SetEventAction("Show Page: " + show.name + " Close Page: " + close.name));
        }

        /// <summary>
        /// Returns to the first page from whatever page was last recorded. BackPage adds the first
        /// page to the list, and the Clear below then empties it. With an empty list it returns and
        /// does nothing.
        /// </summary>
        public void CloseAllPage()
        {
            int lastIndex = _openPages.Count - 1;
            if (lastIndex >= 0)
            {
                if (_openPages[lastIndex] != firstPage)
                {
                    // When the last page already is the first page, only the list is cleared.
                    BackPage(firstPage, _openPages[lastIndex]);
                }
            }
            else
            {
                return;
            }


            // After this the list is empty even though the first page is showing, so a later call
            // here does nothing until another page is recorded.
            _openPages.Clear();
        }

        /// <summary>
        /// Does nothing if show is already the last recorded page. Otherwise it goes back to the
        /// first page and opens show half a second later through ClosePagesDelay.
        /// </summary>
        public void CloseAllAndShowPage(GameObject show)
        {
            int lastIndex = _openPages.Count - 1;


            if (lastIndex >= 0)
            {
                // Only the last entry is compared, so show may still appear earlier in the list.
                if (show != _openPages[lastIndex])
                {
                    CloseAllPage();
                    StartCoroutine(ClosePagesDelay(show));
                }
            }
            else
            {
                StartCoroutine(ClosePagesDelay(show));
            }
        }

        /// <summary>
        /// The half-second delay lets the back step finish before NextPage opens show from the
        /// first page; the change is logged both by NextPage and here.
        /// </summary>
        private IEnumerator ClosePagesDelay(GameObject show)
        {
            yield return new WaitForSeconds(.5f);

            NextPage(show, firstPage);
            GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(
                new EventHitBuilder().SetEventCategory("Change Page")
                    .SetEventAction("Show Page: " + show.name + " Close Page: " + firstPage.name));
        }

        /// <summary>
        /// Switches directly without NotebookEvents or CHANGE_PAGE, but records show so
        /// CloseAllPage can later return from it.
        /// </summary>
        public void ChangeGo(GameObject show, GameObject close)
        {
            _openPages.Add(show);
            NGUITools.SetActive(show, true);
            NGUITools.SetActive(close, false);
            GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(
                new EventHitBuilder().SetEventCategory("Change Page")
                    .SetEventAction("Show Page: " + show.name + " Close Page: " + close.name));
        }

        /// <summary>
        /// Hides a page without touching the page list, so CloseAllPage still treats the last
        /// recorded page as open.
        /// </summary>
        public void CloseGo(GameObject close)
        {
            NGUITools.SetActive(close, false);
            GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(
                new EventHitBuilder().SetEventCategory("Change Page")
                    .SetEventAction("close Page: " + close.name));
        }

        /// <summary>
        /// Shows a page without recording it in the page list; the analytics action text uses the
        /// "close Page" label with the shown page's name.
        /// </summary>
        public void ShowGo(GameObject show)
        {
            NGUITools.SetActive(show, true);
            GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(
                new EventHitBuilder().SetEventCategory("Change Page")
                    .SetEventAction("close Page: " + show.name));
        }
    }
}
