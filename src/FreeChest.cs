/*
 * Shows the daily free backpack's countdown from TimeManager.Instance.FreeChestRemainingTime and
 * switches its button between an error message and a claim action. While the remaining time is
 * above zero, each frame updates the label and rebinds the error. At zero the timer stops, the
 * ready marker appears and the button claims the backpack from the server. A successful claim
 * restarts the countdown at GameConstants.FreeChestTime, shows the opened result and schedules a
 * local notification for that many seconds.
 */
using System;
using Server;
using UnityEngine;
using UnityEngine.Events;

public class FreeChest : MonoBehaviour
{
    [SerializeField] private UILabel _timerLabel;
    [SerializeField] private GameObject _chestAvailableGo;
    [SerializeField] private UIButton _button;
    
    
    private bool _startTimer;

    private void Start()
    {
        _startTimer = true;
    }

    private void Update()
    {
        if (_startTimer)
        {
            if (TimeManager.Instance.FreeChestRemainingTime>0)
            {
                _timerLabel.text = UnixTimeStamp.SecondToStringDate((int) TimeManager.Instance.FreeChestRemainingTime);
                NGUITools.SetActive(_chestAvailableGo, false);
                // Rebinding on every frame replaces the same handler, so only one error action is
                // bound at a time.
                EventDelegate.Set(_button.onClick, () =>
                {
                    DialogBox.Instance.ShowError(Localization.Get("freeChestError"));
                });
            }
            else
            {
                // With the timer stopped, the claim binding stays until a server reply arrives.
                // The reply resets the countdown and restarts the timer, so the next frame binds
                // the error again.
                _startTimer = false;
                _timerLabel.text = Localization.Get("available");
                NGUITools.SetActive(_chestAvailableGo, true);
                
                EventDelegate.Set(_button.onClick, () =>
                {
                    
                    ServerManager.Instance.OpenFreeChest(result =>
                    {
                        _startTimer = true;
                        TimeManager.Instance.FreeChestRemainingTime = GameConstants.FreeChestTime;
                        NGUITools.SetActive(OpenChestManager.Instance.gameObject,true);
                        OpenChestManager.Instance.Set(result,true);
                        
                        Assets.SimpleAndroidNotifications.NotificationManager.SendWithAppIcon(TimeSpan.FromSeconds(GameConstants.FreeChestTime), "کوله روزانه آماده است", "کوله پشتی روزانه آماده باز شدن است", new Color(0, 0.6f, 1), Assets.SimpleAndroidNotifications.NotificationIcon.Message);
                    });
                    
                    
                });
                
            }

          
        }
    }
}
