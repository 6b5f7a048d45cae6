/*
 * Applies the saved volume levels when the scene starts. SetSfx runs first, so the music source,
 * which it also finds, ends up with the Music value.
 */
using UnityEngine;

public class MatchSettingManager : MonoBehaviour {
    [SerializeField] private AudioSource music;

    // Start is called before the first frame update
    void Start () {
        SetSfx ();
        SetMusic ();
    }

    private void SetMusic () {
        music.volume = PlayerPrefs.GetFloat ("Music");
    }

    private void SetSfx () {
        AudioSource[] sourcees = FindObjectsOfType<AudioSource> ();

        foreach (AudioSource src in sourcees) {
            src.volume = PlayerPrefs.GetFloat ("Sound");
        }
    }
}
