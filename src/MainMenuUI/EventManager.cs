/*
 * Builds the main menu's scenario list and starts matchmaking requests from it. SetSenarios is the
 * entry point: with 10 or more wins it shows the main panel and, when MainManager.TOUR is set, a
 * tournament entry; otherwise it requests a normal match at once. Either way it then clears the
 * old rows, adds one row per scenario in MainManager.SCENARIOS, and starts a coroutine that lays
 * out the grid and resets the scroll view.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Server;
using UnityEngine;

namespace MainMenuUI
{
    public class EventManager : MonoBehaviour
    {
        /// <summary>
        /// Parent of the scenario rows; its UIGrid positions them and the UIScrollView on its
        /// parent scrolls them.
        /// </summary>
        [SerializeField] private GameObject tableParent;
        /// <summary>
        /// Template cloned once per scenario row.
        /// </summary>
        [SerializeField] private EventObject eventObject;
        [SerializeField] private MatchMakingManager matchMakingManager;
        [SerializeField] private GameObject mainGo;
        [SerializeField] private GameObject matchGo;
        [SerializeField] private MainManager mainManager;
        [SerializeField] private TournomentObject _tournomentObject;
        [SerializeField] private GameObject _tournomentPanel;

        // Destroy all child gameobject
        private void DestroyAll()
        {
            //Destroy previous gameobjects
            if (tableParent.transform.childCount > 0)
            {
                // Unity's Destroy takes effect only at the end of the frame, so childCount stays
                // fixed during this loop and every index stays valid.
                for (int index = 0; index < tableParent.transform.childCount; index++)
                {
                    Destroy(tableParent.transform.GetChild(index).gameObject);
                }
            }
        }

        // Request Normal game
        public void RequestNormal()
        {
            matchGo.GetComponent<MatchMakingManager>().Request("normal");
            mainManager.NextAlone(matchGo, mainGo);
        }

        // Request Turnomnet Game
        public void RequestTournomentMatch()
        {
            matchGo.GetComponent<MatchMakingManager>().Request("tour");
            mainManager.NextAlone(matchGo, _tournomentPanel);
        }

        // Show Tournement Panel
        public void ShowTournomentPanel()
        {
            mainManager.NextAlone(_tournomentPanel, mainGo);
        }

        /// <summary>
        /// With 9 wins this calls RequestNormal and switches panels before the list is built; with
        /// 10 it leaves the player on the main panel.
        /// </summary>
        public void SetSenarios()
        {
            //Turnomnet Start
            if (User.Instance.wins >= 10)
            {
                NGUITools.SetActive(_tournomentPanel, false);
                NGUITools.SetActive(mainGo, true);

                // The tournament entry is shown only when tournament data exists; clicking it
                // opens the tournament panel.
                if (MainManager.TOUR != null)
                {
                    NGUITools.SetActive(_tournomentObject.gameObject, true);
                    _tournomentObject.Set(MainManager.TOUR, ShowTournomentPanel);
                }
            }
            else
            {
                RequestNormal();
            }

            //Turnomnet Finish

            DestroyAll();

            // Sorted ascending by order, so rows appear in that sequence.
            List<Scenario> scenarios = MainManager.SCENARIOS.OrderBy(t => t.order).ToList();

            // Create game objects for relative scenario
            foreach (var senario in scenarios)
            {
                EventObject _eventObject = NGUITools.AddChild(tableParent, eventObject.gameObject)
                    .GetComponent<EventObject>();
                Scenario sn = senario;
                // The delegate captures sn, so each row checks and requests its own scenario.
                _eventObject.Set(senario, delegate
                {
                    // Trophies are checked before stars. For example, minimum_trophy 100 with 80
                    // trophies shows the lowTrophy message filled with 100, even when the player
                    // has enough stars.
                    if (sn.minimum_trophy <= Server.User.Instance.trophy)
                    {
                        if (sn.entrance_star <= User.Instance.star)
                        {
                            matchGo.GetComponent<MatchMakingManager>().Request(sn.name);
                            mainManager.NextAlone(matchGo, mainGo);
                            // Logs the entrance star cost only once both checks have passed and
                            // the request was sent.
                            GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(
                                new EventHitBuilder().SetEventCategory("Finance")
                                    .SetEventAction("Sink Star Enter to Scenario: " + sn.entrance_star));
                        }

                        else
                        {
                            DialogBox.Instance.ShowOkDialog(Localization.Get("lowStar"), DialogBox.Instance.Close);
                        }
                    }
                    else
                    {
                        DialogBox.Instance.ShowOkDialog(
                            string.Format(Localization.Get("lowTrophy"), sn.minimum_trophy),
                            DialogBox.Instance.Close);
                    }
                });
            }

            //Order game objects
            tableParent.GetComponent<UIGrid>().repositionNow = true;
            StartCoroutine(Reposition());
        }

        private IEnumerator Reposition()
        {
            // Waiting past the current frame lets the rows destroyed by DestroyAll disappear
            // before the grid lays out the new ones.
            yield return new WaitForSeconds(0.1f);
            tableParent.GetComponent<UIGrid>().Reposition();
            yield return new WaitForSeconds(0.1f);
            // Runs after the grid layout so the scroll view resets against the final bounds of the
            // rows.
            tableParent.transform.parent.GetComponent<UIScrollView>().ResetPosition();
        }
    }
}
