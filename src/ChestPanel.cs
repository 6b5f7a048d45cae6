/*
 * Fills the backpack detail popup from a record and binds its one button to the caller's callback,
 * so the confirm action belongs to whoever calls Set. The opening time is hourToOpen converted to
 * seconds, and the star and card ranges share one format key. With isOpening true, the popup shows
 * the medal-price view; with false, it shows the plain open view.
 */
using Assets.NGUI.Scripts;
using Server;
using UnityEngine;

public class ChestPanel : MonoBehaviour
{

    [SerializeField] private UILabel _chestName;
    [SerializeField] private UILabel _timeLabel;
    [SerializeField] private UILabel _starCountLabel;
    [SerializeField] private UILabel _cardCountLabel;
    [SerializeField] private UILabel _gemLabel;
    [SerializeField] private UISprite _chestSprite;
    [SerializeField] private GameObject _openingGo;
    [SerializeField] private GameObject _openGo;
    [SerializeField] private UIButton _button;

    public void Set(UserChest userChest,EventDelegate.Callback callback,bool isOpening)
    {
        _chestSprite.spriteName = userChest.chest.ID.ToString();
        // EventDelegate.Set replaces any callback left by an earlier call, so reusing the popup
        // for another slot drops the old action.
        EventDelegate.Set(_button.onClick, callback);
        _chestName.text = Localization.Get(userChest.chest.name);
        _timeLabel.text = string.Format(Localization.Get("openingTime"), UnixTimeStamp.SecondToStringDate(userChest.chest.hourToOpen * 60 * 60));
        _starCountLabel.text = string.Format(Localization.Get("chestCount"), userChest.chest.minStarReward, userChest.chest.maxStarReward);
        _cardCountLabel.text = string.Format(Localization.Get("chestCount"), userChest.chest.minCardReward , userChest.chest.maxCardReward);
        
        if (isOpening)
        {
            NGUITools.SetActive(_openingGo,true);
            NGUITools.SetActive(_openGo,false);

            // The price comes from the live countdown entry when one exists. Otherwise it is the
            // full duration, which is the case for a closed backpack being bought while another
            // counts down.
            if (TimeManager.Instance.ChestRemainingTime.ContainsKey(userChest.ID))
            {
                _gemLabel.text =
                    GameConstants.MedalCountForOpenChest((float) TimeManager.Instance.ChestRemainingTime[userChest.ID])
                        .ToString();
            }
            else
            {
                _gemLabel.text =
                    GameConstants.MedalCountForOpenChest(userChest.chest.hourToOpen * 60 * 60).ToString();
            }
            
        }
        else
        {
            NGUITools.SetActive(_openingGo,false);
            NGUITools.SetActive(_openGo,true);
        }
    }
}
