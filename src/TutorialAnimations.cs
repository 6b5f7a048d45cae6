/*
 * Moves the shared tutorial index on by one on each call.
 */
using UnityEngine;

public class TutorialAnimations : MonoBehaviour {

    public void NextTutorial()
    {
        MatchTutorialsManager.TutorialIndex++;
    }

}
