/*
 * Acts as the scene's dialog service: Instance hands out one DialogBox, and code uses it to open
 * error, info, loading, wifi, update, server-down, achievement, OK and yes/no dialogs. The OK and
 * yes/no dialogs share allGo and descriptionLabel and switch between okPanelGo and yesPanelGo, so
 * opening one replaces the other. Most dialogs also log their text to Google Analytics. A wifi
 * notice that is still up after 60 seconds sends the player back to the menu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DialogBox : MonoBehaviour
{
    [SerializeField]
    private UILabel descriptionLabel;

    [SerializeField]
    private UIButton yesButton;

    [SerializeField]
    private UIButton noButton;
    
    [SerializeField]
    private UIButton okButton;

    [SerializeField]
    private GameObject okPanelGo;
    [SerializeField]
    private GameObject yesPanelGo;

    [SerializeField]
    private GameObject allGo;
    
    [SerializeField]
    private GameObject laodingGo;

    [SerializeField]
    private UILabel errorLabel;

    [SerializeField]
    private GameObject errorPanelGo;

    [SerializeField]
    private GameObject wifiGo;
    
    [SerializeField]
    private GameObject updateGo;

    [SerializeField]
    private GameObject _serverDownGo;
    
    [SerializeField]
    private UILabel _serverDownLabel;

    
    [SerializeField]
    private GameObject _infoPanelGo;
    [SerializeField]
    private UILabel _infoLabel;

    [SerializeField]
    private AchievementDialog _achievementDialog;
    
    /// <summary>
    /// Awake sets this to the component in the scene; Instance reads it.
    /// </summary>
    private static DialogBox _instance;
    private DialogBox()
    {
        _instance = this;
    }

    void Awake()
    {
        _instance = this;
    }

    /// <summary>
    /// Adds the text to the achievement queue; if a text is already on screen, this one waits its
    /// turn.
    /// </summary>
    public void ShowAchievementDialog(string addAchievement)
    {
        _achievementDialog.ShowList.Add(addAchievement);
        _achievementDialog.ShowDialog();
    }
    
    public static DialogBox Instance
    {
        get
        {
            if (_instance == null)
                _instance = new DialogBox();
            // When the held reference has instance ID 0, the component on the object tagged
            // "DialogBox" is looked up and used instead.
            if (_instance.GetInstanceID() == 0)
                _instance = GameObject.FindGameObjectWithTag("DialogBox").GetComponent<DialogBox>();
            return _instance;
        }
    }

    public void ShowError(string errorText)
    {
        errorLabel.text = errorText;
        NGUITools.SetActive(errorPanelGo, true);
        // Each error shown is logged as an analytics event whose action carries the text.
        GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Dialog Box").SetEventAction("Show Error: "+errorText));
    }

    public void ShowInfo(string infotext)
    {
        _infoLabel.text = infotext;
        NGUITools.SetActive(_infoPanelGo, true);
        GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Dialog Box").SetEventAction("Show Info: "+infotext));
    }

    /// <summary>
    /// Hides the dialog frame while the loading view shows; the OK and yes/no dialogs call
    /// CloseLoading and reopen the frame.
    /// </summary>
    public void ShowLoading()
    {
        NGUITools.SetActive(allGo, false);
        NGUITools.SetActive(laodingGo, true);
    }

    public void CloseLoading()
    {
        // Leaves allGo as it is; ShowLoading already hid it.
        NGUITools.SetActive(laodingGo, false);
    }

    public void ShowWifi()
    {
        NGUITools.SetActive(wifiGo, true);
        GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Dialog Box").SetEventAction("Show WIFI"));
        // If the wifi notice is still up after 60 seconds, the client gives up and returns to the
        // menu with an error. An earlier notice's wait stops, so the 60 seconds count from this one.
        StopAllCoroutines();
        StartCoroutine(ShowDisconnect());
    }

    public IEnumerator ShowDisconnect()
    {
        // Acts only if the notice is still up, so a CloseWifi or Close within the 60 seconds makes
        // it do nothing.
        yield return new WaitForSeconds(60);
        if (wifiGo.activeSelf)
        {
            ShowError(Localization.Get("disconnectClient"));
            GlobalManager.Instance.GoToMenu();
            CloseWifi();
        }
    }

    public void CloseWifi()
    {
        NGUITools.SetActive(wifiGo ,false);
    }

    public void ShowUpdate()
    {
        NGUITools.SetActive(updateGo, true);
    }

    public void ShowServerDown(string message)
    {
        _serverDownLabel.text = message;
        // The version check in PreloadManager calls this when the server reports a server-down
        // message, and the label shows that message.
        NGUITools.SetActive(_serverDownGo, true);
    }

    public void Donwload()
    {
        // Opens the store page for the market set in GameConstants.Market; any other market value
        // opens nothing.
        switch (GameConstants.Market)
        {
            case MarketType.GOOGLE_PLAY:
                Application.OpenURL("https://play.google.com/store/apps/details?id=com.Fennera.paperWar");
                break;
            case MarketType.BAZAAR:
                Application.OpenURL("https://cafebazaar.ir/app/com.Fennera.paperWar/?l=fa");
                break;
            case MarketType.MYKET:
                Application.OpenURL("https://myket.ir/app/com.Fennera.paperWar");
                break;
            default:
                break;
        }
    }

    public void ShowOkDialog(string text, EventDelegate.Callback callback)
    {
        CloseLoading();
        NGUITools.SetActive(allGo, true);
        NGUITools.SetActive(okPanelGo, true);
        NGUITools.SetActive(yesPanelGo, false);
        // EventDelegate.Set replaces any earlier handler on the button, so only the latest
        // callback runs when it is pressed.
        EventDelegate.Set(okButton.onClick, callback);
        descriptionLabel.text = text;
        GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Dialog Box").SetEventAction("Show Ok Dialog: "+text));
    }

    /// <summary>
    /// Takes the same steps and logs the same analytics label as ShowOkDialog.
    /// </summary>
    public void ShowForceUpdate(string text, EventDelegate.Callback callback)
    {
        CloseLoading();
        NGUITools.SetActive(allGo, true);
        NGUITools.SetActive(okPanelGo, true);
        NGUITools.SetActive(yesPanelGo, false);
        EventDelegate.Set(okButton.onClick, callback);
        descriptionLabel.text = text;
        GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Dialog Box").SetEventAction("Show Ok Dialog: "+text));
    }

    /// <summary>
    /// Hides the frame and the wifi notice, which also turns a pending ShowDisconnect into a no-op.
    /// </summary>
    public void Close()
    {
        NGUITools.SetActive(allGo,false);
        NGUITools.SetActive(wifiGo ,false);
    }

	public void ShowYesDialog(string text, EventDelegate.Callback yesCallback, EventDelegate.Callback noCallback)
	{
        CloseLoading();
        NGUITools.SetActive(allGo, true);
        NGUITools.SetActive(okPanelGo, false);
        NGUITools.SetActive(yesPanelGo, true);
        // Both buttons get new handlers together, so a yes/no dialog never runs callbacks left
        // over from an earlier one.
        EventDelegate.Set(yesButton.onClick, yesCallback);
		EventDelegate.Set(noButton.onClick, noCallback);
        descriptionLabel.text = text;
        GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Dialog Box").SetEventAction("Show YN Dialog: "+text));
    }


    public void ShowNoResponse()
    {
        CloseLoading();
        NGUITools.SetActive(allGo, true);
        NGUITools.SetActive(okPanelGo, true);
        NGUITools.SetActive(yesPanelGo, false);
        // Wires the OK button to Close, so dismissing this dialog just hides it.
        EventDelegate.Set(okButton.onClick, Close);
        descriptionLabel.text = Localization.Get("noResponse");
        GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Dialog Box").SetEventAction("Show Ok Dialog: NO RESPONSE ON SERVER!"));
    }



}
