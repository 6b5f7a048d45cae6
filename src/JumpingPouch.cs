using UnityEngine;

/// <summary>
/// Throws the pouch along curves over one unit of time, scaled by _speed, drifting sideways at
/// random.
/// </summary>
public class JumpingPouch : MonoBehaviour {

    #region Fields
    [SerializeField]
    private GameObject _pouch;
    [SerializeField]
    private AnimationCurve _yCurve;
    [SerializeField]
    private AnimationCurve _xCurve;
    [SerializeField]
    private AnimationCurve _rotationCurve;
    float _timer;
    [SerializeField]
    float _speed;
    [SerializeField]
    float _xRandom;
    float _xOffset;

    bool _run;
    #endregion


    #region UnityFunctions
    public void OnEnable()
    {
        _run = true;
        _timer = 0;
        // The curve is changed in place, so the last enable's offset is taken off before the last
        // x key moves to time 1 with a new random offset.
        float lastValue = _xCurve.keys[_xCurve.length - 1].value - _xOffset;
        _xOffset = Random.Range(-_xRandom, _xRandom);
        _xCurve.RemoveKey(_xCurve.length - 1);
        _xCurve.AddKey(1, lastValue + _xOffset);
    }

    private void Update()
    {

        if (!_run)
        {
            return;
        }
        _timer += Time.deltaTime * _speed;
        _pouch.transform.localPosition = new Vector3(_xCurve.Evaluate(_timer), _yCurve.Evaluate(_timer));
        _pouch.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, _rotationCurve.Evaluate(_timer)));

        // Evaluated once past 1 as well, then stops.
        if (_timer >= 1)
        {
            _run = false;

        }
    }
    #endregion
}
