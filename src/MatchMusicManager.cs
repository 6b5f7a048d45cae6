/*
 * Plays match music as an endless playlist. Start picks a random index in clips, and whenever the
 * source is not playing, Update moves to the next clip, wrapping from the last back to 0, and
 * plays it. clips must hold at least one clip.
 */
using UnityEngine;

public class MatchMusicManager : MonoBehaviour
{
    [SerializeField] private AudioSource audioSource;

    [SerializeField] private AudioClip[] clips;

    private int clipIndex;
    
    
    // Start is called before the first frame update
    void Start()
    {
        clipIndex = Random.Range(0, clips.Length);
        
        audioSource.clip = clips[clipIndex];
        
    }

    // Update is called once per frame
    void Update()
    {
        if (!audioSource.isPlaying)
        {
            if (clipIndex < clips.Length - 1)
            {
                clipIndex++;
            }
            else
            {
                clipIndex = 0;
            }

            audioSource.clip = clips[clipIndex];
            
            audioSource.Play();
        }
    }
}
