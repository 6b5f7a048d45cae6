/*
 * Copies the player's achievement progress values into public counters that other code reads after
 * UpdateCounter runs; nothing in this class calls it, so until then every counter stays at zero.
 */
using Server;
using UnityEngine;

public class CounterManager : MonoBehaviour
{
    private static CounterManager _instance;

    public int killCount;

    public int victoryTandemCount;
    public int victoryCount;

    public int adCount;

    public int rpgKillCount;

    public int sniperKillCount;

    public int grenadeKillCount;

    public int doctorAliveCount;

    public int headShotCount;

    public int enginFixCount;

    public void UpdateCounter()
    {
        // Keeps the largest of the listed achievement values; for instance, values 50 and 312 give
        // 312.
        killCount = Mathf.Max(
            UserAchievement.FindOnUserAchievement("kill1000").value,
            UserAchievement.FindOnUserAchievement("kill50").value);

        victoryTandemCount=UserAchievement.FindOnUserAchievement("victory3").value;
        // Three-argument Mathf.Max uses the params overload and returns the largest of the three.
        victoryCount = Mathf.Max(
            UserAchievement.FindOnUserAchievement("victory50").value,
            UserAchievement.FindOnUserAchievement("victory100").value,
            UserAchievement.FindOnUserAchievement("victory500").value);

        adCount = UserAchievement.FindOnUserAchievement("ad100").value;

        rpgKillCount = UserAchievement.FindOnUserAchievement("killRpg20").value;

        headShotCount=UserAchievement.FindOnUserAchievement("victory250").value;

        sniperKillCount=UserAchievement.FindOnUserAchievement("kill20HumanbySniper").value;

        grenadeKillCount=UserAchievement.FindOnUserAchievement("destroy50ByGrenade").value;

        doctorAliveCount=UserAchievement.FindOnUserAchievement("alive160ampool").value;

        enginFixCount=UserAchievement.FindOnUserAchievement("engin400Vehicle").value;

        // Rereads victory3 only when it is positive; otherwise the value assigned above stays.
        if (UserAchievement.FindOnUserAchievement("victory3").value>0)
        {
            victoryTandemCount=UserAchievement.FindOnUserAchievement("victory3").value;
        }

    }

    /// <summary>
    /// Returns the instance recorded by the constructor, creating one when none has been recorded.
    /// </summary>
    public static CounterManager Instance
    {
        get { return _instance ?? (_instance = new CounterManager()); }
    }

    private CounterManager()
    {
        _instance = this;
    }

    void Start()
    {
    }
}
