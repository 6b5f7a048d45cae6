/*
 * Switches between the main menu and match root objects, starting on the menu, and is reached
 * through a lazily found static Instance.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GlobalManager : MonoBehaviour {

	[Header("SCENE")]
	public GameObject mainMenu;
	public GameObject match;

	public string matchName;

	private static GlobalManager _instance;
	public static GlobalManager Instance {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType<GlobalManager> ();
			}

			return _instance;
		}
	}

	/// <summary>
	/// Recording the instance at construction lets Instance skip the scene search.
	/// </summary>
	private GlobalManager () {
		_instance = this;
	}

	// Use this for initialization
	void Start () {
		NGUITools.SetActive(mainMenu, true);
		NGUITools.SetActive(match, false);
	}

	public void GoToMatch () {
		NGUITools.SetActive(mainMenu, false);
		NGUITools.SetActive(match, true);
	}

	public void GoToMenu () {
		// LoadScene takes effect later in the frame, so the toggles below still act on the current
		// scene's objects.
		SceneManager.LoadScene ("menu");
		NGUITools.SetActive(mainMenu, true);
		NGUITools.SetActive(match, false);
	}
}
