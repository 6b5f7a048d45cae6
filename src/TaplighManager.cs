/*
 * Wraps the Tapsell Plus SDK for rewarded video. Start initializes it, LoadAd requests an ad for a
 * zone and reports whether it is ready, and ShowAd shows it and maps the SDK callbacks to complete
 * or cancel. Instance falls back to a scene search.
 */
using System;
using UnityEngine;

public class TaplighManager : MonoBehaviour
{
    private Action<string, string> _onAdReady;

    private static TaplighManager _instance;
    public static TaplighManager Instance
    {
        get
        {
            if (_instance == null)
            {
                // FindObjectOfType finds only active objects and gives null if there is none.
                _instance = FindObjectOfType<TaplighManager>();
            }
            return _instance;
        }
    }
    private TaplighManager()
    {
        _instance = this;
    }
    private void Awake()
    {
        _instance = this;
    }

    private string _tapsellKey = "YOUR_TAPSELL_KEY";
    public string mainUnit = "YOUR_MAIN_ZONE_ID";
    public string matchUnit = "YOUR_MATCH_ZONE_ID";
    public string chestUnit = "YOUR_CHEST_ZONE_ID";

    private void Start()
    {
        TapsellPlusSDK.TapsellPlus.initialize(_tapsellKey);
    }

    public void LoadAd(string unitCode, Action<PWLoadAdResult, string> onAdReady)
    {

        // On success the callback gets the zone id from the SDK. On error it gets NO_AD_READY with
        // the requested unitCode, and the error message is printed.
        TapsellPlusSDK.TapsellPlus.requestRewardedVideo(unitCode, newZoneId =>
        {
            onAdReady(PWLoadAdResult.AD_READY, newZoneId);
        }, tapsellError =>
        {
            onAdReady(PWLoadAdResult.NO_AD_READY, unitCode);
            print($"Tapsell Error: {tapsellError.message}");
        });

    }

    public void ShowAd(string unitCode, Action<PWShowAdResult> onAdListener)
    {
        // Only the reward callback counts as complete; a close without the reward, or an error,
        // reports cancel. Opening reports nothing.
        bool rewarded = false;
        TapsellPlusSDK.TapsellPlus.showAd(unitCode, responseId =>
        {
        }, responseId =>
        {
            // The rewarded flag stops a close that follows the reward from also reporting cancel.
            if (!rewarded) onAdListener(PWShowAdResult.CANCLE);
        }, (responseId) =>
        {
            rewarded = true;
            onAdListener(PWShowAdResult.AD_VIEW_COMPELETE);

        }, error =>
        {
            onAdListener(PWShowAdResult.CANCLE);
        });
    }
}
