/*
 * Keeps this back button visible only in offline matches; Back returns to the "menu" scene.
 */
using MainMenuApiRequests;
using UnityEngine;
using UnityEngine.SceneManagement;

public class OfflineBack : MonoBehaviour
{
    private void Start()
    {
        if (!MatchManager.ONLINE)
            gameObject.SetActive(true);
        else
            gameObject.SetActive(false);
    }

    public void Back()
    {
        SceneManager.LoadScene("menu");
    }
}
