// Result of showing a rewarded video (TaplighManager.ShowAd); AD_VIEW_COMPELETE earns the reward.
public enum PWShowAdResult
{
    CANCLE,
    AD_VIEW_COMPELETE
}
