/*
 * Counts down 30 seconds of frame time, then shows an ok dialog whose button closes it and loads
 * scene 1.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class TimeOutManager : MonoBehaviour
{
    void Update()
    {
        if (time > 0)
        {
            time-= Time.deltaTime;
            return;
        }
        DialogBox.Instance.ShowOkDialog(Localization.Get("opponentLeave2"), () => {

            DialogBox.Instance.Close();
            SceneManager.LoadScene(1);
        });
    }
    float time = 30;
}
