/*
 * Serializable tutorial settings: a bot army, helper objects, up and down ranges, sounds, a start
 * event and armies for health checks.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class TutorialJob {

    public ArmyTutorial botArmy;
    public GameObject[] helpers;
    public bool angryMode;
    public float upRange;
    public float downRange;
    public GameObject[] tutorialSound;
    public UnityEvent onStart;
    public Army[] helathCheck;
}
