/*
 * Puts a mission's text on its label, and Compelete switches on the completion object through
 * NGUITools.SetActive.
 */
using UnityEngine;

public class TutorialMission : MonoBehaviour {

    #region Fields
    [SerializeField]
    private UILabel text;
    [SerializeField]
    private GameObject compeleteGo;

    #endregion
    #region public
    #endregion

    #region UnityFunction

    public void Set(string mision)
    {
        text.text = mision;
    }

    public void Compelete()
    {
        NGUITools.SetActive(compeleteGo, true);
    }
    #endregion


}
