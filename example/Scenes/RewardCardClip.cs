// Plays the part of the chest reward card's reveal animation clip (absent here): each time OpenChestManager turns
// the card on, the clip "plays" for a moment at its animator's speed and fires its end event
// (UIAnimationEnd.ActiveAllowNextCard), which lets the next tap reveal the next card.
using UnityEngine;

namespace Example.Scenes
{
    public class RewardCardClip : MonoBehaviour
    {
        public float length = 0.5f;
        private float _playing = -1f;

        private void OnEnable()
        {
            _playing = length;
        }

        private void Update()
        {
            if (_playing >= 0f)
            {
                _playing -= Time.deltaTime * GetComponent<Animator>().speed;
                if (_playing < 0f)
                {
                    GetComponent<UIAnimationEnd>().ActiveAllowNextCard();
                }
            }
        }
    }
}
