// Plays the part of the menu notebook's page-turn animation clips (absent here): when NotebookEvents sets one of
// the animator's page bools, the clip "plays" for a moment, returns to idle and fires its AnimationEnd event.
using UnityEngine;

namespace Example.Scenes
{
    public class NotebookClip : MonoBehaviour
    {
        private static readonly string[] Clips = { "run", "next", "back", "info" };
        public float length = 0.5f;
        private float _playing = -1f;

        private void Update()
        {
            Animator animator = GetComponent<Animator>();
            // NotebookEvents.NextAlone plays the "showGame" state directly.
            if (animator.playedState == "showGame")
            {
                animator.playedState = null;
                _playing = length;
            }
            foreach (string clip in Clips)
            {
                if (animator.GetBool(clip))
                {
                    animator.SetBool(clip, false);
                    _playing = length;
                }
            }
            if (_playing >= 0f)
            {
                _playing -= Time.deltaTime;
                if (_playing < 0f)
                {
                    GetComponent<NotebookEvents>().AnimationEnd();
                }
            }
        }
    }
}
