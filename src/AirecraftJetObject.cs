/*
 * Makes this object follow another object's AirecraftCarrierBullet and later fly back to its
 * starting spot. After half a second, Start records the home position and hooks two callbacks:
 * startJet turns following on, and resetJet turns it off and starts the return. Update then copies
 * the followed position each frame, or moves toward home.
 */
using System.Collections;
using UnityEngine;

public class AirecraftJetObject : MonoBehaviour {
    private bool _follow, _run;
    [SerializeField]
    private GameObject _followGo;
    private Vector3 _firstPosition;
    // Use this for initialization
    private IEnumerator Start () {
        yield return new WaitForSeconds (.5f);
        _firstPosition = transform.position;

        var airecraft = _followGo.GetComponent<AirecraftCarrierBullet> ();
        airecraft.resetJet = () => {
            _follow = false;
            _run = true;
        };
        airecraft.startJet = () => {
            _follow = true;
        };
    }

    // Update is called once per frame
    void Update () {
        if (_follow) {
            transform.position = _followGo.transform.position;
        } else if (_run) {
            // Returns at one unit per second, mirrored on x while it travels.
            transform.position = Vector3.MoveTowards (transform.position, _firstPosition, 1f * Time.deltaTime);
            transform.localScale = new Vector3 (-1, 1, 1);
            // Within 0.04 units the jet snaps exactly home and its scale is restored.
            if (Vector3.Distance (transform.position, _firstPosition) < 0.04f) {
                _run = false;
                transform.position = _firstPosition;
                transform.localScale = new Vector3 (1, 1, 1);
            }
        }
    }
}
