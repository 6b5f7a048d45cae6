/*
 * Keeps one instance alive across scene loads: the first to start becomes Instance and later ones
 * destroy their own GameObject, so Instance is null before any Start.
 */
using UnityEngine;

public class GoogleAnalyticManager : MonoBehaviour
{
    public GoogleAnalyticsV4 googleAnalytics;
    private static GoogleAnalyticManager _instance;

    public static GoogleAnalyticManager Instance
    {
        get
        {
            return _instance;
        }
    }

    void Start()
    {
        DontDestroyOnLoad(this);

        if (_instance == null)
        {
            _instance = this;
        }
        else if (_instance != this)
        {
            Destroy(gameObject);
        }
    }
}
