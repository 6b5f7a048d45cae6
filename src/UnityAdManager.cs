using System;
using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Wraps Unity Ads, handing each finished ad's result to the callback from the latest ShowAd.
/// </summary>
public class UnityAdManager : MonoBehaviour, IUnityAdsListener
{
    private string gameId = "YOUR_UNITY_ADS_GAME_ID";

    private static UnityAdManager _instance;
    public static UnityAdManager Instance
    {
        get
        {
            if (_instance == null)
            {
                // The private constructor sets _instance when Unity makes the scene component;
                // failing that, it is looked up among the active objects.
                _instance = FindObjectOfType<UnityAdManager>();
            }
            return _instance;
        }
    }
    private UnityAdManager()
    {
        _instance = this;
    }
    private bool testMode = false;
    Action<ShowResult> _onAdFinish;

    private void Start()
    {
        Advertisement.AddListener(this);
        Advertisement.Initialize(gameId, testMode);
    }

    public void OnUnityAdsDidFinish(string placementId, ShowResult showResult)
    {
        // Any placement that finishes calls the most recent callback, once: a listener left from
        // an earlier scene must not grant that ad's reward again.
        if (_onAdFinish != null)
        {
            var onAdFinish = _onAdFinish;
            _onAdFinish = null;
            onAdFinish(showResult);
        }
    }

    public void OnUnityAdsReady(string placementId)
    {
    }

    public void OnUnityAdsDidError(string message)
    {
    }

    public void OnUnityAdsDidStart(string placementId)
    {
    }

    /// <summary>
    /// Checks readiness only; it requests no ad.
    /// </summary>
    public void LoadAd(string placementId, Action onLoadAdReady, Action onAdNotReady = null)
    {
        if (Advertisement.IsReady(placementId))
        {
            onLoadAdReady();
        }
        else
        {
            if (onAdNotReady != null)
            {
                onAdNotReady();
            }
        }
    }

    public void ShowAd(string placementId, Action<ShowResult> onAdFinish)
    {
        _onAdFinish = onAdFinish;
        // Removing before adding keeps this listener registered a single time.
        Advertisement.RemoveListener(this);
        Advertisement.AddListener(this);
        Advertisement.Show(placementId);
    }
}
