/*
 * Drives one backpack slot through three states: closed, counting down and open. The state is
 * derived from the server record, and SetInfo redraws the slot and rebinds its single button for
 * that state. Set must be called first, because it stores the record and the detail panel that
 * every tap uses. Countdowns live in TimeManager.Instance.ChestRemainingTime, keyed by backpack ID
 * and shared with other slots and with the detail panel. Update reads the slot's entry each frame
 * and, once it reaches zero, switches the slot to open and removes the entry. Only one backpack
 * counts down at a time: tapping a closed one while another runs offers to open it at once for
 * medals instead.
 */
using System;
using System.Collections.Generic;
using Server;
using UnityEngine;

public class ChestObject : MonoBehaviour
{

    /// <summary>
    /// Server record for this slot; it is replaced by Set, which is also called with the record
    /// returned by an unlock.
    /// </summary>
    private UserChest _userChest;
    /// <summary>
    /// Chosen by SetChestType from the record's flags, and set to OPEN by Update when the countdown
    /// ends.
    /// </summary>
    [SerializeField] private ChestObjectType _chestObjectType;  
    [SerializeField] private Animator _animator;
    
    [SerializeField] private UISprite _pic;
    [SerializeField] private GameObject _contentGo;
    [SerializeField] private GameObject _openingGo;
    [SerializeField] private GameObject _closeGo;
    [SerializeField] private GameObject _openGo;
    [SerializeField] private UILabel _timer;
    [SerializeField] private UILabel _gemLabel;
    [SerializeField] private UIButton _button;
    private ChestPanel _chestPanel;
    
    public UserChest UserChest
    {
        get { return _userChest; }
        set { _userChest = value; }
    }

    /// <summary>
    /// Only hides the slot's contents; the record and state stay, and SetChestType shows the
    /// contents again on the next Set.
    /// </summary>
    public void Deactive()
    {
        NGUITools.SetActive(_contentGo,false);
    }

    public void Set(UserChest userChest, ChestPanel chestPanel)
    {
        _userChest = userChest;
        _chestPanel = chestPanel;
        SetChestType();
        SetInfo();
    }

    /// <summary>
    /// Does anything only while the counting-down state has set _startTimer. While the slot's entry
    /// is absent, it waits without changing anything.
    /// </summary>
    private void Update()
    {
        if (_startTimer)
        {
            if (TimeManager.Instance.ChestRemainingTime.ContainsKey(_userChest.ID))
            {
                if (TimeManager.Instance.ChestRemainingTime[_userChest.ID]>0)
                {
                    // The timer shows the remaining seconds as text, and the medal label shows the
                    // current price to skip the wait, so both shrink as time passes.
                    _timer.text = UnixTimeStamp.SecondToStringDate((int)TimeManager.Instance.ChestRemainingTime[_userChest.ID]);
                    _gemLabel.text = GameConstants.MedalCountForOpenChest((float)TimeManager.Instance.ChestRemainingTime[_userChest.ID]).ToString();
                }
                else
                {
                    // The timer stops before SetInfo so the open state's own reset agrees. The
                    // entry is then removed so that IsOpeningAnotherChest no longer counts this
                    // slot.
                    _startTimer = false;
                    _chestObjectType = ChestObjectType.OPEN;
                    SetInfo();
                    TimeManager.Instance.ChestRemainingTime.Remove(_userChest.ID);
                }
            }
        }
    }

