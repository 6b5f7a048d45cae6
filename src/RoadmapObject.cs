/*
 * Displays one step of a tournament roadmap: a win marker, icons for the reward type, the reward
 * amount and a button wired to a callback. ShowReward toggles a reward panel and HideReward closes
 * it.
 */
using UnityEngine;
using Server;
public class RoadmapObject : MonoBehaviour {
    [SerializeField]
    private GameObject _winGo;
    [SerializeField]
    private GameObject _starGo;
    [SerializeField]
    private GameObject _medalGo;
    [SerializeField]
    private GameObject _cardGo;
    [SerializeField]
    private GameObject _rewardPanel;
    [SerializeField]
    private UILabel _countLabel;
    [SerializeField]
    private UIButton _btn;
    [SerializeField]
    private GameObject _stGo;
    [SerializeField]
    private GameObject _mdGo;
    [SerializeField]
    private GameObject _cdGo;
    /// <summary>
    /// For Star, Medal and Card rewards, exactly one of the three pairs of icon objects is shown
    /// and the other two are hidden. For any other reward type the icons keep their previous
    /// states, but the button, win marker and count are still updated.
    /// </summary>
    public void Set(bool win, TourReward reward, EventDelegate.Callback callback)
    {
        // EventDelegate.Set replaces earlier click handlers, so calling Set again does not stack
        // callbacks.
        EventDelegate.Set(_btn.onClick, callback);
        NGUITools.SetActive(_winGo, win);
        if (reward.type == TourRewardType.Star)
        {
            NGUITools.SetActive(_stGo,true);
            NGUITools.SetActive(_mdGo, false);
            NGUITools.SetActive(_cdGo, false);
            NGUITools.SetActive(_starGo, true);
            NGUITools.SetActive(_medalGo, false);
            NGUITools.SetActive(_cardGo, false);
        }
        else if (reward.type == TourRewardType.Medal)
        {
            NGUITools.SetActive(_mdGo, true);
            NGUITools.SetActive(_stGo, false);
            NGUITools.SetActive(_cdGo, false);
            NGUITools.SetActive(_starGo, false);
            NGUITools.SetActive(_medalGo, true);
            NGUITools.SetActive(_cardGo, false);
        }
        else if (reward.type == TourRewardType.Card)
        {
            NGUITools.SetActive(_cdGo, true);
            NGUITools.SetActive(_stGo, false);
            NGUITools.SetActive(_mdGo, false);
            NGUITools.SetActive(_starGo, false);
            NGUITools.SetActive(_medalGo, false);
            NGUITools.SetActive(_cardGo, true);
        }
        _countLabel.text = string.Format(Localization.Get("count"), reward.amount);
    }
    public void ShowReward()
    {
        // Flips the panel's own active state, showing a hidden panel and hiding a shown one.
        if (!_rewardPanel.activeSelf)
        {
            NGUITools.SetActive(_rewardPanel, true);
        }
        else
        {
            NGUITools.SetActive(_rewardPanel, false);
        }
    }
    public void HideReward()
    {
        NGUITools.SetActive(_rewardPanel, false);
    }


}
