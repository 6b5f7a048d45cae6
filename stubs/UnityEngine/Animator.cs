// Stand-in for UnityEngine.Animator (Unity engine): holds its bool parameters and speed (no animation runs).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public float speed { get; set; } = 1f;

        public void SetBool(string name, bool value)
        {
            bools[name] = value;
        }

        public bool GetBool(string name)
        {
            return bools.TryGetValue(name, out var v) && v;
        }

        // The state last given to Play, until the host's stand-in for its clip takes it.
        public string playedState { get; set; }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            playedState = stateName;
        }
    }
}
