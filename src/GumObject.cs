/*
 * Fills one achievement row with its localized description, star reward, progress text and claimed
 * or unclaimed markers. The claim button is shown only when ClaimAvailable is true and runs the
 * caller's callback. The picture button passes its own sprite name to picCallBack.
 * ClickOnAchievement invokes OnClickAchievement, which must be assigned first.
 */
using Server;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GumObject : MonoBehaviour
{
    [SerializeField] private UILabel descriptionLabel;
    [SerializeField] private UILabel starLabel;
    [SerializeField] private UILabel countLabel;
    [SerializeField] private UIButton claimButton;
    [SerializeField] private GameObject isClaimGo;
    [SerializeField] private GameObject dontClaimGo;
    [SerializeField] private UIButton picButton;
    public Action OnClickAchievement;


    [SerializeField] private UserAchievement _achivement;

    public UserAchievement Achivement
    {
        get { return _achivement; }
    }

    public void Set(UserAchievement achivement,EventDelegate.Callback callback, Action<string> picCallBack)
    {
        _achivement = achivement;
        descriptionLabel.text = Localization.Get(_achivement.achievement.key);
        starLabel.text = string.Format(Localization.Get("achievementStar"), _achivement.achievement.star);
        // The achievement definition's value is written before the user record's value, with " / "
        // between them.
        countLabel.text = _achivement.achievement.value + " / " + _achivement.value;
        NGUITools.SetActive(claimButton.gameObject,_achivement.ClaimAvailable);
        

        EventDelegate.Set(claimButton.onClick,callback);
        EventDelegate.Set(picButton.onClick, () =>
        {
            picCallBack(picButton.GetComponent<UISprite>().spriteName);
        });
        
        
        // The two markers are always opposite, both taken from has_claimed.
        NGUITools.SetActive(isClaimGo,_achivement.has_claimed);
        NGUITools.SetActive(dontClaimGo,!_achivement.has_claimed);
        
    }

    public void ClickOnAchievement()
    {
        OnClickAchievement();
    }
}
