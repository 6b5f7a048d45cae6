/*
 * Runs one match between two grids of armies, either online through a realtime server or offline
 * against a local robot. Start picks the mode: online it applies the server's match data and
 * subscribes to end, input, sticker and change-turn messages, while offline it builds both decks
 * from local data and enables the robot. Each turn the player selects an army in Update. The
 * shot's bullets report their start and end through the static counters, and once every started
 * bullet has ended, a delayed coroutine flips the turn, resets the timers and checks for a winner.
 * CheckWinnerDelay ends the match through winAction, which records achievements and, online, sends
 * the result once. The static fields hold turn state that other classes share and that outlives a
 * scene load, so OnEnable and the setup methods reset them.
 */
using HedgehogTeam.EasyTouch;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using TrueSync;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MatchManager : MonoBehaviour
{
    /// <summary>
    /// Instance ids of bullets that have reported starting this turn. Keeping them in a list means
    /// repeated reports from one bullet are counted once.
    /// </summary>
    private static List<int> BULLETS_START_ID = new List<int>();
    /// <summary>
    /// Instance ids of bullets that have reported ending this turn, deduplicated the same way as
    /// the start list.
    /// </summary>
    private static List<int> BULLETS_RESTART_ID = new List<int>();

    [SerializeField]
    private List<Army> opponentArmy = new List<Army>();

    [SerializeField]
    private List<Army> playerArmy = new List<Army>();

    /// <summary>
    /// Number of armies a side must lose before CheckWinnerDelay counts it as beaten. It starts at
    /// 7, and only OnMatchStartedDelay reassigns it, to the player's army count.
    /// </summary>
    private int maxCard = 7;

    /// <summary>
    /// Seconds left in the player's turn. Update counts it down while _decreaseTime is set, and
    /// every turn change restores it to GameConstants.PlayerTime.
    /// </summary>
    private float _remainingTime = GameConstants.PlayerTime;

    /// <summary>
    /// Seconds left in the opponent's turn. It is counted down online while _opponentDecreaseTime
    /// is set, and restored on every turn change and every received input.
    /// </summary>
    private float _opponentRemainingTime = GameConstants.OpponentTime;

    /// <summary>
    /// Start copies this into isOnline, and every choice between server play and robot play in the
    /// class reads it.
    /// </summary>
    public static bool ONLINE = false;

    /// <summary>
    /// Cleared when a point-type army is selected and set when the player's turn begins. While it
    /// is false, a drag in Update does not start a new selection, though a touch start still can.
    /// </summary>
    public static bool CAN_SHOOT = false;

    /// <summary>
    /// True once every bullet that started this turn has also ended. The turn-change coroutines
    /// wait on it before flipping the turn.
    /// </summary>
    public static bool ALLOW_CHANGE_TURN = false;

    /// <summary>
    /// Set only by ChangeTurnFakeDelay and cleared after each turn update. OnTurnDataUpdatedDelay
    /// waits on it before applying a turn that was the opponent's.
    /// </summary>
    public static bool ALLOW_TURN_UPDATE = false;

    /// <summary>
    /// Seconds since the last server step arrived. Update shows a disconnect error each time it
    /// passes 10.
    /// </summary>
    private float _dicsconnectTimeout = 0;

    /// <summary>
    /// Count of distinct bullets that started this turn, compared against BULLET_RESTART.
    /// </summary>
    private static int BULLET_START = 0;

    /// <summary>
    /// Count of distinct bullets that ended this turn.
    /// </summary>
    private static int BULLET_RESTART = 0;

    /// <summary>
    /// Counts turn changes for rage timing. OfflineChangeTurn increments it, and SetGameState
    /// overwrites it with the synced turn number.
    /// </summary>
    public static int CHANGE_TURN_NUMBER = 0;

    [SerializeField]
    private Army _lastArmySelect;

    /// <summary>
    /// Seconds since a point-type army was selected, allowed to grow only to about 2. A touch on
    /// the same army cancels the selection only after 0.5.
    /// </summary>
    private float _cancelTimer = 0f;

    /// <summary>
    /// Turn counter that goes into state snapshots and turn data. OfflineChangeTurn increments it,
    /// and SetGameState replaces it with the synced value.
    /// </summary>
    public static int TURN_NUMBER = 0;

    public static string MATCH_ID;

    [SerializeField]
    private bool isOnline;

    /// <summary>
    /// Whose turn it is from this device's view. Player means the local user may act.
    /// </summary>
    public static PlayerType turn;

    [SerializeField]
    private Grid teamLGrid;

    [SerializeField]
    private Grid teamRGrid;

    [SerializeField]
    private Camera camera;

    /// <summary>
    /// Static so that GetArmy can search it. Every army created for the match, on either side, is
    /// appended here.
    /// </summary>
    [SerializeField]
    private static List<Army> _armies;

    public ColliderManager colliderManager;

    [SerializeField]
    private Area leftArea;

    [SerializeField]
    private Area rightArea;

    public GameObject bot;

    [SerializeField]
    private bool selectArmy = false;

    [SerializeField]
    private GameObject wireLessGo;

    public Color playerColor;

    public Color opponentColor;

    /// <summary>
    /// Offline guard that lets one release start a single turn change. The turn-change coroutines
    /// set it back to 0.
    /// </summary>
    private int releaseCount = 0;

    /// <summary>
    /// While set during the player's turn online, Update counts down _remainingTime and reports it
    /// through changeTime.
    /// </summary>
    private bool _decreaseTime = false;

    private bool _opponentDecreaseTime = false;

    /// <summary>
    /// Set when the server reports the end of the match. Once set, Update stops counting toward the
    /// disconnect error.
    /// </summary>
    private bool _endMatch = false;

    public bool isBot = false;

    public string opponentId;

    public string userId;

    /// <summary>
    /// Turn number of the last change-turn message that was applied. A message carrying the same
    /// number is ignored.
    /// </summary>
    private int lastTurnUpdate = 0;

    /// <summary>
    /// Set by winAction. It stops Update's input handling and makes CheckWinner and OnOpponentLeave
    /// do nothing.
    /// </summary>
    public bool stopGame = false;

    /// <summary>
    /// Online, set when the selected army is released. It blocks new selections in Update until the
    /// player's next turn clears it.
    /// </summary>
    private bool release = false;

    [SerializeField]
    private AudioSource audioSource;

    [SerializeField]
    private AudioClip[] audioClips;

    public static List<Army> Armies
    {
        get
        {
            return _armies;
        }

        set
        {
            _armies = value;
        }
    }

    /// <summary>
    /// Stops the dead opponents from being added to killCount a second time if winAction fires
    /// again.
    /// </summary>
    private int _deadCountListen = 0;

    /// <summary>
    /// Makes winAction send the "end" message at most once for this component.
    /// </summary>
    private int sendEndMatchCount = 0;

    private Server.User user = Server.User.Instance;

    /// <summary>
    /// Stops SendVictoryTandem from raising the win streak more than once per match.
    /// </summary>
    private int _victoryListener = 0;

    [SerializeField]
    private GameObject _endGameGo;

    private int endTurnCounter = 0;

    /// <summary>
    /// Stops TurnEnd from sending a second change_turn message until a received input or a turn
    /// change resets it to 0.
    /// </summary>
    private int turnEndListener = 0;

    /// <summary>
    /// RageTime invokes this with its result each time the property is read.
    /// </summary>
    public System.Action<bool> OnRageTime;

    public UILabel debug;

    private int generateCount = 0;

    [SerializeField]
    private bool playerIsLeft;

    /// <summary>
    /// Set once an input for the current turn has been replayed. OnServerInput ignores further
    /// inputs until a turn change or a sync clears it.
    /// </summary>
    private bool recieveTurn = false;

    /// <summary>
    /// Counts a bullet start once per instance id and then re-evaluates whether the turn may
    /// change. For example, two starts and one end give 1 &gt;= 2, which is false; when the second
    /// bullet ends, 2 &gt;= 2 lets the waiting coroutine proceed.
    /// </summary>
    public static void AddBulletStart(int instanceId)
    {
        if (!BULLETS_START_ID.Contains(instanceId))
        {
            BULLETS_START_ID.Add(instanceId);
            BULLET_START += 1;
        }
        // This runs on every call, duplicate or not, so a repeated report still refreshes
        // ALLOW_CHANGE_TURN.
        CheckTurnEnd();
    }

    /// <summary>
    /// Counts a bullet end once per instance id. A bullet that never reports its end keeps
    /// ALLOW_CHANGE_TURN false and holds every coroutine waiting on it.
    /// </summary>
    public static void AddBulletEnd(int instanceId)
    {
        if (!BULLETS_RESTART_ID.Contains(instanceId))
        {
            BULLETS_RESTART_ID.Add(instanceId);
            BULLET_RESTART += 1;
        }

        CheckTurnEnd();
    }

    /// <summary>
    /// With both counts at zero the comparison would hold. ResetBulletsJob writes false directly
    /// instead, so a fresh turn waits until at least one bullet reports.
    /// </summary>
    private static void CheckTurnEnd()
    {
        ALLOW_CHANGE_TURN = (BULLET_RESTART >= BULLET_START);
    }

    /// <summary>
    /// Every callback starts as a no-op lambda so it can be invoked without a null check. OnEnable
    /// resets them the same way.
    /// </summary>
    public System.Action<RealtimeServerManager.MatchDataStruct> onStart = l => { };

    public System.Action<EndMatchRecieveStruct> onEndMatch = e => { };

    public System.Action<PlayerType> changeTurn = p => { };

    public System.Action<PlayerType> leftTeam = p => { };

    public System.Action<float> changeTime = f => { };

    public System.Action<PlayerType> winAction = p => { };

    public System.Action onGetTurnData = () => { };

    public System.Action StartOffline = () => { };

    /// <summary>
    /// Replaces every callback with a no-op, which drops listeners attached before this enable, and
    /// clears the shared bullet counters so a new match starts with no pending shots.
    /// </summary>
    private void OnEnable()
    {
        user = Server.User.Instance;

        changeTurn = p => { };
        leftTeam = p => { };
        changeTime = f => { };
        winAction = p => { };
        onGetTurnData = () => { };
        StartOffline = () => { };

        _endMatch = false;
        onEndMatch = e => { };
        onStart = l => { };

        ResetBulletsJob();
    }

    public void DeactiveOkBtn()
    {
        NGUITools.SetActive(_endGameGo, false);
    }

    private void Start()
    {
        // Shows the end-of-game object; DeactiveOkBtn hides it again when the achievement send
        // action runs.
        NGUITools.SetActive(_endGameGo, true);

        AchievementKeys.Instance.SetAchievementJobZero();

        _deadCountListen = 0;
        sendEndMatchCount = 0;

        AchievementKeys.Instance.OnSendAction = DeactiveOkBtn;
        // Shooting is allowed from the start in both modes. OnMatchStartedDelay sets it again
        // online after its delay.
        CAN_SHOOT = true;

        isOnline = ONLINE;

        if (ONLINE)
        {
            // Records in PlayerPrefs under "onMatch" that an online match is running.
            PlayerPrefs.SetInt("onMatch", 1);
            OnMatchStarted(RealtimeServerManager.Instance.MatchData);
            // Subscribes four handlers in order: match end, opponent input, sticker and change
            // turn. The end and change-turn payloads arrive as objects and are deserialized from
            // their string form.
            RealtimeServerManager.Instance.OnJoinMatch(onEnd => 
            {
                OnMatchEnd(JsonConvert.DeserializeObject<EndMatchRecieveStruct>(onEnd.ToString()));
            }, OnServerInput, OnSticker, onChangeTurn => 
            {
                ScaleDownArmies(turn);
                OnTurnDataUpdated(JsonConvert.DeserializeObject<MatchTurnData>(onChangeTurn.ToString()));
            });
        }
        else
        {
            // Offline, both decks come from local data and the robot plays at a fixed level of 3.
            SetDeckOffline();
            bot.SetActive(true);
            bot.GetComponent<RobotManager>().level = 3;
        }

        // Every bomb destruction triggers a winner check.
        Bomb.BombDestroy = CheckWinner;
        // Runs for any result. Sound and achievement reports can repeat if it fires again, but the
        // kill tally and the "end" message each happen only on the first call.
        winAction += p => {
            stopGame = true;
            // The OK button comes back only after the achievement job reports that it has ended.
            AchievementKeys.Instance.OnAchievementJobEnd = () => { NGUITools.SetActive(_endGameGo, true); };
            EndMatchData endMatch = new EndMatchData()
            {
                match_id = RealtimeServerManager.Instance.MatchData.match_id
            };

            // The result picks the clip: index 2 for a loss, 0 for a win and 1 for a draw.
            switch (p)
            {
                // On a loss the player is recorded as loser, and online the win streak is reset to
                // 0 and reported.
                case PlayerType.Opponent:
                    endMatch.looser = userId;
                    PlaySound(audioClips[2]);
                    if (ONLINE)
                    {
                        try
                        {
                            CounterManager.Instance.victoryTandemCount = 0;

                            if (Server.UserAchievement.FindAchievement("victory3").value > 0)
                            {
                                AchievementKeys.Instance.AddAchievement("victory3", CounterManager.Instance.victoryTandemCount);
                            }
                            else
                            {
                                AchievementKeys.Instance.AddAchievement("victory3", CounterManager.Instance.victoryTandemCount);
                            }
                        }
                        catch (Exception e)
                        {
                            print(e);
                        }
                    }
                    break;
                // On a win the player is recorded as winner, and online the total win count rises
                // by one before each victory achievement is reported.
                case PlayerType.Player:
                    endMatch.winner = userId;
                    PlaySound(audioClips[0]);

                    if (ONLINE)
                    {
                        try
                        {
                            CounterManager.Instance.victoryCount++;

                            SendVictoryTandem();
                            SendVictory("victory50", 50);
                            SendVictory("victory100", 100);
                            SendVictory("victory500", 500);
                            SendVictoryMode("victoryFirstBlood", "BeginersMode");

                            SendVictoryMode("victoryDuel", "DuelMode");
                            SendVictoryMode("victoryHurtLocker", "HurtLocker");
                            SendVictoryMode("victoryDance", "Dance");
                            SendVictoryMode("victoryBrave", "Brave");
                            SendVictoryMode("victoryDieHard", "DieHard");
                            SendVictoryMode("victorySaw", "Saw");
                            SendVictoryMode("victoryGreatWar", "GreatWar");
                            SendVictoryMode("victoryStar", "StarsMore");

                            SendVictoryWithoutVehicle();
                            SendVictoryWithoutHuman();

                            SendVictoryTrench();
                        }
                        catch (Exception e)
                        {
                            print(e);
                        }
                    }
                    break;
                // On a draw only the flag and the sound change; no achievements are sent here.
                case PlayerType.Other:
                    endMatch.is_draw = true;
                    PlaySound(audioClips[1]);
                    break;
                default:
                    break;
            }

            // Kill-type counters are reported on every online result, whether win, loss or draw.
            if (ONLINE)
            {
                try
                {
                    SendKill("killRpg20", CounterManager.Instance.rpgKillCount);
                    SendKill("kill20HumanbySniper", CounterManager.Instance.sniperKillCount);
                    SendKill("destroy50ByGrenade", CounterManager.Instance.grenadeKillCount);
                    SendKill("alive160ampool", CounterManager.Instance.doctorAliveCount);
                    SendKill("engin400Vehicle", CounterManager.Instance.enginFixCount);
                    SendKill("victory250", CounterManager.Instance.headShotCount);
                }
                catch (Exception e)
                {
                    print(e);
                }
            }

            if (ONLINE)
            {
                try
                {
                    // Only the first result counts dead opponents into killCount. Dead here means
                    // the Dead flag, without the efficiency test that CheckWinnerDelay uses.
                    if (_deadCountListen == 0)
                    {
                        _deadCountListen++;
                        foreach (var item in opponentArmy)
                        {
                            if (item.Dead)
                            {
                                CounterManager.Instance.killCount++;
                            }
                        }

                        SendDeadCount("kill50", 50);
                        SendDeadCount("kill1000", 1000);
                    }
                }
                catch (Exception e)
                {
                    print(e);
                }
            }

            // The result reaches the server once even when several checks call winAction.
            if (sendEndMatchCount == 0 && ONLINE)
            {
                sendEndMatchCount++;
                RealtimeServerManager.Instance.Send("end", endMatch);
            }

        };

        // Army raises this when it shows an online shot.
        Army.OnShowOnline = () =>
        {
            ScaleDownArmies(turn);
        };

        // Releasing a selected army online stops the player's clock and marks the release, so
        // nothing else can be selected this turn.
        Army.ReleaseSelect = () =>
        {
            _lastArmySelect = null;
            if (ONLINE)
            {
                _decreaseTime = false;
                release = true;
                selectArmy = false;
            }
        };
        // Offline, only the first release during the player's turn schedules a turn change.
        // releaseCount blocks further releases until ChangeTurnDelay sets it back to 0.
        Helper.Release = () =>
        {
            _lastArmySelect = null;

            if (ONLINE)
            {
                _decreaseTime = false;
                release = true;
                selectArmy = false;
            }
            else
            {
                if (releaseCount == 0 && turn == PlayerType.Player)
                {
                    releaseCount++;
                    StartCoroutine(ChangeTurnDelay());
                }
            }
        };

        // Logs one analytics event per match start, carrying the online flag.
        GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(new EventHitBuilder()
                                 .SetEventCategory("Start Match")
                                 .SetEventAction("Match Props: Online mode: " + ONLINE.ToString()));
    }

    /// <summary>
    /// Sends this device's view of the end of the turn once. turnEndListener stays at 1 until an
    /// input, a sync or a turn change resets it.
    /// </summary>
    private void TurnEnd(bool timeOut, MatchTurnData turnData = null)
    {
        if (turnEndListener == 0)
        {
            MatchTurnData matchTurnData = newMatchTurnData(timeOut);
            RealtimeServerManager.Instance.Send("change_turn", matchTurnData);
            turnEndListener++;
        }
    }

    /// <summary>
    /// Grants a mode victory once: it skips when the achievement already has a value or when the
    /// current match name differs from the given mode name.
    /// </summary>
    private void SendVictoryMode(string achievementName, string eventName)
    {
        if (Server.UserAchievement.FindAchievement(achievementName).value != 0)
        {
            return;
        }

        if (eventName != GlobalManager.Instance.matchName)
        {
            return;
        }

        AchievementKeys.Instance.AddAchievement(achievementName, 1);
    }

    /// <summary>
    /// Each frame this advances the disconnect and turn timers, handles drag feedback and
    /// cancelling for the current selection, and then starts a new selection if none is active.
    /// </summary>
    private void Update()
    {
        if (ONLINE && !_endMatch)
        {
            // OnStep resets this counter on every server message. After 10 seconds of silence the
            // error shows and the counter restarts, so the error repeats every 10 seconds.
            _dicsconnectTimeout += Time.deltaTime;
            if (_dicsconnectTimeout > 10f)
            {
                DialogBox.Instance.ShowError(Localization.Get("disconnectClient"));
                _dicsconnectTimeout = 0;
            }
        }

        // Read before the stopGame check so that every branch below uses the same frame's gesture.
        Gesture gesture = EasyTouch.current;

        if (stopGame)
        {
            return;
        }

        if (ONLINE)
        {
            // changeTime receives the value before this frame's decrement. Counting stops at or
            // below zero, and that alone does not end the turn.
            if (turn == PlayerType.Player && _decreaseTime)
            {
                changeTime(_remainingTime);
                _remainingTime -= Time.deltaTime;

                if (_remainingTime <= 0f)
                {
                    _decreaseTime = false;
                }
            }
            else if (turn == PlayerType.Opponent && _opponentDecreaseTime)
            {
                if (!ONLINE)
                {
                    changeTime(_remainingTime);
                }
                _opponentRemainingTime -= Time.deltaTime;

                if (_opponentRemainingTime <= 0f)
                {
                    _opponentDecreaseTime = false;
                }
            }
        }

        // While the user holds or drags a draggable army, the helper stays visible only when the
        // pointer is away from the army.
        if (gesture.type == EasyTouch.EvtType.On_Drag || gesture.type == EasyTouch.EvtType.On_LongTap || gesture.type == EasyTouch.EvtType.On_DragStart || gesture.type == EasyTouch.EvtType.On_TouchDown)
        {
            if (_lastArmySelect != null)
            {
                DragType dragType = _lastArmySelect.DragType;
                if (dragType == DragType.DRAGABLE)
                {
                    Vector3 mouserPosition = Input.mousePosition;
                    // Projects the pointer to the plane at this object's depth from the main
                    // camera and measures the 2D distance to the army. At 0.05 units the shot is
                    // cancelled; at 0.1 the helper is shown.
                    float distance = Vector2.Distance(Camera.main.ScreenToWorldPoint(new Vector3(mouserPosition.x, mouserPosition.y, transform.position.z - Camera.main.transform.position.z)), _lastArmySelect.transform.position);

                    if (distance > 0.07f)
                    {
                        _lastArmySelect.ShowHelper();
                        ScaleDownArmies(turn);
                    }
                    else
                    {
                        _lastArmySelect.Cancel();
                        ScaleUpArmies(turn);
                    }
                }
            }
        }
        else if (gesture.type == EasyTouch.EvtType.On_TouchUp)
        {
            if (_lastArmySelect != null)
            {
                if (_lastArmySelect.DragType == DragType.DRAGABLE)
                {
                    _lastArmySelect = null;
                    selectArmy = false;
                }
            }
        }

        // Capping the timer keeps it from growing without bound while nothing is selected.
        if (_cancelTimer < 2f)
        {
            _cancelTimer += Time.deltaTime;
        }

        // A point-type selection is cancelled by touching the same army again, but only when more
        // than 0.5 seconds have passed since it was selected.
        if (_cancelTimer > 0.5f && gesture.type == EasyTouch.EvtType.On_TouchDown)
        {
            if (_lastArmySelect != null)
            {
                DragType dragType = _lastArmySelect.DragType;
                if (dragType == DragType.POINT)
                {
                    RaycastHit hit;
                    if (Physics.Raycast(camera.ScreenPointToRay(Input.mousePosition), out hit))
                    {
                        Army armySelectCancel = hit.collider.GetComponent<Army>();
                        if (armySelectCancel == _lastArmySelect)
                        {
                            _lastArmySelect.Cancel();
                            ScaleUpArmies(turn);
                            _lastArmySelect = null;
                            selectArmy = false;
                            _cancelTimer = 0f;
                        }

                    }
                }
            }
        }

        // Only one army can be selected at a time; the rest of Update only starts a new selection.
        if (selectArmy)
        {
            return;
        }

        // A selection starts on touch start, or on drag while shooting is allowed. The selected
        // army must be the user's own, alive, not a trench, and it must be the player's turn.
        if (gesture.type == EasyTouch.EvtType.On_TouchStart || (gesture.type == EasyTouch.EvtType.On_Drag && CAN_SHOOT))
        {
            RaycastHit hit;
            if (Physics.Raycast(camera.ScreenPointToRay(Input.mousePosition), out hit))
            {
                if (ONLINE)
                {
                    // Online, once the selected army has been released, nothing is selectable
                    // until the next player turn clears release.
                    if (release)
                    {
                        return;
                    }

                    Army army = hit.collider.GetComponent<Army>();
                    if (army && turn == PlayerType.Player && army.PlayerType == PlayerType.Player && !army.Dead && army.ArmyClass != ArmyClass.TRENCH)
                    {
                        ScaleDownArmies(turn);
                        selectArmy = true;
                        _lastArmySelect = army;
                        // Draggable armies show their helper at once. Point armies select
                        // immediately, reset the cancel timer and block drag-started selections
                        // until the next turn.
                        switch (army.DragType)
                        {
                            case DragType.OTHER:
                                break;
                            case DragType.DRAGABLE:
                                army.ShowHelper();
                                break;
                            case DragType.POINT:
                                _cancelTimer = 0f;
                                army.Select();
                                CAN_SHOOT = false;
                                break;
                            default:
                                break;
                        }
                    }
                }
                else
                {
                    // The offline branch applies the same selection rules without the release
                    // check.
                    Army army = hit.collider.GetComponent<Army>();
                    if (army && turn == PlayerType.Player && army.PlayerType == PlayerType.Player && !army.Dead && army.ArmyClass != ArmyClass.TRENCH)
                    {
                        ScaleDownArmies(turn);
                        selectArmy = true;
                        _lastArmySelect = army;
                        switch (army.DragType)
                        {
                            case DragType.OTHER:
                                break;
                            case DragType.DRAGABLE:
                                army.ShowHelper();
                                break;
                            case DragType.POINT:
                                _cancelTimer = 0f;
                                army.Select();
                                CAN_SHOOT = false;
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
        }
    }

    private void ScaleUpArmies(PlayerType playerType)
    {
    }

    private void ScaleDownArmies(PlayerType playerType)
    {
    }

    /// <summary>
    /// Helper.Release is static, so it is replaced with a no-op to stop it reaching this destroyed
    /// component.
    /// </summary>
    private void OnDestroy()
    {
        Helper.Release = () => { };
    }

    /// <summary>
    /// Raises the win streak by one per match and reports the new streak to the victory3
    /// achievement.
    /// </summary>
    private void SendVictoryTandem()
    {
        if (_victoryListener == 0)
        {
            _victoryListener++;
            CounterManager.Instance.victoryTandemCount++;

            if (Server.UserAchievement.FindAchievement("victory3").value > 0)
            {
                AchievementKeys.Instance.AddAchievement("victory3", CounterManager.Instance.victoryTandemCount);
            }
            else
            {
                AchievementKeys.Instance.AddAchievement("victory3", CounterManager.Instance.victoryTandemCount);
            }
        }
    }

    /// <summary>
    /// Reports count to the achievement key, whether or not it already holds progress.
    /// </summary>
    private void SendKill(string key, int count)
    {
        if (Server.UserAchievement.FindAchievement(key).value > 0)
        {
            AchievementKeys.Instance.AddAchievement(key, count);
        }
        else
        {
            AchievementKeys.Instance.AddAchievement(key, count);
        }
    }

    /// <summary>
    /// Reports the running victory total to the key whenever it is positive. A total of 0 sends
    /// nothing.
    /// </summary>
    private void SendVictory(string key, int maxCount)
    {
        if (Server.UserAchievement.FindAchievement(key).value > 0)
        {
            if (CounterManager.Instance.victoryCount > 0)
            {
                AchievementKeys.Instance.AddAchievement(key, CounterManager.Instance.victoryCount);
            }
        }
        else
        {
            if (CounterManager.Instance.victoryCount > 0)
            {
                AchievementKeys.Instance.AddAchievement(key, CounterManager.Instance.victoryCount);
            }
        }
    }


    /// <summary>
    /// Grants the achievement once, when the player's army held no vehicle and the achievement is
    /// still 0.
    /// </summary>
    private void SendVictoryWithoutVehicle()
    {
        if (WithoutVehicle)
        {
            if (Server.UserAchievement.FindAchievement("victory1withoutVehicle").value == 0)
            {
                AchievementKeys.Instance.AddAchievement("victory1withoutVehicle", 1);
            }
        }
    }

    /// <summary>
    /// Grants the achievement once, when the player's army held no human and the achievement is
    /// still 0.
    /// </summary>
    private void SendVictoryWithoutHuman()
    {
        if (WithoutHuman)
        {
            if (Server.UserAchievement.FindAchievement("victory1whitoutHuman").value == 0)
            {
                AchievementKeys.Instance.AddAchievement("victory1whitoutHuman", 1);
            }
        }
    }

    /// <summary>
    /// Grants the trench achievement once, when the player's army contained a trench.
    /// </summary>
    private void SendVictoryTrench()
    {
        if (HasTrench)
        {
            if (Server.UserAchievement.FindAchievement("victoryTrench").value == 0)
            {
                AchievementKeys.Instance.AddAchievement("victoryTrench", 1);
            }
        }
    }

    /// <summary>
    /// True when no player army is a vehicle, which includes an empty army list.
    /// </summary>
    private bool WithoutVehicle
    {
        get
        {
            foreach (var item in playerArmy)
            {
                if (item.ArmyType == ArmyType.VEHICLE)
                {
                    return false;
                }
            }

            return true;
        }
    }

    /// <summary>
    /// True when no player army is a human, which includes an empty army list.
    /// </summary>
    private bool WithoutHuman
    {
        get
        {
            foreach (var item in playerArmy)
            {
                if (item.ArmyType == ArmyType.HUMAN)
                {
                    return false;
                }
            }

            return true;
        }
    }

    /// <summary>
    /// True as soon as one player army is a trench; false for an empty list.
    /// </summary>
    private bool HasTrench
    {
        get
        {
            foreach (var item in playerArmy)
            {
                if (item.ArmyClass == ArmyClass.TRENCH)
                {
                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Reports killCount capped at maxCount. For example, with 73 kills, kill50 receives 50 and
    /// kill1000 receives 73.
    /// </summary>
    private void SendDeadCount(string key, int maxCount)
    {
        if (Server.UserAchievement.FindAchievement(key).value > 0)
        {
            if (CounterManager.Instance.killCount > 0)
            {
                AchievementKeys.Instance.AddAchievement(key, Mathf.Min(CounterManager.Instance.killCount, maxCount));
            }
        }
        else
        {
            if (CounterManager.Instance.killCount > 0)
            {
                AchievementKeys.Instance.AddAchievement(key, Mathf.Min(CounterManager.Instance.killCount, maxCount));
            }
        }
    }

    /// <summary>
    /// Returns the SHA-256 of the UTF-8 text as 64 lowercase hex characters, two per byte.
    /// </summary>
    private static string ComputeSha256Hash(string rawData)
    {
        using (SHA256 sha256Hash = SHA256.Create())
        {
            byte[] bytes = sha256Hash.ComputeHash(Encoding.UTF8.GetBytes(rawData));
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < bytes.Length; i++)
            {
                builder.Append(bytes[i].ToString("x2"));
            }
            return builder.ToString();
        }
    }

    /// <summary>
    /// Collects each army's data in grid order, left grid first and then right. Each grid child's
    /// first child holds the Army. The turn number is written onto the first entry only. With both
    /// grids empty, indexing that first entry throws.
    /// </summary>
    public List<ArmyData> GetGameState
    {
        get
        {
            List<ArmyData> arrayData = new List<ArmyData>();
            for (int i = 0; i < teamLGrid.transform.childCount; i++)
            {
                arrayData.Add(teamLGrid.transform.GetChild(i).GetChild(0).GetComponent<Army>().GetData);
            }

            for (int i = 0; i < teamRGrid.transform.childCount; i++)
            {
                arrayData.Add(teamRGrid.transform.GetChild(i).GetChild(0).GetComponent<Army>().GetData);
            }
            arrayData[0].turn = TURN_NUMBER;
            return arrayData;
        }
    }

    /// <summary>
    /// Hashes the JSON form of the state. Two devices produce the same hash only when their army
    /// data and order match exactly.
    /// </summary>
    public string GetGameStateHash
    {
        get
        {
            return ComputeSha256Hash(JsonConvert.SerializeObject(GetGameState));
        }
    }

    /// <summary>
    /// Replaces the single clip on the source and restarts playback, cutting off any sound still
    /// playing.
    /// </summary>
    public void PlaySound(AudioClip clip)
    {
        audioSource.clip = clip;
        audioSource.Play();
    }

    /// <summary>
    /// True on every third turn change from 3 onward, and the result is pushed to OnRageTime each
    /// time. For example, 3 and 6 give true, while 0, 1, 4 and 5 give false.
    /// </summary>
    private bool RageTime
    {
        get
        {
            if (CHANGE_TURN_NUMBER > 1)
            {
                if (CHANGE_TURN_NUMBER % 3 == 0)
                {
                    OnRageTime(true);
                    return true;
                }
                else
                {
                    OnRageTime(false);
                    return false;
                }
            }
            else
            {
                OnRageTime(false);
                return false;
            }
        }
    }

    /// <summary>
    /// Message shape pairing a type name with health data.
    /// </summary>
    public struct GameStateStruct
    {
        public string type;
        public object healthData;
    }

    /// <summary>
    /// Full-state snapshot sent for synchronization: the turn number, whose turn it was and every
    /// army's data in GetGameState order.
    /// </summary>
    public struct GameSyncStruct
    {
        public int turnNumber;
        public PlayerType playerType;
        public List<ArmyData> armiesData;
    }

    /// <summary>
    /// One server step: its turn number, the last input of that turn, a type name, health data and
    /// the device a request targets.
    /// </summary>
    public struct MatchStep
    {
        public int turn;
        public RealtimeServerManager.MessageStruct lastTurnInput;
        public string type;
        public RealtimeServerManager.MessageStruct healthData;
        public string targetUserDeviceId;
    }

    /// <summary>
    /// Resets the per-match flags, announces the start and then runs the delayed setup. The step
    /// handler it installs drives sync and turn replay for the rest of the match.
    /// </summary>
    public void OnMatchStarted(RealtimeServerManager.MatchDataStruct matchData)
    {
        stopGame = false;
        lastTurnUpdate = 0;
        MATCH_ID = matchData.match_id;
        onStart(matchData);

        StartCoroutine(OnMatchStartedDelay(matchData));

        // Every step counts as proof that the connection is alive and resets the disconnect timer.
        RealtimeServerManager.Instance.OnStep = data =>
        {
            _dicsconnectTimeout = 0;

            MatchStep matchStep = Newtonsoft.Json.JsonConvert.DeserializeObject<MatchStep>(data);

            // A health request aimed at this device is answered with a full state snapshot.
            if (matchStep.type == "HealthUpdateRequest" && matchStep.targetUserDeviceId == SystemInfo.deviceUniqueIdentifier)
            {
                SendGameState();
            }

            // A health update is applied only when it came from another device, so this device
            // does not overwrite its own state with its own snapshot.
            if (matchStep.type == "HealthUpdate")
            {
                GameSyncStruct healthInputData = JsonConvert.DeserializeObject<GameSyncStruct>(matchStep.healthData.data.ToString());
                if (matchStep.healthData.userDeviceId != SystemInfo.deviceUniqueIdentifier)
                {
                    SetGameState(healthInputData);
                }
            }

            // Only a step with a turn newer than the last one handled advances play. If it carries
            // an input action, that input is replayed; if it carries no input, the turn changes
            // locally.
            if (matchStep.turn > lastTurnInput)
            {
                recieveTurn = false;

                lastTurnInput = matchStep.turn;

                if (matchStep.lastTurnInput != null)
                {
                    if (matchStep.lastTurnInput.action == "input")
                    {
                        OnServerInput(matchStep.lastTurnInput.data.ToString());
                    }
                }
                else
                {
                    OfflineChangeTurn();
                }
            }
        };
    }

    /// <summary>
    /// Sends the full state with the current turn and turn number so that another device can
    /// overwrite its own state.
    /// </summary>
    private void SendGameState()
    {
        GameSyncStruct gameSyncStruct = new GameSyncStruct();
        gameSyncStruct.armiesData = GetGameState;
        gameSyncStruct.playerType = turn;
        gameSyncStruct.turnNumber = TURN_NUMBER;

        RealtimeServerManager.Instance.Send("synchealth", gameSyncStruct);
    }

    /// <summary>
    /// Builds both grids from the match data, waits 3.5 seconds, then starts the first turn. The
    /// compelete counter lets the body run once per component.
    /// </summary>
    private IEnumerator OnMatchStartedDelay(RealtimeServerManager.MatchDataStruct matchData)
    {
        if (compelete < 1)
        {
            onGetTurnData();
            _armies = new List<Army>();

            PlayerType left = PlayerType.Player;
            PlayerType right = PlayerType.Opponent;

            // Decides from the server position which grid is the player's, and enables the robot
            // when the rival is one.
            ChangeType(ref left, ref right);

            // Tournament modes replace every card in both decks with one fixed card chosen by ID,
            // so both sides field the same unit type.
            if (GlobalManager.Instance.matchName == "tour")
            {
                if (Server.User.Instance.tour.tour.mode == "SoldierTournoment")
                {
                    var card = MainMenuUI.MainManager.CARDS.Find(t => t.ID == 1);
                    for (int i = 0; i < matchData.self.cards.Count; i++)
                    {
                        matchData.self.cards[i].card = card;
                    }

                    for (int i = 0; i < matchData.rival.deck.cards.Count; i++)
                    {
                        matchData.rival.deck.cards[i].card = card;
                    }
                }

                if (Server.User.Instance.tour.tour.mode == "HellicopterTournoment")
                {
                    var card = MainMenuUI.MainManager.CARDS.Find(t => t.ID == 3);
                    for (int i = 0; i < matchData.self.cards.Count; i++)
                    {
                        matchData.self.cards[i].card = card;
                    }

                    for (int i = 0; i < matchData.rival.deck.cards.Count; i++)
                    {
                        matchData.rival.deck.cards[i].card = card;
                    }
                }

                if (Server.User.Instance.tour.tour.mode == "DoubleTankTournoment")
                {
                    var card = MainMenuUI.MainManager.CARDS.Find(t => t.ID == 10);
                    for (int i = 0; i < matchData.self.cards.Count; i++)
                    {
                        matchData.self.cards[i].card = card;
                    }

                    for (int i = 0; i < matchData.rival.deck.cards.Count; i++)
                    {
                        matchData.rival.deck.cards[i].card = card;
                    }
                }

                if (Server.User.Instance.tour.tour.mode == "JetTournoment")
                {
                    var card = MainMenuUI.MainManager.CARDS.Find(t => t.ID == 5);
                    for (int i = 0; i < matchData.self.cards.Count; i++)
                    {
                        matchData.self.cards[i].card = card;
                    }

                    for (int i = 0; i < matchData.rival.deck.cards.Count; i++)
                    {
                        matchData.rival.deck.cards[i].card = card;
                    }
                }

                if (Server.User.Instance.tour.tour.mode == "MachingunTournoment")
                {
                    var card = MainMenuUI.MainManager.CARDS.Find(t => t.ID == 4);
                    for (int i = 0; i < matchData.self.cards.Count; i++)
                    {
                        matchData.self.cards[i].card = card;
                    }

                    for (int i = 0; i < matchData.rival.deck.cards.Count; i++)
                    {
                        matchData.rival.deck.cards[i].card = card;
                    }
                }
            }


            // The left grid is built first, which is the order GetGameState and SetGameState rely
            // on.
            AddCards(matchData, teamLGrid.gameObject, left);
            AddCards(matchData, teamRGrid.gameObject, right);

            if (GlobalManager.Instance.matchName == "tour")
            {
                for (int i = 0; i < teamLGrid.transform.childCount; i++)
                {
                    teamLGrid.transform.GetChild(i).GetChild(0).GetComponent<Army>().ChangeDegree(5);
                }

                for (int i = 0; i < teamRGrid.transform.childCount; i++)
                {
                    teamRGrid.transform.GetChild(i).GetChild(0).GetComponent<Army>().ChangeDegree(5);
                }
            }

            // The win check compares dead counts with this, so both sides are assumed to have as
            // many armies as the player.
            maxCard = playerArmy.Count;

            // Flip runs after the cards are added so that the new right-grid children are
            // mirrored. Colliders are updated after placement.
            Responsive();
            Flip();
            colliderManager.UpdateColliders();

            // The left position always moves first.
            turn = matchData.position == "left" ? PlayerType.Player : PlayerType.Opponent;

            // Counters and clocks are reset only after the wait, so nothing counted during the
            // wait carries into turn one.
            yield return new WaitForSeconds(3.5f);

            TURN_NUMBER = 0;
            lastTurnInput = 0;
            CHANGE_TURN_NUMBER = 0;

            if (matchData.position == "left")
            {
                _decreaseTime = true;
                _opponentDecreaseTime = false;
                release = false;
                CAN_SHOOT = true;
            }
            else
            {
                _decreaseTime = false;
                _opponentDecreaseTime = true;
                CAN_SHOOT = true;
            }

            changeTurn(turn);

            compelete++;

            // The area sides follow the side setting, not the server position.
            if (MainMenuUI.SettingManager.PlayerSide == 0)
            {
                leftArea.PlayerType = PlayerType.Player;
                rightArea.PlayerType = PlayerType.Opponent;
            }
            else
            {
                rightArea.PlayerType = PlayerType.Player;
                leftArea.PlayerType = PlayerType.Opponent;
            }

            // The engineer check is delayed a little so that the armies can finish setting up
            // first.
            StartCoroutine(CheckEnginDelay());

            ChangeSoundValume();
        }
    }

    /// <summary>
    /// During the player's own turn the wireless indicator is shown until the turn changes, then
    /// the input goes to the server.
    /// </summary>
    public void SendData(object data)
    {
        if (turn == PlayerType.Player)
        {
            NGUITools.SetActive(wireLessGo, true);
        }
        RealtimeServerManager.Instance.Send("input", data);
    }

    public void OnGetTurnData(MatchTurnData matchTurnData)
    {
    }

    /// <summary>
    /// After 0.1 seconds each side's engineers run if all of that side's vehicles are dead.
    /// </summary>
    private IEnumerator CheckEnginDelay()
    {
        yield return new WaitForSeconds(0.1f);

        CheckEngin(playerArmy);
        CheckEngin(opponentArmy);
    }

    /// <summary>
    /// Builds the player's grid from the user's grids and the opponent's from a stored deck, then
    /// starts with the player's turn.
    /// </summary>
    public void SetDeckOffline()
    {
        _armies = new List<Army>();

        AddDeckOffline(teamLGrid.gameObject, PlayerType.Player, user.grids);

        // The first offline match stores the user's own grids as the opponent deck.
        if (!PlayerPrefs.HasKey("deck"))
        {
            PlayerPrefs.SetString("deck", JsonConvert.SerializeObject(user.grids));
        }

        var deck = JsonConvert.DeserializeObject<List<Server.Deck>>(PlayerPrefs.GetString("deck"));

        // When the stored deck fails the strategy check, it is replaced with the user's current
        // grids and saved again.
        if (!StrategyManager.CheckDeckAndUserCard(deck))
        {
            deck = user.grids;
            PlayerPrefs.SetString("deck", JsonConvert.SerializeObject(deck));
        }

        AddDeckOffline(teamRGrid.gameObject, PlayerType.Opponent, deck);

        turn = PlayerType.Player;
        Responsive();
        Flip();
        colliderManager.UpdateColliders();

        TURN_NUMBER = 0;
        CHANGE_TURN_NUMBER = 0;

        changeTurn(turn);

        StartCoroutine(CheckEnginDelay());

        StartOffline();

        ChangeSoundValume();

        ScaleUpArmies(turn);
    }

    /// <summary>
    /// Returns the first owned card with the given ID, or null when none matches.
    /// </summary>
    private Server.UserCard GetArmyFromDeck(uint userCardId)
    {
        return (from c in user.cards where c.ID == userCardId select c).FirstOrDefault();
    }

    /// <summary>
    /// For each grid entry this creates the army prefab, binds it to the owned card, snaps it to
    /// the entry's cell, colors it by side and arms its bullets.
    /// </summary>
    public void AddDeckOffline(GameObject parent, PlayerType type, List<Server.Deck> grids)
    {
        if (MainMenuUI.SettingManager.PlayerSide == 0)
        {
            leftArea.PlayerType = PlayerType.Player;
            rightArea.PlayerType = PlayerType.Opponent;
        }
        else
        {
            rightArea.PlayerType = PlayerType.Player;
            leftArea.PlayerType = PlayerType.Opponent;
        }

        for (int i = 0; i < grids.Count; i++)
        {
            GameObject armyGo = NGUITools.AddChild(parent, Prefabs.GetArmy(grids[i].CardName));
            Server.UserCard userCard = GetArmyFromDeck(grids[i].user_card_id);
            Army army = armyGo.transform.GetChild(0).GetComponent<Army>();
            _armies.Add(army);
            army.Set(userCard, type);
            armyGo.GetComponent<Snap>().SnapTo(grids[i].x, grids[i].y);

            // With no stored color, blue is stored as the default before parsing.
            if (!PlayerPrefs.HasKey("Color"))
            {
                PlayerPrefs.SetString("Color", Color.blue.ToString());
            }

            opponentColor = GameConstants.RedColor;

            Color darkGreen = new Color(0, 0.3f, 0);

            playerColor = ColorParse.Parse(PlayerPrefs.GetString("Color"));

            // Black and dark green are shown as blue, and pure red becomes GameConstants.RedColor.
            if (playerColor == Color.black)
            {
                playerColor = Color.blue;
            }
            else if (playerColor == darkGreen)
            {
                playerColor = Color.blue;
            }
            else if (playerColor == Color.red)
            {
                playerColor = GameConstants.RedColor;
            }

            // The opponent gets whichever of blue and GameConstants.RedColor the player does not
            // use. For example, a stored red gives the player RedColor and the opponent blue.
            if (playerColor == Color.blue)
            {
                opponentColor = GameConstants.RedColor;
            }
            else if (playerColor == GameConstants.RedColor)
            {
                opponentColor = Color.blue;
            }
            else if (playerColor == Color.black)
            {
                opponentColor = GameConstants.RedColor;
            }
            else if(playerColor == darkGreen)
            {
                opponentColor = GameConstants.RedColor;
            }

            if (type != PlayerType.Player)
            {
                opponentArmy.Add(army);
                army.ChangeColor(opponentColor);
            }
            else
            {
                playerArmy.Add(army);
                army.ChangeColor(playerColor);
            }

            // Each bullet learns its owner's side, damage and name; empty bullet slots are
            // skipped.
            if (army.bullets.Length != 0)
            {
                foreach (var item in army.bullets)
                {
                    if (item == null)
                    {
                        continue;
                    }
                    item.Set(army.PlayerType, army.Damage, army.armyName);
                }
            }
        }
    }

    /// <summary>
    /// Returns the user's cards in the order of the given IDs, adding every owned card that matches
    /// each ID.
    /// </summary>
    public List<Server.UserCard> deckCards(List<uint> cardsId)
    {
        List<Server.UserCard> cards = new List<Server.UserCard>();
        foreach (var cardId in cardsId)
        {
            foreach (var item in user.cards)
            {
                if (item.ID == cardId)
                {
                    cards.Add(item);
                }
            }
        }

        return cards;
    }

    /// <summary>
    /// Enables both grids so that their children can be placed and flipped.
    /// </summary>
    private void Responsive()
    {
        teamLGrid.gameObject.SetActive(true);
        teamRGrid.gameObject.SetActive(true);
    }

    /// <summary>
    /// Turns the right grid to face left and mirrors each child's x about the grid's x, then lets
    /// every army flip itself.
    /// </summary>
    private void Flip()
    {
        teamRGrid.GetComponent<TSTransform>().rotation = TSQuaternion.Euler(0, 180, 0);

        TSTransform[] tsTransforms = teamRGrid.transform.GetComponentsInChildren<TSTransform>(true);

        // Index 0 is skipped because GetComponentsInChildren returns the grid's own transform
        // first.
        for (int i = 1; i < tsTransforms.Length; i++)
        {
            // Mirrors about the grid center. For example, with the grid at x 2 and a child at 3.5,
            // the offset is 1.5 and the child moves to 0.5.
            FP offsetX = tsTransforms[i].position.x - teamRGrid.trans.position.x;
            tsTransforms[i].position = new TSVector(teamRGrid.trans.position.x - offsetX, tsTransforms[i].position.y, tsTransforms[i].position.z);
        }

        for (int j = 0; j < teamRGrid.transform.childCount; j++)
        {
            teamRGrid.transform.GetChild(j).GetChild(0).GetComponent<Army>().Flip();
        }
    }

    /// <summary>
    /// Returns the card whose ID matches the deck entry, or null when none does.
    /// </summary>
    private Server.UserCard MyUserCard(Server.Deck deck, List<Server.UserCard> cards)
    {
        for (int i = 0; i < cards.Count; i++)
        {
            if (deck.user_card_id == cards[i].ID)
            {
                return cards[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Creates one army per grid entry, from the local player's cards or the rival's deck. Each
    /// army's sendData is routed to the server through SendData.
    /// </summary>
    private void AddCards(RealtimeServerManager.MatchDataStruct matchData, GameObject parent, PlayerType type)
    {
        if (type == PlayerType.Player)
        {
            List<uint> cardsId = new List<uint>();
            foreach (var item in matchData.self.cards)
            {
                cardsId.Add(item.ID);
            }

            for (int i = 0; i < matchData.self.grids.Count; i++)
            {
                // The prefab is chosen by the card name that the grid entry resolves from the
                // given cards.
                GameObject armyGo = NGUITools.AddChild(parent, Prefabs.GetArmy(matchData.self.grids[i].CardNameByUserCard(matchData.self.cards)));
                Army army = armyGo.transform.GetChild(0).GetComponent<Army>();
                army.Set(MyUserCard(matchData.self.grids[i], matchData.self.cards), type);
                _armies.Add(army);

                army.sendData = SendData;
                army.Snap.SnapTo(matchData.self.grids[i].x, matchData.self.grids[i].y);

                AddColor(army, type, armyGo);
                // AddColor has already appended the army, so this check keeps it from being listed
                // twice.
                if (!playerArmy.Contains(army))
                {
                    playerArmy.Add(army);
                }
            }
        }
        else
        {
            for (int i = 0; i < matchData.rival.deck.grids.Count; i++)
            {
                // The rival's prefab name comes from the matched card. That card is shared when a
                // tournament mode replaced the deck's cards.
                GameObject armyGo = NGUITools.AddChild(parent, Prefabs.GetArmy(MyUserCard(matchData.rival.deck.grids[i], matchData.rival.deck.cards).card.name));
                Army army = armyGo.transform.GetChild(0).GetComponent<Army>();
                army.Set(MyUserCard(matchData.rival.deck.grids[i], matchData.rival.deck.cards), type);
                _armies.Add(army);
                army.sendData = SendData;
                army.Snap.SnapTo(matchData.rival.deck.grids[i].x, matchData.rival.deck.grids[i].y);

                AddColor(army, type, armyGo);

                if (!opponentArmy.Contains(army))
                {
                    opponentArmy.Add(army);
                }
            }
        }
    }

    /// <summary>
    /// Applies the stored color to the player's side and the contrasting color to the opponent's,
    /// adds the army to its side's list and resets its rotation.
    /// </summary>
    private void AddColor(Army army, PlayerType type, GameObject go)
    {
        if (!PlayerPrefs.HasKey("Color"))
        {
            PlayerPrefs.SetString("Color", Color.blue.ToString());
        }

        playerColor = ColorParse.Parse(PlayerPrefs.GetString("Color"));

        opponentColor = GameConstants.RedColor;

        Color darkGreen = new Color(0, 0.3f, 0);

        // The color mapping matches the offline one: black and dark green become blue, and red
        // becomes GameConstants.RedColor with a blue opponent.
        if (playerColor == Color.blue)
        {
            opponentColor = GameConstants.RedColor;
        }
        else if (playerColor == Color.red)
        {
            playerColor = GameConstants.RedColor;
            opponentColor = Color.blue;
        }
        else if (playerColor == Color.black)
        {
            playerColor = Color.blue;
            opponentColor = GameConstants.RedColor;
        }
        else if (playerColor == darkGreen)
        {
            playerColor = Color.blue;
            opponentColor = GameConstants.RedColor;
        }

        if (type != PlayerType.Player)
        {
            opponentArmy.Add(army);
            army.ChangeColor(opponentColor);
        }
        else
        {
            playerArmy.Add(army);
            army.ChangeColor(playerColor);
        }

        // Rotation is reset here so that Flip, which runs after all cards are added, starts from a
        // known angle.
        go.GetComponent<TSTransform>().rotation = TSQuaternion.Euler(0, 0, 0);

        if (army.bullets.Length != 0)
        {
            foreach (var item in army.bullets)
            {
                item.Set(army.PlayerType, army.Damage, army.armyName);
            }
        }
    }

    /// <summary>
    /// Places a robot army on a random unused cell, where rows and columns each fall between 1 and
    /// 6.
    /// </summary>
    private void GenerateBotStrategy(Army army)
    {
        RowCol rowcol = new RowCol()
        {
            row = UnityEngine.Random.Range(1, 7),
            col = UnityEngine.Random.Range(1, 7)
        };

        CompeleteGenerate(ref rowcol, army.ArmyClass == ArmyClass.TRENCH);

        army.Snap.SnapTo(rowcol.row, rowcol.col);
    }

    /// <summary>
    /// Cells already taken by generated placements, keyed by a running counter.
    /// </summary>
    private Dictionary<int, RowCol> botSnapGenerateDictionary = new Dictionary<int, RowCol>();

    /// <summary>
    /// Rerolls the cell while it is taken. A trench records two cells, the chosen row and the row
    /// below it, and rerolls only while both are already taken. Keys run 1, 2, 3 and so on from
    /// generateCount.
    /// </summary>
    private void CompeleteGenerate(ref RowCol rowcol, bool isTrench)
    {
        if (isTrench)
        {
            RowCol rowcol2 = rowcol;
            rowcol2.row += 1;
            while (botSnapGenerateDictionary.ContainsValue(rowcol) && botSnapGenerateDictionary.ContainsValue(rowcol2))
            {
                rowcol.row = UnityEngine.Random.Range(1, 7);
                rowcol.col = UnityEngine.Random.Range(1, 7);
                rowcol2 = rowcol;
                rowcol2.row += 1;
            }
            generateCount++;
            botSnapGenerateDictionary.Add(generateCount, rowcol);
            generateCount++;
            botSnapGenerateDictionary.Add(generateCount, rowcol2);
        }
        else
        {
            while (botSnapGenerateDictionary.ContainsValue(rowcol))
            {
                rowcol.row = UnityEngine.Random.Range(1, 7);
                rowcol.col = UnityEngine.Random.Range(1, 7);
            }
            generateCount++;
            botSnapGenerateDictionary.Add(generateCount, rowcol);
        }
    }

    /// <summary>
    /// Online only. It sets which side is the player's, who starts the clock and the player-is-left
    /// flag, and reports the player's side through leftTeam.
    /// </summary>
    private void ChangeType(ref PlayerType leftType, ref PlayerType rightType)
    {
        if (ONLINE)
        {
            userId = RequestManager.authenticate(Server.ServerManager.Instance.deviceId, string.Empty);
            if (RealtimeServerManager.Instance.MatchData.position == "left")
            {
                leftType = PlayerType.Player;
                rightType = PlayerType.Opponent;
                _decreaseTime = true;
                _opponentDecreaseTime = false;
                leftTeam(PlayerType.Player);
                playerIsLeft = true;
            }
            else
            {
                rightType = PlayerType.Player;
                leftType = PlayerType.Opponent;
                _decreaseTime = false;
                _opponentDecreaseTime = true;
                leftTeam(PlayerType.Opponent);
                playerIsLeft = false;
            }

            // A robot rival turns on the local bot, with a level that depends on the user's
            // trophies.
            if (RealtimeServerManager.Instance.MatchData.rival.is_robot)
            {
                isBot = true;
                opponentId = RealtimeServerManager.Instance.MatchData.rival.name;
                bot.SetActive(true);
                SetRobotLevel(Server.User.Instance.trophy);
            }
        }
    }

    /// <summary>
    /// Fewer trophies mean a higher level number. For example, 1960 trophies give 10, 2050 give 4,
    /// and anything up to 1900 gives 20.
    /// </summary>
    public void SetRobotLevel(int trophy)
    {
        int levelNumber = 20;
        if (trophy <= 1900)
        {
            levelNumber = 20;
        }
        else if (trophy > 1900 && trophy <= 1950)
        {
            levelNumber = 15;
        }
        else if (trophy > 1950 && trophy <= 1975)
        {
            levelNumber = 10;
        }
        else if (trophy > 1975 && trophy <= 2000)
        {
            levelNumber = 5;
        }
        else if (trophy > 2000 && trophy <= 2100)
        {
            levelNumber = 4;
        }
        else if (trophy > 2100)
        {
            levelNumber = 3;
        }

        bot.GetComponent<RobotManager>().level = levelNumber;
    }

    /// <summary>
    /// Stops the disconnect timer and passes the server's end data to listeners.
    /// </summary>
    public void OnMatchEnd(EndMatchRecieveStruct endMatchData)
    {
        _endMatch = true;
        onEndMatch(endMatchData);
    }

    /// <summary>
    /// Replays one shot from the server. During the player's turn only the player's own shot is
    /// replayed, and during the opponent's turn only an opponent shot. A replay marks the turn as
    /// received and schedules the turn change.
    /// </summary>
    public void OnServerInput(string serverData)
    {
        ScaleDownArmies(PlayerType.Player);
        ScaleDownArmies(PlayerType.Opponent);

        _onServerInputCalled = true;

        _opponentRemainingTime = GameConstants.OpponentTime;

        turnEndListener = 0;

        // The timers and listener are reset even for inputs that are then ignored.
        BulletOnlineData receiveBulletData = JsonConvert.DeserializeObject<BulletOnlineData>(serverData);

        if (recieveTurn)
        {
            return;
        }

        Army cardShoot = GetArmy(receiveBulletData.cardId);
        if (turn == PlayerType.Player)
        {
            if (MyPlayerShoot(receiveBulletData.cardId))
            {
                cardShoot.ShowOnline(receiveBulletData.data);
                StartCoroutine(ChangeTurnDelay());
                recieveTurn = true;
            }
        }
        else
        {
            if (!MyPlayerShoot(receiveBulletData.cardId))
            {
                cardShoot.ShowOnline(receiveBulletData.data);
                if (!isBot)
                {
                    StartCoroutine(ChangeTurnDelay());
                }
                else
                {
                    StartCoroutine(ChangeTurnDelay());
                }
                recieveTurn = true;
            }
        }
    }
    /// <summary>
    /// Linear search of every match army by ID; returns null when no army has it.
    /// </summary>
    public static Army GetArmy(uint armyId)
    {
        foreach (var item in _armies)
        {
            if (item.ID == armyId)
            {
                return item;
            }
        }

        return null;
    }

    /// <summary>
    /// Applies the stored sound volume, 1 by default, to every audio source under the match UI
    /// except those tagged Music.
    /// </summary>
    public void ChangeSoundValume()
    {
        if (!PlayerPrefs.HasKey("Sound"))
        {
            PlayerPrefs.SetFloat("Sound", 1.0f);
        }

        float volume = PlayerPrefs.GetFloat("Sound");

        AudioSource[] audioSources = MatchUIManager.Instance.transform.GetComponentsInChildren<AudioSource>(true);

        foreach (AudioSource item in audioSources)
        {
            if (item.tag == "Music")
            {
                continue;
            }
            item.volume = volume;
        }
    }

    /// <summary>
    /// True when the ID belongs to one of the player's armies.
    /// </summary>
    private bool MyPlayerShoot(uint id)
    {
        return playerArmy.Any(t => t.ID == id);
    }

    /// <summary>
    /// Waits for all bullets to end plus 1.5 seconds, then allows a pending opponent turn update,
    /// and checks engineers without changing the turn here.
    /// </summary>
    private IEnumerator ChangeTurnFakeDelay()
    {
        yield return new WaitUntil(() => ALLOW_CHANGE_TURN);

        yield return new WaitForSeconds(1.5f);

        ALLOW_TURN_UPDATE = true;

        ResetBulletsJob();

        CheckEngin(opponentArmy);
        CheckEngin(playerArmy);

        releaseCount = 0;
        selectArmy = false;
    }

    /// <summary>
    /// Waits until every started bullet has ended and 1.5 seconds more, then changes the turn and
    /// clears the release and selection guards.
    /// </summary>
    private IEnumerator ChangeTurnDelay()
    {
        yield return new WaitUntil(() => ALLOW_CHANGE_TURN);

        yield return new WaitForSeconds(1.5f);

        ChangeTurn();

        releaseCount = 0;
        selectArmy = false;
    }


    /// <summary>
    /// Clears both counters and id lists and blocks turn changes until a bullet reports again.
    /// </summary>
    private void ResetBulletsJob()
    {
        BULLET_START = 0;
        BULLET_RESTART = 0;
        BULLETS_START_ID.Clear();
        BULLETS_RESTART_ID.Clear();
        ALLOW_CHANGE_TURN = false;
    }

    /// <summary>
    /// Clears the bullet counters, runs the engineer check for both sides, then flips the turn
    /// through OfflineChangeTurn in either mode.
    /// </summary>
    private void ChangeTurn()
    {
        ResetBulletsJob();
        CheckEngin(opponentArmy);
        CheckEngin(playerArmy);

        if (ONLINE)
        {
            OfflineChangeTurn();
        }
        else
        {
            OfflineChangeTurn();
        }
    }

    /// <summary>
    /// Runs each engineer in the list when every vehicle in that same list is dead. A list with no
    /// vehicles counts as all dead.
    /// </summary>
    private void CheckEngin(List<Army> armies)
    {
        foreach (var item in armies)
        {
            if (item != null)
            {
                if (item.ArmyClass == ArmyClass.ENGINEER)
                {
                    if (AllVehicleDead(armies))
                    {
                        item.GetComponent<Engineer>().Run();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns false at the first living vehicle; a list without vehicles returns true.
    /// </summary>
    private bool AllVehicleDead(List<Army> armies)
    {
        foreach (var item in armies)
        {
            if (item.ArmyType == ArmyType.VEHICLE)
            {
                if (!item.Dead)
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Combined health of both sides at the last eleven recorded turns, oldest first.
    /// </summary>
    private int[] _lastAllHealth = new int[11];

    /// <summary>
    /// Last turn number recorded in _lastAllHealth, so each turn adds only one entry.
    /// </summary>
    private int _currentTurn = -1;

    /// <summary>
    /// Does nothing after the match has stopped; otherwise it checks a few frames later, once
    /// deaths this frame have settled.
    /// </summary>
    private void CheckWinner()
    {
        if (stopGame)
        {
            return;
        }

        StartCoroutine(CheckWinnerDelay());
    }

    /// <summary>
    /// Counts each side's dead or non-efficient armies and sums their health, then decides win,
    /// loss or draw. It also declares a draw when combined health has not changed over ten recorded
    /// turns.
    /// </summary>
    private IEnumerator CheckWinnerDelay()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        int playerDeadNumber = 0;
        int opponentDeadNumber = 0;

        int playerEfficentHealth = 0;
        int playerHealth = 0;

        int opponentEfficentHealth = 0;
        int opponentHealth = 0;

        yield return new WaitForEndOfFrame();

        // An army counts as lost when it is dead or not efficient. For example, with maxCard at 7,
        // seven such player armies against five opponent armies make the opponent the winner.
        foreach (var item in playerArmy)
        {
            if (item.Dead || !item.isEfficent)
            {
                playerDeadNumber++;
            }

            playerHealth += item.Health;

            if (item.isEfficent)
            {
                playerEfficentHealth += item.Health;
            }
        }

        yield return new WaitForEndOfFrame();

        foreach (var item in opponentArmy)
        {
            if (item.Dead || !item.isEfficent)
            {
                opponentDeadNumber++;
            }
            opponentHealth += item.Health;

            if (item.isEfficent)
            {
                opponentEfficentHealth += item.Health;
            }
        }

        yield return new WaitForEndOfFrame();

        // A check still under way when the match stopped reports nothing.
        if (stopGame)
        {
            yield break;
        }

        if (playerDeadNumber == maxCard && opponentDeadNumber != maxCard)
        {
            winAction(PlayerType.Opponent);
        }
        else if (playerDeadNumber != maxCard && opponentDeadNumber == maxCard)
        {
            winAction(PlayerType.Player);
        }
        else if (playerDeadNumber == maxCard && opponentDeadNumber == maxCard)
        {
            winAction(PlayerType.Other);
        }

        // Only when the first test finds no result: if one side's efficient health is zero and
        // the other's is not, the side with health left wins. winAction fires once per check.
        else if (playerEfficentHealth == 0)
        {
            if (opponentEfficentHealth != 0)
            {
                winAction(PlayerType.Opponent);
            }
        }
        else if (opponentEfficentHealth == 0)
        {
            if (playerEfficentHealth != 0)
            {
                winAction(PlayerType.Player);
            }
        }

        // Each new turn shifts the history left and appends the current total, so index 0 holds
        // the total from ten turns back. With 500 at turn 1 and still 500 at turn 11 the match is
        // a draw. The first ten entries compare against zeros, so they trigger only when the total
        // is 0.
        if (_currentTurn != TURN_NUMBER)
        {
            _currentTurn = TURN_NUMBER;

            for (int i = 1; i < 11; i++)
            {
                _lastAllHealth[i - 1] = _lastAllHealth[i];
            }

            _lastAllHealth[10] = (opponentHealth + playerHealth);

            if (_lastAllHealth[10] == _lastAllHealth[0])
            {
                winAction(PlayerType.Other);
            }
        }
    }

    /// <summary>
    /// Builds this device's turn report for the next turn number, listing each army's ID and
    /// health. The player's armies go on the side given by playerIsLeft and the opponent's on the
    /// other side, each in list order.
    /// </summary>
    private MatchTurnData newMatchTurnData(bool isTimeOut)
    {
        MatchTurnData matchTurnData = new MatchTurnData();
        matchTurnData.timeOut = isTimeOut;
        matchTurnData.turn = TURN_NUMBER + 1;
        matchTurnData.leftArmies = new List<JsonArmy>();
        matchTurnData.rightArmies = new List<JsonArmy>();

        foreach (var item in opponentArmy)
        {
            JsonArmy army = new JsonArmy()
            {
                health = item.Health,
                id = item.ID
            };

            if (playerIsLeft)
            {
                matchTurnData.rightArmies.Add(army);
            }
            else
            {
                matchTurnData.leftArmies.Add(army);
            }
        }

        foreach (var item in playerArmy)
        {
            JsonArmy army = new JsonArmy()
            {
                health = item.Health,
                id = item.ID
            };

            if (playerIsLeft)
            {
                matchTurnData.leftArmies.Add(army);
            }
            else
            {
                matchTurnData.rightArmies.Add(army);
            }
        }

        matchTurnData.id = userId;

        return matchTurnData;
    }

    public void OnErrorEvent()
    {
    }

    /// <summary>
    /// When the opponent leaves a running match, an error is shown and the player is awarded the
    /// win.
    /// </summary>
    public void OnOpponentLeave()
    {
        if (!stopGame)
        {
            DialogBox.Instance.ShowError(Localization.Get("opponentLeave"));
            winAction(PlayerType.Player);
        }
    }

    public void OnOpponentBack()
    {
    }

    /// <summary>
    /// Turn number of the last server step that was handled. Only steps with a higher turn advance
    /// play.
    /// </summary>
    private int lastTurnInput = 0;

    /// <summary>
    /// Counts completed match setups, so the delayed setup body runs once.
    /// </summary>
    private int compelete = 0;

    /// <summary>
    /// Ignores a turn update with the same number as the last one and applies the rest after their
    /// conditions are met.
    /// </summary>
    public void OnTurnDataUpdated(MatchTurnData matchTurnData)
    {
        if (lastTurnUpdate == matchTurnData.turn)
        {
            return;
        }

        lastTurnUpdate = matchTurnData.turn;

        StartCoroutine(OnTurnDataUpdatedDelay(matchTurnData));
    }

    /// <summary>
    /// For a normal turn change this waits until the shot has been replayed, and, when the turn
    /// being ended was the opponent's, until ChangeTurnFakeDelay allows it. A timed-out turn skips
    /// these waits. All bullets must still end before the turn flips.
    /// </summary>
    private IEnumerator OnTurnDataUpdatedDelay(MatchTurnData matchTurnData)
    {
        if (!matchTurnData.timeOut)
        {
            yield return new WaitUntil(() => _onServerInputCalled && recieveTurn);
            if (turn != PlayerType.Player)
            {
                yield return new WaitUntil(() => ALLOW_TURN_UPDATE);
            }
        }

        yield return null;

        yield return new WaitUntil(() => ALLOW_CHANGE_TURN);

        foreach (var item in _armies)
        {
            if (item != null)
            {
                item.Deselect();
            }
        }

        recieveTurn = false;
        turnEndListener = 0;

        endTurnCounter = 0;
        NGUITools.SetActive(wireLessGo, false);

        // Flipping the turn also switches which clock runs, and it re-enables shooting and
        // selection for the player.
        if (turn == PlayerType.Opponent)
        {
            turn = PlayerType.Player;
            _decreaseTime = true;
            _opponentDecreaseTime = false;
            release = false;
            CAN_SHOOT = true;
        }
        else
        {
            turn = PlayerType.Opponent;
            _decreaseTime = false;
            _opponentDecreaseTime = true;
        }

        // Rage damage is set after the flip, so it applies to the side now on turn.
        CheckRage();

        _remainingTime = GameConstants.PlayerTime;
        _opponentRemainingTime = GameConstants.OpponentTime;

        // Health is reconciled before the winner check; the update itself runs a frame later.
        UpdateHealth(matchTurnData);
        CheckWinner();

        changeTurn(turn);
        ResetBulletsJob();

        ALLOW_TURN_UPDATE = false;
        _onServerInputCalled = false;

        ScaleUpArmies(turn);
    }

    /// <summary>
    /// Only in the rage tournament: on a rage turn the side on turn gets rage damage, and otherwise
    /// both sides return to default damage.
    /// </summary>
    private void CheckRage()
    {
        if (GlobalManager.Instance.matchName != "tour")
        {
            return;
        }

        if (Server.User.Instance.tour.tour.mode != "RageTournoment")
        {
            return;
        }

        if (RageTime)
        {
            if (turn == PlayerType.Player)
            {
                foreach (var item in playerArmy)
                {
                    if (item != null)
                    {
                        item.RageDamage();
                    }
                }
            }
            else
            {
                foreach (var item in opponentArmy)
                {
                    if (item != null)
                    {
                        item.RageDamage();
                    }
                }
            }
        }
        else
        {
            foreach (var item in playerArmy)
            {
                if (item != null)
                {
                    item.DefaultDamge();
                }
            }

            foreach (var item in opponentArmy)
            {
                if (item != null)
                {
                    item.DefaultDamge();
                }
            }
        }
    }

    /// <summary>
    /// Forwards the sticker payload to the server unchanged.
    /// </summary>
    public void OnSendSticker(object stickerData)
    {
        RealtimeServerManager.Instance.Send("sticker", stickerData);
    }

    private void UpdateHealth(MatchTurnData matchTurnData)
    {
        StartCoroutine(UpdateHealthDelay(matchTurnData));
    }

    /// <summary>
    /// Runs only when the turn has become the player's. The player's armies take the reported
    /// health directly; each opponent army takes the lower of the reported and local health, so
    /// reconciling can only lower it. Indexes must match between the lists and the turn data.
    /// </summary>
    private IEnumerator UpdateHealthDelay(MatchTurnData matchTurnData)
    {
        yield return null;
        if (turn == PlayerType.Player)
        {
            yield return new WaitForEndOfFrame();
            for (int i = 0; i < playerArmy.Count; i++)
            {
                if (playerArmy != null)
                {
                    if (playerIsLeft)
                    {
                        playerArmy[i].SetHealth(matchTurnData.leftArmies[i].health, false);
                        playerArmy[i].Deselect();
                    }
                    else
                    {
                        playerArmy[i].SetHealth(matchTurnData.rightArmies[i].health, false);
                        playerArmy[i].Deselect();
                    }
                }
            }

            yield return new WaitForEndOfFrame();

            for (int i = 0; i < opponentArmy.Count; i++)
            {
                if (opponentArmy != null)
                {
                    opponentArmy[i].SetHealth(playerIsLeft ? Math.Min(matchTurnData.rightArmies[i].health, opponentArmy[i].Health) : Math.Min(matchTurnData.leftArmies[i].health, opponentArmy[i].Health), false);
                }
            }
        }
    }

    public void OnWebhookError(string webHookError)
    {
    }

    /// <summary>
    /// Parses the sticker from its string form and shows it.
    /// </summary>
    public void OnSticker(object stickerData)
    {
        StickerData sticker = JsonConvert.DeserializeObject<StickerData>(stickerData.ToString());
        StickerManager.Instance.ShowSticker(sticker);
    }

    /// <summary>
    /// Overwrites every army from a snapshot in left-then-right grid order, adopts its turn
    /// numbers, and gives the turn to the side that was not on turn in the snapshot. It then resets
    /// clocks and bullets and runs the winner and rage checks.
    /// </summary>
    private void SetGameState(GameSyncStruct syncData)
    {
        int k = 0;
        for (int i = 0; i < teamLGrid.transform.childCount; i++)
        {
            teamLGrid.transform.GetChild(i).GetChild(0).GetComponent<Army>().Set(syncData.armiesData[k]);
            k++;
        }

        for (int i = 0; i < teamRGrid.transform.childCount; i++)
        {
            teamRGrid.transform.GetChild(i).GetChild(0).GetComponent<Army>().Set(syncData.armiesData[k]);
            k++;
        }

        TURN_NUMBER = syncData.turnNumber;
        lastTurnInput = syncData.turnNumber;

        recieveTurn = false;
        turnEndListener = 0;

        ResetBulletsJob();

        CHANGE_TURN_NUMBER = syncData.turnNumber;

        ScaleDownArmies(turn);

        // The snapshot records whose turn had just been played, so the next turn goes to the other
        // side.
        if (syncData.playerType == PlayerType.Player)
        {
            turn = PlayerType.Opponent;
        }
        else
        {
            turn = PlayerType.Player;
        }

        if (turn == PlayerType.Opponent)
        {
            _decreaseTime = false;
            _opponentDecreaseTime = true;
            CAN_SHOOT = false;
        }
        else
        {
            _decreaseTime = true;
            _opponentDecreaseTime = false;
            release = false;
            CAN_SHOOT = true;
        }

        _remainingTime = GameConstants.PlayerTime;
        _opponentRemainingTime = GameConstants.OpponentTime;
        changeTurn(turn);
        CheckWinner();

        ScaleUpArmies(turn);

        CheckRage();
    }

    /// <summary>
    /// Sends the hash of the current state under endturn.
    /// </summary>
    private void SendGameDataHash()
    {
        RealtimeServerManager.Instance.Send("endturn", GetGameStateHash);
    }

    /// <summary>
    /// Advances both counters, flips the turn and its clocks, checks for a winner and rage, then
    /// sends the state hash after a second when online.
    /// </summary>
    public void OfflineChangeTurn()
    {
        NGUITools.SetActive(wireLessGo, false);

        recieveTurn = false;
        turnEndListener = 0;

        ResetBulletsJob();

        // Incremented before CheckRage so that rage timing sees the new count.
        CHANGE_TURN_NUMBER++;

        ScaleDownArmies(turn);

        TURN_NUMBER++;

        if (turn == PlayerType.Player)
        {
            turn = PlayerType.Opponent;
            _decreaseTime = false;
            _opponentDecreaseTime = true;
            CAN_SHOOT = false;
        }
        else
        {
            turn = PlayerType.Player;
            _decreaseTime = true;
            _opponentDecreaseTime = false;
            release = false;
            CAN_SHOOT = true;
        }

        _remainingTime = GameConstants.PlayerTime;
        _opponentRemainingTime = GameConstants.OpponentTime;
        changeTurn(turn);
        CheckWinner();

        ScaleUpArmies(turn);

        CheckRage();

        StartCoroutine(SendGameDataHashDelay());
    }

    /// <summary>
    /// The one-second wait lets effects of the turn change settle before the state is hashed.
    /// </summary>
    private IEnumerator SendGameDataHashDelay()
    {
        yield return new WaitForSeconds(1);

        if (ONLINE)
        {
            SendGameDataHash();
        }
    }

    /// <summary>
    /// Set when a server input arrives and cleared after the turn update that waited on it.
    /// </summary>
    private bool _onServerInputCalled = false;

    private bool _timeOutServerInput = false;

}
