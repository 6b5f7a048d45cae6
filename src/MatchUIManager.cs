/*
 * Connects a MatchManager's callbacks to the match screen each time this component is enabled, so
 * timer, turn, rage-mode, result and end-match events update labels, headers and panels. The
 * PlayerSide setting decides which half of the screen shows the player: 0 keeps the player on the
 * left, and any other value swaps headers and intro data. Offline matches build a CPU opponent and
 * show the intro at once. Online matches wait for onStart, whose server position decides who moves
 * first and, together with PlayerSide, how the board roots are rotated. Online results go to
 * EndMatchManager, offline ones to a simple panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using RTLTMPro;
using Server;
using TrueSync;
using TrueSyncExample;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public class MatchUIManager : MonoBehaviour
{

    /// <summary>
    /// Source of every callback bound in OnEnable; it has to be assigned before the component is
    /// enabled.
    /// </summary>
    [SerializeField] public MatchManager matchManager;

    [SerializeField] private RemainigTimeObject remainigTimeObjectLeft;
    [SerializeField] private RemainigTimeObject remainigTimeObjectRight;
    
    [SerializeField] private UILabel turnLabel;
    [SerializeField] private UILabel leftTeamLabel;
    [SerializeField] private UILabel rightTeamLabel;
    [SerializeField] private UILabel winLabel;
    
    
    
    [SerializeField] private GameObject preLoadGo;
    
    [SerializeField] private GameObject onlineGo;
    
    [SerializeField] private EndMatchManager endMatchGo;
    
    [SerializeField] private GameObject endMatchOfflineGo;
    [SerializeField] private UILabel winLabelOffline;


    [SerializeField] private GameObject leftTurnGo;
    [SerializeField] private GameObject rightTurnGo;
    
    private static MatchUIManager _instance;

    public static MatchUIManager Instance
    {
        get { if (_instance == null) new MatchUIManager(); return _instance; }
    }

    private MatchUIManager()
    {
        _instance = this;
    }

    
    
    /// <summary>
    /// Roots turned about the Y axis to 0 or 180 degrees so the board matches the side the player
    /// is drawn on.
    /// </summary>
    [SerializeField] private GameObject[] rootsRotate;

    
    [SerializeField] private MatchHeader _leftTeamHeader;

    [SerializeField] private MatchHeader _rightTeamHeader;

    [SerializeField] private FirstGameManager _firstGameManager;

    /// <summary>
    /// Enabled only while MatchManager reports rage time.
    /// </summary>
    [SerializeField] private ColorCorrectionCurves _rageMode;

    /// <summary>
    /// Waits one second, then lights the turn marker and header of whichever side belongs to the
    /// mover. With PlayerSide 1 and an Opponent turn, for example, the left side is marked. Each
    /// turn change starts its own delayed coroutine.
    /// </summary>
    private IEnumerator ShowTurnSide(PlayerType type)
    {
        
        yield return new WaitForSeconds(1f);

        if (MainMenuUI.SettingManager.PlayerSide == 0)
        {
            if (type == PlayerType.Player)
            {
                NGUITools.SetActive(leftTurnGo,true);
                NGUITools.SetActive(rightTurnGo,false);

                _leftTeamHeader.ChangeTurn(true);
                _rightTeamHeader.ChangeTurn(false);

            }
            else
            {
                NGUITools.SetActive(leftTurnGo,false);
                 NGUITools.SetActive(rightTurnGo,true);
                 
                 _leftTeamHeader.ChangeTurn(false);
                 _rightTeamHeader.ChangeTurn(true);

            }
        }
        else
        {
           if (type == PlayerType.Player)
            {
                NGUITools.SetActive(leftTurnGo,false);
                NGUITools.SetActive(rightTurnGo,true);

                _leftTeamHeader.ChangeTurn(false);
                _rightTeamHeader.ChangeTurn(true);

            }
            else
            {
                NGUITools.SetActive(leftTurnGo,true);
                 NGUITools.SetActive(rightTurnGo,false);
                                 
                 _leftTeamHeader.ChangeTurn(true);
                 _rightTeamHeader.ChangeTurn(false);

            } 
        }
        
    }

    
    
    /// <summary>
    /// The argument names the loser. The header is found by its IsPlayer flag rather than by side,
    /// so this works for either PlayerSide. Other, used for draws, marks no header.
    /// </summary>
    private void ShowLoose(PlayerType playerType)
    {

        if (playerType == PlayerType.Player)
        {
            if (_leftTeamHeader.IsPlayer) _leftTeamHeader.Loose();
            else _rightTeamHeader.Loose();
            
        }
        else if(playerType == PlayerType.Opponent)
        {
            
            if (!_leftTeamHeader.IsPlayer) _leftTeamHeader.Loose();
            else _rightTeamHeader.Loose();

        }
        
    }

    
    /// <summary>
    /// Activates the intro panel, then fills its left and right halves in argument order.
    /// </summary>
    public void ShowFirstGame(UserTinyData leftData,UserTinyData rightData)
    {
        NGUITools.SetActive(_firstGameManager.gameObject,true);
        
        _firstGameManager.SetObjects(leftData,rightData);
    }
    


    /// <summary>
    /// True when the local player holds the server's left position, and always true offline. It
    /// does not follow PlayerSide, which only affects display.
    /// </summary>
    public bool isLeft;

    /// <summary>
    /// Null until the first online enable; removing a null delegate from winAction leaves it
    /// unchanged.
    /// </summary>
    private System.Action<PlayerType> _onlineWin;
    /// <summary>
    /// All callbacks are assigned again on each enable; plain assignment replaces earlier handlers,
    /// and winAction in online mode drops the handler of an earlier enable before adding its own.
    /// </summary>
    public void OnEnable()
    {
        matchManager.OnRageTime = (bool rageTime) =>
        {
            if (rageTime)
            {
                _rageMode.enabled = true;
            }
            else
            {
                _rageMode.enabled = false;
            }
        };

        // The player's color comes from the stored Color preference, with the text of Color.blue
        // as the fallback. The opponent gets blue when the player is red and
        // GameConstants.RedColor otherwise, so a blue player faces RedColor.
        Color color = ColorParse.Parse(PlayerPrefs.GetString("Color", Color.blue.ToString()));
        Color opponentColor = color == Color.red ? Color.blue : GameConstants.RedColor;
        // Offline, the CPU copies the player's country and trophy count, and the player always
        // moves first.
        if (!MatchManager.ONLINE)
        {
            isLeft = true;
            
            UserTinyData player = new UserTinyData()
            {
                name = Server.User.Instance.name,
                trophy = Server.User.Instance.trophy,
                isFirst = true,
                color = color
            };

            UserTinyData other = new UserTinyData()
            {
                name = Localization.Get("cpu",true),
                trophy = Server.User.Instance.trophy,
                color = opponentColor,
                isFirst = false
            };
            
            // PlayerSide 0 puts the player's data first and the player's header on the left;
            // otherwise both are mirrored. The final true passed to Set marks the local player's
            // header.
            if (MainMenuUI.SettingManager.PlayerSide == 0)
            {
                ShowFirstGame(player,other);
        
                _leftTeamHeader.Set(Server.User.Instance.name,Server.User.Instance.country,Server.User.Instance.trophy,color, true);
                _rightTeamHeader.Set(Localization.Get("cpu",true), Server.User.Instance.country, Server.User.Instance.trophy, opponentColor, false);
            }
            else
            {
                ShowFirstGame(other,player);
                
                _rightTeamHeader.Set(Server.User.Instance.name,Server.User.Instance.country,Server.User.Instance.trophy,color, true);
                _leftTeamHeader.Set(Localization.Get("cpu",true), Server.User.Instance.country, Server.User.Instance.trophy, opponentColor, false);
                
            }
        }

        // Only the timer on the player's displayed side is updated; the other timer object is not
        // set by this callback.
        matchManager.changeTime = (float time) =>
        {
            if (MainMenuUI.SettingManager.PlayerSide == 0)
            {
                remainigTimeObjectLeft.Set(time);
            }
            else
            {
                remainigTimeObjectRight.Set(time);
            }

        };

        // The turn label changes at once, while the side markers follow after ShowTurnSide's
        // one-second delay.
        matchManager.changeTurn = (PlayerType type) =>
        {
            turnLabel.text = Localization.Get(type == PlayerType.Player ? "yourTurn" : "opponentTurn",true);
            
            StartCoroutine(ShowTurnSide(type));
        };


        if (MatchManager.ONLINE)
        {
            // Removing first keeps a single online handler on winAction even after several
            // enables.
            matchManager.winAction -= _onlineWin;
            _onlineWin = type =>
            {
                // This sets the end screen's result panel and its loss flag, so it has to happen
                // before onEndMatch calls Set for the ad offer to match the result.
                endMatchGo.SetGraphic(type);
                switch (type)
                {
                    case PlayerType.Opponent:
                    ShowLoose(PlayerType.Player);
                    winLabel.text = Localization.Get("opponentWin",true);
                    break;
                    
                    case PlayerType.Player:
                    ShowLoose(PlayerType.Opponent);
                    winLabel.text =  Localization.Get("youWin",true);
                    break;
                    
                    case PlayerType.Other:
                    winLabel.text = Localization.Get("draw",true);
                    break;
                }
            };
            matchManager.winAction += _onlineWin;
        
            // Raises RobotManager.EndMatch, then shows and fills the online end screen. On a rival
            // surrender, the rival header is marked beaten, the label reads as a win and an error
            // dialog says the opponent left.
            matchManager.onEndMatch = (EndMatchRecieveStruct endData) =>
            {
                RobotManager.EndMatch = true;
                
                NGUITools.SetActive(endMatchGo.gameObject,true );
                endMatchGo.Set(endData);

                if (endData.rival_surrendered)
                {
                    ShowLoose(PlayerType.Opponent);
                    winLabel.text = Localization.Get("youWin",true);
                    
                    DialogBox.Instance.ShowError(Localization.Get("opponentLeave",true));
                }
            };
            
            // Turn data from the server swaps the loading panel for the online match panel.
            matchManager.onGetTurnData = () =>
            {
                NGUITools.SetActive(preLoadGo.gameObject,false);
                NGUITools.SetActive(onlineGo.gameObject,true);    
            };

            // Position "left" means the local player moves first and isLeft is true. The roots
            // turn 180 degrees exactly when that position differs from the displayed side: left
            // with PlayerSide 0 gives 0, left with PlayerSide 1 gives 180, right with PlayerSide 0
            // gives 180, right with PlayerSide 1 gives 0.
            matchManager.onStart = (RealtimeServerManager.MatchDataStruct matchData) =>
            {
                NGUITools.SetActive(preLoadGo.gameObject, false);

                if (matchData.position == "left")
                {
                    UserTinyData player = new UserTinyData()
                    {
                        name = Server.User.Instance.name,
                        trophy = Server.User.Instance.trophy,
                        isFirst = true,
                        color = color
                    };

                    UserTinyData other = new UserTinyData()
                    {
                        name = matchData.rival.name,
                        trophy = matchData.rival.trophy,
                        color = opponentColor,
                        isFirst = false
                    };

                    isLeft = true;
                    
                    if (MainMenuUI.SettingManager.PlayerSide == 0)
                    {
                        foreach (var root in rootsRotate)
                        {
                            root.transform.rotation = Quaternion.Euler(new Vector3(0,  0, 0));
                        }
                        
                        
                        ShowFirstGame(player,other);
                        
                        _leftTeamHeader.Set(Server.User.Instance.name,Server.User.Instance.country,Server.User.Instance.trophy,color, true);
                        _rightTeamHeader.Set(matchData.rival.name,matchData.rival.country,matchData.rival.trophy,opponentColor, false);
                    }
                    else
                    {
                        foreach (var root in rootsRotate)
                        {
                            root.transform.rotation = Quaternion.Euler(new Vector3(0, 180, 0));
                        }
                        
                        ShowFirstGame(other,player);
                        
                        _rightTeamHeader.Set(Server.User.Instance.name,Server.User.Instance.country,Server.User.Instance.trophy,color, true);
                        _leftTeamHeader.Set(matchData.rival.name,matchData.rival.country,matchData.rival.trophy,opponentColor, false);
                            
                    }
                }
                else
                {
                    // Here the rival moves first, so isFirst is swapped between the two data sets.
                    UserTinyData player = new UserTinyData()
                    {
                        name = Server.User.Instance.name,
                        trophy = Server.User.Instance.trophy,
                        isFirst = false,
                        color = color
                    };

                    UserTinyData other = new UserTinyData()
                    {
                        name = matchData.rival.name,
                        trophy = matchData.rival.trophy,
                        color = opponentColor,
                        isFirst = true
                    };
                    
                    isLeft = false;

                    // Whatever the server position, the player's header goes on the half chosen by
                    // PlayerSide.
                    if (MainMenuUI.SettingManager.PlayerSide == 0)
                    {
                        foreach (var root in rootsRotate)
                        {
                            root.transform.rotation = Quaternion.Euler(new Vector3(0, 180, 0));
                        }
                        
                        ShowFirstGame(player,other);
                    
                        _leftTeamHeader.Set(Server.User.Instance.name,Server.User.Instance.country,Server.User.Instance.trophy,color, true);
                        _rightTeamHeader.Set(matchData.rival.name,matchData.rival.country,matchData.rival.trophy,opponentColor, false);
                    }
                    else
                    {
                        foreach (var root in rootsRotate)
                        {
                            root.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
                        }
                        
                        ShowFirstGame(other,player);

                        _rightTeamHeader.Set(Server.User.Instance.name,Server.User.Instance.country,Server.User.Instance.trophy,color, true);
                        _leftTeamHeader.Set(matchData.rival.name,matchData.rival.country,matchData.rival.trophy,opponentColor, false);

                    }
                }

                // The sticker hook is bound only once the match has started, and it forwards each
                // sticker to MatchManager.
                StickerManager.Instance.onSendSticker = (object stickerData) =>
                {
                    matchManager.OnSendSticker(stickerData);
                };
            };
        

            // Field labels follow PlayerSide only, so the player's half is always labelled
            // yourField.
            matchManager.leftTeam = type =>
            {
                if (MainMenuUI.SettingManager.PlayerSide == 0)
                {
                    rightTeamLabel.text = Localization.Get("opponentField", true);
                    leftTeamLabel.text = Localization.Get("yourField", true);
                }
                else
                {
                    leftTeamLabel.text = Localization.Get("opponentField", true);
                    rightTeamLabel.text = Localization.Get("yourField", true);
                }
            };
        }
        else
        {
            // Offline, labels and rotation are set immediately: 0 degrees for PlayerSide 0 and 180
            // otherwise.
            if (MainMenuUI.SettingManager.PlayerSide == 0)
            {
                rightTeamLabel.text =  Localization.Get("opponentField",true);
                leftTeamLabel.text = Localization.Get("yourField",true);
                
                foreach (var root in rootsRotate)
                {
                    root.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
                }
            }
            else
            {
                leftTeamLabel.text = Localization.Get("opponentField",true);
                rightTeamLabel.text = Localization.Get("yourField",true);
                
                foreach (var root in rootsRotate)
                {
                    root.transform.rotation = Quaternion.Euler(new Vector3(0, 180, 0));
                }
            }
            
            
            // The offline start only has to hide the loading panel, since headers and intro were
            // set above.
            matchManager.StartOffline = () =>
            {
                NGUITools.SetActive(preLoadGo.gameObject,false);
            };
        
            // Offline results use their own panel and label instead of EndMatchManager, so no
            // chest, star change or ad offer is shown.
            matchManager.winAction = type =>
            {
                RobotManager.EndMatch = true;
                NGUITools.SetActive(endMatchOfflineGo,true);
                switch (type)
                {
                    case PlayerType.Opponent:
                        ShowLoose(PlayerType.Player);
                        winLabelOffline.text = Localization.Get("opponentWin",true);
                        break;
                    
                    case PlayerType.Player:
                        ShowLoose(PlayerType.Opponent);
                        winLabelOffline.text =  Localization.Get("youWin",true);
                        break;
                    
                    case PlayerType.Other:
                        winLabelOffline.text = Localization.Get("draw",true);
                        break;
                }
            };
        }
    }
}
