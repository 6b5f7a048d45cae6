// Plays the part of a blast's animation clip (absent here): shown, the blast lasts `length` seconds, then the
// clip's last event runs: AnimationDeactive.DeactiveCollider (the blast is switched off), or DestroyGo for a
// planted bomb's blast (the bomb is removed).
using UnityEngine;

namespace Example.Units
{
    public class ExplosionClip : MonoBehaviour
    {
        public float length = 0.5f;
        public bool destroy;
        private float _left;

        private void OnEnable()
        {
            _left = length;
        }

        private void Update()
        {
            _left -= Time.deltaTime;
            if (_left < 0f)
            {
                _left = float.MaxValue;
                AnimationDeactive events = GetComponent<AnimationDeactive>();
                if (destroy)
                {
                    events.DestroyGo();
                }
                else
                {
                    events.DeactiveCollider();
                }
            }
        }
    }
}
