/*
 * Hands out one particle system from a serialized array by a settable index, which resets to the
 * first element whenever the object is enabled.
 */
using UnityEngine;

public class ParticleManager : MonoBehaviour {

    [SerializeField] ParticleSystem[] _particles;
    [SerializeField] int _lastIndex;

    void OnEnable() {
        _lastIndex = 0;        
    }

    public int LastIndex {
        get {
            return _lastIndex;
        }

        set {
            _lastIndex = value;
        }
    }

    public ParticleSystem GetParticle {
        get {
            return _particles[_lastIndex];
        }
    }
}