    /// <summary>
    /// True when any entry in the shared table is still above zero, whichever slot it belongs to.
    /// An empty table, or one holding only expired entries, gives false.
    /// </summary>
    private bool IsOpeningAnotherChest
    {
        get
        {
            if (TimeManager.Instance.ChestRemainingTime.Count>0)
            {
                foreach (var time in TimeManager.Instance.ChestRemainingTime.Values)
                {
                    if (time > 0)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Set to true only in the counting-down state; every other state clears it.
    /// </summary>
    [SerializeField] private bool _startTimer;
    
    private void SetInfo()
    {
        // The picture sprite is named by the chest definition's ID, whatever the state.
        _pic.spriteName = _userChest.chest.ID.ToString();
            
        if (_chestObjectType == ChestObjectType.CLOSE)
        {
            NGUITools.SetActive(_closeGo,true);
            NGUITools.SetActive(_openingGo,false);
            NGUITools.SetActive(_openGo,false);
            _animator.SetBool("opening",false);
            _startTimer = false;

            
            
            // A tap opens the detail panel. Its isOpening argument is whether another countdown is
            // running, so in that case the panel shows a medal price instead of the plain view.
            EventDelegate.Set(_button.onClick,(() =>
            {
                
                NGUITools.SetActive(_chestPanel.gameObject,true);
                _chestPanel.Set(_userChest, () =>
                {
                    
                    NGUITools.SetActive(_chestPanel.gameObject,false);
                    
                    // This is checked again when the panel's button is pressed, not when the slot
                    // was tapped, so a countdown that ended in between allows a normal unlock.
                    if (!IsOpeningAnotherChest)
                    {                        
                        ServerManager.Instance.UnlockChest(_userChest.ID, newUserChest =>
                        {
                            

                            // A new countdown is added together with a local notification due
                            // after hourToOpen hours, for example 8 hours, which is 28800 seconds.
                            // An existing entry is only overwritten and schedules nothing.
                            if (!TimeManager.Instance.ChestRemainingTime.ContainsKey(newUserChest.ID))
                            {
                                TimeManager.Instance.ChestRemainingTime.Add(newUserChest.ID,newUserChest.remainingUnlockingTime);
                                
                                Assets.SimpleAndroidNotifications.NotificationManager.SendWithAppIcon(TimeSpan.FromSeconds(_userChest.chest.hourToOpen*60*60), "کوله آماده است", "کوله پشتی آماده باز شدن است", new Color(0, 0.6f, 1), Assets.SimpleAndroidNotifications.NotificationIcon.Message);
                            }
                            else
                            {
                                TimeManager.Instance.ChestRemainingTime[newUserChest.ID] = newUserChest.remainingUnlockingTime;
                            }
                            
                            
                            
                            // Set re-derives the state from the returned record's flags and
                            // redraws the slot.
                            Set(newUserChest,_chestPanel);
                        });
                    }
                    else
                    {
                        
                        // The backpack is bought open for the price of its full duration, because
                        // its own countdown never began. Medals are checked here but taken locally
                        // only once the server replies.
                        if (User.Instance.medal>= GameConstants.MedalCountForOpenChest(_userChest.chest.hourToOpen*60*60))
                        {
                            ServerManager.Instance.OpenChest(_userChest.ID,true,result =>
                            {
                                User.Instance.medal -= GameConstants.MedalCountForOpenChest(_userChest.chest.hourToOpen * 60 * 60);
                                
                                NGUITools.SetActive(OpenChestManager.Instance.gameObject,true);
                                OpenChestManager.Instance.Set(result,true);
                                // The slot's contents are hidden once the opened result is shown.
                                NGUITools.SetActive(_contentGo,false);
                                
                                GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("OpenChestByGem").SetEventAction(result.chest.name));
                                GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Finance").SetEventAction("Sink Medal Backpack Open: "+GameConstants.MedalCountForOpenChest(_userChest.chest.hourToOpen*60*60)));
                            });

                        }
                        else
                        {
                            DialogBox.Instance.ShowOkDialog(Localization.Get("lowMedal"),DialogBox.Instance.Close);
                        }
                    }
                    
                },IsOpeningAnotherChest); 

            }));
        }
        
        else if (_chestObjectType == ChestObjectType.OPENING)
        {

            NGUITools.SetActive(_openingGo,true);
            NGUITools.SetActive(_openGo,false);
            NGUITools.SetActive(_closeGo,false);
            
            // Entering this state starts the per-frame countdown in Update and plays the opening
            // animation.
            _animator.SetBool("opening",true);
            _startTimer = true;

            EventDelegate.Set(_button.onClick, (() =>
            {
                NGUITools.SetActive(_chestPanel.gameObject,true);
                // The panel is always shown in its medal-price view here, because this backpack is
                // the one counting down.
                _chestPanel.Set(_userChest, ()=>
                {
                    

                    // The cost is taken once, at the tap; a countdown that ended meanwhile (its
                    // entry removed by Update) costs nothing.
                    TimeManager.Instance.ChestRemainingTime.TryGetValue(_userChest.ID, out var remainingTime);
                    var medalCost = GameConstants.MedalCountForOpenChest((float) remainingTime);
                    if (User.Instance.medal >= medalCost)
                    {
                        ServerManager.Instance.OpenChest(_userChest.ID,true, result =>
                        {
                            // The medals checked are the medals taken, and the opened backpack no
                            // longer counts down, so another one may be unlocked.
                            User.Instance.medal -= medalCost;
                            TimeManager.Instance.ChestRemainingTime.Remove(_userChest.ID);
                            
                            NGUITools.SetActive(OpenChestManager.Instance.gameObject,true);
                            OpenChestManager.Instance.Set(result, true);
                            NGUITools.SetActive(_contentGo,false);
                            GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("OpenChestByGem").SetEventAction(result.chest.name));
                            // After opening, the button is bound to an empty action so further
                            // taps send no second request for the same backpack.
                            EventDelegate.Set(_button.onClick, (() =>
                            {
                               
                            }));
                            
                        });
                    }
                    else
                    {
                        DialogBox.Instance.ShowOkDialog(Localization.Get("lowMedal"),DialogBox.Instance.Close);
                    }
                    
                    // The panel closes right after the button press, before any server reply,
                    // whether or not there were enough medals.
                    NGUITools.SetActive(_chestPanel.gameObject,false);
                },true);
            }));
        }
        
        else if (_chestObjectType == ChestObjectType.OPEN)
        {
            NGUITools.SetActive(_openGo,true);
            NGUITools.SetActive(_closeGo,false);
            NGUITools.SetActive(_openingGo,false);
            _animator.SetBool("opening",false);
            _startTimer = false;
            
            // An unlocked backpack opens straight from the server with the flag false, without the
            // detail panel and without any medal charge.
            EventDelegate.Set(_button.onClick, (() =>
            {
                    ServerManager.Instance.OpenChest(_userChest.ID, false, result =>
                    {

                        NGUITools.SetActive(OpenChestManager.Instance.gameObject, true);
                        OpenChestManager.Instance.Set(result, true);
                        NGUITools.SetActive(_contentGo, false);
                        // The button is cleared after opening, as in the counting-down state.
                        EventDelegate.Set(_button.onClick, (() => { }));

                    });

            }));
        }
    }

    /// <summary>
    /// Every flag combination picks a state: neither flag set means closed, unlocking wins even if
    /// unlocked is also set, and otherwise the backpack is open. The contents are re-enabled first,
    /// which undoes Deactive or an earlier hide after opening.
    /// </summary>
    private void SetChestType()
    {
        NGUITools.SetActive(_contentGo,true);
        if (!_userChest.unlocked && !_userChest.unlocking)
        {
            _chestObjectType = ChestObjectType.CLOSE;
        }
        else if (_userChest.unlocking)
        {
            _chestObjectType = ChestObjectType.OPENING;
        }
        else if (_userChest.unlocked)
        {
            _chestObjectType = ChestObjectType.OPEN;
        }
    }
}
