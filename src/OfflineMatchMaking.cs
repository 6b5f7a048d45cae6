/*
 * Switches straight to an offline match whenever the object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class OfflineMatchMaking : MonoBehaviour {

    void OnEnable() {
        MatchManager.ONLINE = false;
        GlobalManager.Instance.GoToMatch();
    }
}
