/*
 * Sends achievement progress to the server and tracks how many such requests are pending against
 * how many have answered. AddAchievement skips values the user's local list already meets or has
 * claimed. Otherwise it raises OnSendAction and counts a job, and in the server callback it writes
 * the new value locally, shows a dialog and counts a finished job, firing OnAchievementJobEnd once
 * the finished count catches up. SetAchievementJobZero resets both counts before a new batch.
 */
using System;
using Server;
using UnityEngine;
using Object = System.Object;

public class AchievementKeys : MonoBehaviour
{
    private static AchievementKeys _instance;

    public string[] achievementsKey;

    public System.Action OnSendAction = delegate { };

    public System.Action OnAchievementJobEnd = delegate { };


    [SerializeField] private int _achievementJobs;

    [SerializeField] private int _achievementJobsCompelete;

    public static AchievementKeys Instance => _instance ?? (_instance = FindObjectOfType<AchievementKeys>());

    /// <summary>
    /// The constructor records the instance; Instance otherwise falls back to searching the scene.
    /// </summary>
    AchievementKeys()
    {
        _instance = this;
    }

    public bool AhievementComplete
    {
        // With no jobs started both counts are zero, so this reads true.
        get { return _achievementJobsCompelete >= _achievementJobs; }
    }

    public void SetAchievementJobZero()
    {
        _achievementJobs = 0;
        _achievementJobsCompelete = 0;
    }

    public void AddAchievement(string achievementName, int number = 1)
    {
        if (CheckChangeAchievement(achievementName, number))
        {
            OnSendAction.Invoke();
            _achievementJobs++;
            var newNumber = number;
            ServerManager.Instance.UpdateAchievemenet(achievementName, newNumber, () =>
            {
                foreach (var achievem in User.Instance.achievements)
                {
                    if (achievem.achievement.key == achievementName)
                    {
                        achievem.value = newNumber;
                    }
                }

                DialogBox.Instance.ShowAchievementDialog(string.Format(Localization.Get("achievementAdd", true),
                    Localization.Get(achievementName, true), number));

                _achievementJobsCompelete++;
                if (AhievementComplete)
                    OnAchievementJobEnd.Invoke();
            });
        }
    }

    private bool CheckChangeAchievement(string achievementName, int number)
    {
        foreach (var achievem in User.Instance.achievements)
        {
            if (achievem.achievement.key == achievementName)
            {
                // A key missing from the user's list never matches here, so it is always sent.
                if (achievem.value >= number || achievem.has_claimed)
                {
                    return false;
                }
            }
        }

        return true;
    }
}
