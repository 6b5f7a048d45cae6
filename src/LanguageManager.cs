/*
 * Defaults the saved Language preference to Persian when none is stored yet.
 */
using UnityEngine;

public class LanguageManager : MonoBehaviour {

	// Use this for initialization
	void Start () {
        if (!PlayerPrefs.HasKey("Language"))
        {
            PlayerPrefs.SetString("Language", "Persian");
        }
    }
}
