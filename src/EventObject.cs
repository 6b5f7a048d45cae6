/*
 * Fills one event entry from a Scenario: the localized name, reward, premium reward and entry
 * price labels, the picture sprite, and a button that runs the given callback.
 */
using UnityEngine;

public class EventObject : MonoBehaviour {

    #region Fields

    [SerializeField]
    private UILabel eventLabel;
    [SerializeField]
    private UILabel priceLabel;
    [SerializeField]
    private UILabel awardLabel;
    [SerializeField]
    private UILabel vipAwardLabel;
    [SerializeField]
    private UISprite picSprite;
    [SerializeField]
    private UIButton button;

    #region private
    private Scenario _scenario;

    #endregion

    #region public functions
    public Scenario Scenario
    {
        get
        {
            return _scenario;
        }
    }
    #endregion
    #endregion
    #region public

    public void Set(Scenario scenario, EventDelegate.Callback callback)
    {

        _scenario = scenario;
        eventLabel.text = Localization.Get(_scenario.name);
        awardLabel.text = string.Format(Localization.Get("eventAward"), _scenario.winner_reward);
        vipAwardLabel.text = string.Format(Localization.Get("vipEventAward"), _scenario.premium_winner_reward);
        priceLabel.text = string.Format(Localization.Get("ticketEvent"), _scenario.entrance_star);
        picSprite.spriteName = _scenario.image;
        // EventDelegate.Set replaces earlier click handlers, so reusing the entry for another
        // scenario keeps only the new callback.
        EventDelegate.Set(button.onClick, callback);

    }
    #endregion


}
