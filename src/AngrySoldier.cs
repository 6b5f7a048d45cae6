/*
 * Sets a soldier speech popup in one call: the label shows the localized text for description, and
 * the flags toggle the angry mouth, the talk bubble and the soldier picture.
 */
using UnityEngine;

public class AngrySoldier : MonoBehaviour {
    [SerializeField] private UILabel label;
    [SerializeField] private GameObject angryMonth;
    [SerializeField] private GameObject talkGo;
    [SerializeField] private GameObject soldierPic;

    public void Set (bool talkState, bool angryMode, string description, bool hide = false) {
        label.text = Localization.Get (description);
        NGUITools.SetActive (angryMonth, angryMode);
        NGUITools.SetActive (talkGo, talkState);
        NGUITools.SetActive (soldierPic, !hide);
    }
}
