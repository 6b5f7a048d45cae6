/*
 * Fills two leaderboards, one by trophies and one by wins, from server requests made once at
 * start, each with ranked rows and the player's own row. Every fill and every enable schedules
 * Reposition, which lays out both tables and resets both scroll views after short waits. Each
 * table therefore needs a UITable and a parent with a UIScrollView.
 */
using System.Collections;
using System.Collections.Generic;
using MainMenuUI;
using Server;
using UnityEngine;

public class LeaderboardManager : MonoBehaviour
{
    [SerializeField] private LeaderboardObject leaderboardObject;
    [SerializeField] private LeaderboardObject myLeaderboard1;
    [SerializeField] private LeaderboardObject myLeaderboard2;

    [SerializeField] private GameObject ratingLeaderboardParent;
    [SerializeField] private GameObject winsLeaderboardParent;

   
    private void OnEnable()
    {
        StartCoroutine(Reposition());
    }

    void Start()
    {
        // The two requests are independent; either callback may arrive first, and each one lays
        // out both tables again.
        ServerManager.Instance.GetLeaderboardTrophies(SetRaiting);
        ServerManager.Instance.GetLeaderboardWins(SetWins);
    }


    private void SetRaiting(LeaderboardResult leaderboardResult)
    {
        try
        {
            // Ranks start at 1 and follow the order in which the server returns the entries.
            int i = 1;

            foreach (var lp in leaderboardResult.result)
            {
                NGUITools.AddChild(ratingLeaderboardParent, leaderboardObject.gameObject)
                    .GetComponent<LeaderboardObject>().Set(lp, i,true);
                i++;
            }

            myLeaderboard1.Set(leaderboardResult.self, true);
        }
        catch (System.Exception e)
        {
            // A throw partway through the list is logged, the rows built so far stay, and the
            // layout below still runs.
            Debug.LogError(e);
        }
        
        StartCoroutine(Reposition());
    }

    private void SetWins(LeaderboardResult leaderboardResult)
    {
        try
        {
            int i = 1;

            foreach (var lp in leaderboardResult.result)
            {
                NGUITools.AddChild(winsLeaderboardParent, leaderboardObject.gameObject)
                    .GetComponent<LeaderboardObject>().Set(lp, i,false);
                i++;
            }

            myLeaderboard2.Set(leaderboardResult.self, false);
        }
        catch (System.Exception e)
        {
            Debug.LogError(e);
        }
        
        StartCoroutine(Reposition());
    }

    IEnumerator Reposition()
    {
        // The first wait comes before the tables reposition, and the second before the scroll
        // views reset.
        yield return new WaitForSeconds(0.1f);
        ratingLeaderboardParent.GetComponent<UITable>().Reposition();
        winsLeaderboardParent.GetComponent<UITable>().Reposition();
        yield return new WaitForSeconds(0.1f);
        ratingLeaderboardParent.transform.parent.GetComponent<UIScrollView>().ResetPosition();
        winsLeaderboardParent.transform.parent.GetComponent<UIScrollView>().ResetPosition();
    }
}
