/*
 * Runs a scripted in-match tutorial as a sequence of TutorialJob steps, with TutorialIndex
 * pointing at the current step. Start registers both teams' armies with MatchManager, starts the
 * first job and listens to Helper.Release. A release inside the job's rotation range locks
 * shooting. Three seconds later it becomes the opponent's turn and the bot may attack, and eight
 * seconds after that the player gets control back. A release outside the range restarts the
 * bullets and shows a retry message.
 */
using System.Collections;
using System.Collections.Generic;
using Server;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MatchTutorialsManager : MonoBehaviour {

    /// <summary>
    /// Set from a valid release until ChangeBotToPlayer gives control back; while it is set,
    /// CheckHelper ignores releases.
    /// </summary>
    private bool opponentTurn = false;

    [SerializeField] private TutorialMission tutorialMission;
    [SerializeField] private AngrySoldier angrySoldier;
    [SerializeField] private GameObject alarmGo;
    [SerializeField] private UILabel alarmLabel;
    [SerializeField] private Transform root;
    [SerializeField] private TutorialJob[] tutorialJobs;
    /// <summary>
    /// Static, so the index survives scene reloads; Start resets it when the tutorial starts
    /// again.
    /// </summary>
    public static int TutorialIndex = 0;

    [SerializeField] private GameObject opponentTurnGo, playerTurnGo, leftTeam, rightTeam;
    [SerializeField] private GameObject[] helpers;

    /// <summary>
    /// currentSound indexes the current job's tutorialSound and is reset by NextTutorial. tutHelper
    /// picks the next helper to show and is not reset in this class.
    /// </summary>
    private int currentSound = 0, tutHelper = 0;

    void Start () {
        TutorialIndex = 0;
        AddArmy ();
        // Assumes there is at least one job and that it has at least one sound.
        tutorialJobs[0].onStart.Invoke ();
        tutorialJobs[0].tutorialSound[0].SetActive (true);
        // CheckHelper runs on each Helper.Release until this manager is destroyed.
        Helper.Release += CheckHelper;
    }

    private void OnDestroy () {
        Helper.Release -= CheckHelper;
    }
    private void AddArmy () {
        // Rebuilds the static list, left team first. The Army sits on the first child of each team
        // member.
        MatchManager.Armies = new List<Army> ();
        for (int i = 0; i < leftTeam.transform.childCount; i++) {
            MatchManager.Armies.Add (leftTeam.transform.GetChild (i).GetChild (0).GetComponent<Army> ());
        }
        for (int i = 0; i < rightTeam.transform.childCount; i++) {
            MatchManager.Armies.Add (rightTeam.transform.GetChild (i).GetChild (0).GetComponent<Army> ());
        }
    }

    private void ShowDialog () {

    }
    private void CloseDialog () {
    }
    private void ShowError () {
        NGUITools.SetActive (alarmGo, true);
        alarmLabel.text = Localization.Get ("tryAgain");
    }

    private void CheckHelper () {
        if (opponentTurn) { return; }

        // Example with downRange 10 and upRange 20: a rotation of 15 passes as it is, 24 passes
        // and is set to 20, 7 passes and is set to 10, and 27 or 3 counts as a miss.
        if (Helper.rotationZ <= tutorialJobs[TutorialIndex].upRange &&
            Helper.rotationZ >= tutorialJobs[TutorialIndex].downRange) {
            ChangeTurn ();
            foreach (GameObject go in helpers) {
                go.SetActive (false);
            }
        } else if (Helper.rotationZ <= tutorialJobs[TutorialIndex].upRange + 6 &&
            Helper.rotationZ >= tutorialJobs[TutorialIndex].downRange) {
            ChangeTurn ();
            Helper.SetRotation (tutorialJobs[TutorialIndex].upRange);
            foreach (GameObject go in helpers) {
                go.SetActive (false);
            }
        } else if (Helper.rotationZ <= tutorialJobs[TutorialIndex].upRange &&
            Helper.rotationZ >= tutorialJobs[TutorialIndex].downRange - 6) {
            Helper.SetRotation (tutorialJobs[TutorialIndex].downRange);
            ChangeTurn ();
            foreach (GameObject go in helpers) {
                go.SetActive (false);
            }
        } else {
            // On a miss, the turn stays with the player.
            StartCoroutine (deactiveBullets ());
        }

    }

    private void ChangeTurn () {
        // Shooting stays off until ChangeBotToPlayer turns it back on, and opponentTurn blocks
        // further releases until then.
        MatchManager.CAN_SHOOT = false;
        opponentTurn = true;
        StartCoroutine (ChangeTurnDelay ());
    }

    private IEnumerator ChangeTurnDelay () {
        yield return new WaitForSeconds (3f);

        // Each turn change moves to the next sound and hides the previous one. Once past the last
        // sound, the last one stays shown.
        currentSound++;
        if (currentSound < tutorialJobs[TutorialIndex].tutorialSound.Length) {
            tutorialJobs[TutorialIndex].tutorialSound[currentSound - 1].SetActive (false);
            tutorialJobs[TutorialIndex].tutorialSound[currentSound].SetActive (true);
        }

        MatchManager.TURN_NUMBER++;
        NGUITools.SetActive (opponentTurnGo, true);
        NGUITools.SetActive (playerTurnGo, false);

        // A job with health-check entries advances only when all of them are dead. A job without
        // any advances at this turn change.
        if (tutorialJobs[TutorialIndex].helathCheck.Length != 0) {

            if (deadCompelete) {
                NextTutorial ();
            }
        } else {
            NextTutorial ();
        }

        if (opponentTurn) {
            yield return new WaitForSeconds (1f);
            // Reads the job after any advance above, so the newly started job's bot is the one
            // that may attack.
            if (tutorialJobs[TutorialIndex].botArmy != null &&
                !tutorialJobs[TutorialIndex].botArmy.army.Dead) {
                tutorialJobs[TutorialIndex].botArmy.AttackToPosition ();
            }
        }

        StartCoroutine (ChangeBotToPlayer ());
    }

    /// <summary>
    /// True when every entry in the current job's helathCheck is Dead, and also when the list is
    /// empty.
    /// </summary>
    private bool deadCompelete {
        get {
            for (int i = 0; i < tutorialJobs[TutorialIndex].helathCheck.Length; i++) {
                if (!tutorialJobs[TutorialIndex].helathCheck[i].Dead) {
                    return false;
                }
            }
            return true;
        }
    }

    private IEnumerator ChangeBotToPlayer () {
        yield return new WaitForSeconds (8f);

        currentSound++;
        if (currentSound < tutorialJobs[TutorialIndex].tutorialSound.Length) {
            tutorialJobs[TutorialIndex].tutorialSound[currentSound - 1].SetActive (false);
            tutorialJobs[TutorialIndex].tutorialSound[currentSound].SetActive (true);
        }

        MatchManager.TURN_NUMBER++;
        MatchManager.CHANGE_TURN_NUMBER++;
        MatchManager.CAN_SHOOT = true;
        opponentTurn = false;
        NGUITools.SetActive (opponentTurnGo, false);
        NGUITools.SetActive (playerTurnGo, true);

        // Jobs can also advance here, so one shot cycle can move the tutorial forward twice.
        if (tutorialJobs[TutorialIndex].helathCheck.Length != 0) {

            if (deadCompelete) {
                NextTutorial ();
            }
        } else {
            NextTutorial ();
        }

        if (tutorialJobs[TutorialIndex].helpers.Length != 0) {
            // Shows one helper each time control returns, in order, and then stays on the last
            // one. Example with 3 helpers: 0, 1, 2, 2. With a single helper, tutHelper does not
            // move.
            tutorialJobs[TutorialIndex].helpers[Mathf.Min (tutHelper, tutorialJobs[TutorialIndex].helpers.Length - 1)].SetActive (true);
            if(tutorialJobs[TutorialIndex].helpers.Length > 1)
            tutHelper++;
        } 

    }

    private IEnumerator deactiveBullets () {
        // Every Bullet under root is restarted and shooting is re-enabled before the localized
        // retry message appears.
        yield return new WaitForEndOfFrame ();

        foreach (Bullet bullet in root.GetComponentsInChildren<Bullet> ()) {
            bullet.Restart ();
        }

        MatchManager.CAN_SHOOT = true;

        ShowError ();
    }

    public void showObject (GameObject armyGo) {
        NGUITools.SetActive (armyGo, true);
    }

    public void ShowAngrySoldier (string description) {
        // The angry mode comes from the current job, not from the caller.
        angrySoldier.Set (true, tutorialJobs[TutorialIndex].angryMode, description);

    }

    public void HideAngrySoldier () {
        angrySoldier.Set (false, false, "", true);
    }

    private void NextTutorial () {
        // At the last job nothing changes. Otherwise it hides every sound of the finished job,
        // runs the next job's onStart and shows that job's first sound.
        if (TutorialIndex < tutorialJobs.Length - 1) {
            currentSound = 0;
            for (int i = 0; i < tutorialJobs[TutorialIndex].tutorialSound.Length; i++) {
                tutorialJobs[TutorialIndex].tutorialSound[i].SetActive (false);
            }
            TutorialIndex++;
            tutorialJobs[TutorialIndex].onStart.Invoke ();
            tutorialJobs[TutorialIndex].tutorialSound[0].SetActive (true);
        }
    }

    public void TutorialEnd () {
        // Sends tutorial state 20 to the server, and loads the menu scene only inside the
        // completion callback.
        ServerManager.Instance.SetTutorailState (20, () => {
            SceneManager.LoadScene ("menu");
        });
    }

    private void Update () {

    }
}
