/*
 * Runs the menu tutorial as a list of inspector-defined jobs, one per server tutorial state from
 * 20. Each step saves the state to the server, then DoJob logs the step and invokes that job's
 * onStart. After the last job, DoJob sets state 29, records the "tutEnd" achievement, turns off
 * tutorial mode and hides all children of this object.
 */
using Server;
using UnityEngine;
using UnityEngine.Events;
public class TutorialsManager : MonoBehaviour {
    [SerializeField]
    private MenuTutorialJob[] _tutorialJobs;

    [SerializeField]
    private int currentTutorialIndex;

    [SerializeField]
    private Animator _startegyHandAnimator;

    [SerializeField]
    private ChestObject _chestObject;

    static TutorialsManager _instance;

    public static TutorialsManager Instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType<TutorialsManager>();
            }

            return _instance;
        }
    }

    public void HandDragStart() {
        _startegyHandAnimator.SetBool("drag",true);
    }
    public void HandDragEnd() {
        _startegyHandAnimator.SetBool("drag", false);
    }

    TutorialsManager() {
        _instance = this;
    }

    /// <summary>
    /// Nothing happens from state 29 on. Otherwise the job index is the state minus 20, so state 23
    /// starts job 3.
    /// </summary>
    public void StartTutorial() {
        if (User.Instance.tut < 29) {
            currentTutorialIndex = User.Instance.tut - 20;
            DoJob();
        }
    }

    public void SaveTutorial(int tutState) {
        int tut = tutState;
        // Three states are sent as a different value, so 22 becomes 23, 25 becomes 24 and 26
        // becomes 27. currentTutorialIndex is not changed to match.
        switch (tut) {
            case 22:
                tut = 23;
                break;
            case 25:
                tut = 24;
                break;
            case 26:
                tut = 27;
                break;
        }
        DialogBox.Instance.ShowLoading();
        ServerManager.Instance.SetTutorailState(tut, DoJob);
    }

    private void DoJob() {
        DialogBox.Instance.CloseLoading();
        GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(new EventHitBuilder()
            .SetEventCategory("Tutorial")
            .SetEventAction((currentTutorialIndex + 20).ToString()));
        // An index past the last job ends the tutorial. For example, with nine jobs, index 9 goes
        // to the completion branch.
        if (currentTutorialIndex <= _tutorialJobs.Length - 1) {
            _tutorialJobs[currentTutorialIndex].onStart.Invoke();
        } else {
            ServerManager.Instance.SetTutorailState(29, () => {
                GoogleAnalyticManager.Instance.googleAnalytics.LogEvent(new EventHitBuilder()
                    .SetEventCategory("Tutorial")
                    .SetEventAction("Tutorial Compelete"));
                ServerManager.Instance.UpdateAchievemenet("tutEnd", 1, () => {
                    
                });
                GameConstants.TutorialMode = false;
                for (int i = 0; i < transform.childCount; i++)
                    NGUITools.SetActive(transform.GetChild(i).gameObject, false);
            });
        }
    }

    /// <summary>
    /// The index is increased before saving, so going from job 2 saves state 23.
    /// </summary>
    public void NextTutorial() {
        currentTutorialIndex++;
        SaveTutorial(currentTutorialIndex + 20);
    }

    public void OpenChest() {
        // Opens the first chest in User.Instance.chests, so the list must not be empty. The
        // tutorial moves on before the open-chest screen is shown.
        ServerManager.Instance.OpenChest(User.Instance.chests[0].ID, false, result => {
            NextTutorial();
            NGUITools.SetActive(OpenChestManager.Instance.gameObject, true);
            OpenChestManager.Instance.Set(result, true);
            _chestObject.Deactive();
        });
    }
}

[System.Serializable]
public class MenuTutorialJob {
    public UnityEvent onStart;
}
