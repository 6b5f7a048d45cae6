/*
 * Shows one server message in a panel and sets up its buttons by message type. Text hides both
 * buttons, GoToUrl opens the link, Claim asks the server for the reward, and GoToGameArea acts as
 * a click on one of the main menu buttons. Set stores the message, and Close later uses it to
 * report the message as seen. Only when the server confirms is the message marked seen and the
 * panel closed.
 */
using Server;
using UnityEngine;
using MailMessage = Server.UserMessage;
using MainMenuUI;

public class InboxPanel : MonoBehaviour
{
    [SerializeField] private UILabel _title;
    [SerializeField] private UILabel _description;
    [SerializeField] private UIButton _seeMoreBtn;
    [SerializeField] private UIButton _claimBtn;
    private Server.UserMessage _message;

    [SerializeField] private UIButton _settingButton;
    [SerializeField] private UIButton _armiesButton;
    [SerializeField] private UIButton _shopButton;
    [SerializeField] private UIButton _strategyButton;
    [SerializeField] private UIButton _scenarioButton;
    [SerializeField] private UIButton _albumButton;
    [SerializeField] private UIButton _missionButton;
    [SerializeField] private UIButton _leaderboardButton;


    /// <summary>
    /// On failure the empty callback leaves the panel open and the message unseen.
    /// </summary>
    public void Close()
    {
        ServerManager.Instance.SeenMessage(_message.id,
            () =>
            {
                _message.seen = true;
                MainManager.Instance.CloseGo(gameObject);
            },
            () => { });
    }


    public void Set(MailMessage message)
    {
        _message = message;
        _title.text = message.message.title;
        _description.text = message.message.message;

        // A type not listed here leaves both buttons as the previous message set them.
        switch (message.message.type)
        {
            case MessageType.Text:
                NGUITools.SetActive(_seeMoreBtn.gameObject, false);
                NGUITools.SetActive(_claimBtn.gameObject, false);
                break;
            case MessageType.GoToUrl:
                NGUITools.SetActive(_seeMoreBtn.gameObject, true);
                NGUITools.SetActive(_claimBtn.gameObject, false);
                // NGUI's EventDelegate.Set replaces the button's handlers rather than adding one,
                // so reusing the panel for another message does not stack callbacks.
                EventDelegate.Set(_seeMoreBtn.onClick, () =>
                {
                    Application.OpenURL(message.message.redirectTo);
                }); 
                break;
            case MessageType.Claim:
                NGUITools.SetActive(_seeMoreBtn.gameObject, false);
                NGUITools.SetActive(_claimBtn.gameObject, true);
                EventDelegate.Set(_claimBtn.onClick, () =>
                {
                    // The new star and medal counts from the server replace the local values
                    // instead of adding to them.
                    ServerManager.Instance.ClaimMessage(message.id,
                        result =>
                        {
                            // On success this resets the particle index, stores onMatch as 1 and
                            // hides the panel directly, so this path does not pass through Close
                            // or SeenMessage.
                            MainManager.Instance.ParticleManager.LastIndex = 0;
                            PlayerPrefs.SetInt("onMatch", 1);
                            User.Instance.SetMedalAndStar(result.newStar, result.newMedal);
                            NGUITools.SetActive(gameObject, false);
                        },
                        () => { DialogBox.Instance.ShowError(Localization.Get("claimMessageError",true)); });
                });
                break;
            case MessageType.GoToGameArea:
                     NGUITools.SetActive(_seeMoreBtn.gameObject, true);
                    NGUITools.SetActive(_claimBtn.gameObject, false);
                    EventDelegate.Set(_seeMoreBtn.onClick, () =>
                    {

                       // A redirect name that matches no case opens nothing, but the panel is
                       // still hidden below.
                       switch (message.message.redirectTo)
                        {
                            case "setting":
                                // Execute runs the other button's click handlers as if it had been
                                // pressed.
                                EventDelegate.Execute(_settingButton.onClick);
                                break;
                            case "armies":
                                EventDelegate.Execute(_armiesButton.onClick);
                                break;
                            // shop and shop0 both open the shop without choosing a tab; shop1 and
                            // shop2 open it and then switch to that tab.
                            case "shop":
                                EventDelegate.Execute(_shopButton.onClick);
                                break;
                            case "shop0":
                                EventDelegate.Execute(_shopButton.onClick);
                                break;
                            case "shop1":
                                EventDelegate.Execute(_shopButton.onClick);
                                ShopManager.Instance.SetTab("1");
                                break;
                            case "shop2":
                                EventDelegate.Execute(_shopButton.onClick);
                                ShopManager.Instance.SetTab("2");
                                break;
                            case "strategy":
                                EventDelegate.Execute(_strategyButton.onClick);
                                break;
                            case "scenario":
                                EventDelegate.Execute(_scenarioButton.onClick);
                                break;
                            case "album":
                                EventDelegate.Execute(_albumButton.onClick);
                                break;
                            case "mission":
                                EventDelegate.Execute(_missionButton.onClick);
                                break;
                            case "leaderboard":
                        	   	EventDelegate.Execute(_leaderboardButton.onClick);
                                break;
                        }

                        NGUITools.SetActive(gameObject, false);
                    });

                break;
        }
    }
}
