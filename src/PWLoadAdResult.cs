// Result of loading a rewarded video (TaplighManager.LoadAd).
public enum PWLoadAdResult
{
    AD_READY,
    NO_AD_READY
}
