/*
 * Runs the war chest button in the main menu. The chest opens when the count label reads at least
 * 10, and after opening a countdown replaces the normal view until the remaining time reaches
 * zero.
 */
using UnityEngine;
using Server;

public class WarChest : MonoBehaviour
{
    [SerializeField]
    private GameObject _normalModeGo;
    [SerializeField]
    private UILabel _count;
    [SerializeField]
    private UILabel _timer;
    [SerializeField]
    private GameObject _timerGo;
    [SerializeField]
    private GameObject _availableGo;

    private bool startTimer;
    public void OpenChest()
    {
        // The count is parsed from the label's text, so text that is not a number throws
        // FormatException.
        if (int.Parse(_count.text) >= 10)
        {
            ServerManager.Instance.OpenWarChest(result =>
            {
                NGUITools.SetActive(OpenChestManager.Instance.gameObject, true);
                OpenChestManager.Instance.Set(result, true);
                // The cooldown restarts at GameConstants.WarChestTime, but Update shows it only
                // while startTimer is true.
                TimeManager.Instance.WarChestRemainingTime = GameConstants.WarChestTime;
                NGUITools.SetActive(_availableGo, false);
            });
        }
        else
        {
            DialogBox.Instance.ShowError(Localization.Get("warChestError"));
        }
    }
    
    void Start()
    {
        // Assigns, rather than adds, the callback run after a currency update, replacing any
        // earlier one, and then requests that update.
        MainMenuUI.MainManager.Instance.updateCurrencyEnd = () =>
        {
            NGUITools.SetActive(_availableGo, (int.Parse(_count.text) >= 10));
            if (TimeManager.Instance.WarChestRemainingTime > 0)
            {
                startTimer = true;
            }
        };
        MainMenuUI.MainManager.Instance.UpdateCurrency();
    }

    private void Update()
    {
        // Each frame while running, the remaining time is shown and the normal view hidden. Once
        // the time is zero or less, the timer stops and the normal view returns.
        if (startTimer)
        {
            if (TimeManager.Instance.WarChestRemainingTime > 0)
            {
                _timer.text = UnixTimeStamp.SecondToStringDate((int)TimeManager.Instance.WarChestRemainingTime);
                NGUITools.SetActive(_timerGo,true);
                NGUITools.SetActive(_normalModeGo, false);
            }
            else
            {
                startTimer = false;
                NGUITools.SetActive(_timerGo,false);
                NGUITools.SetActive(_normalModeGo, true);
            }
        }
    }
}
