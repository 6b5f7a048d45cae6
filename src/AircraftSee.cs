/*
 * Relays each hit reported by the linked OnCol to onHit, passing only the hit object.
 */
using UnityEngine;

public class AircraftSee : MonoBehaviour
{

    [SerializeField] OnCol _onCol;

    public System.Action<GameObject> onHit;
    // Use this for initialization
    public void Start()
    {
        _onCol.hitAction = (go, cName) =>
        {
            onHit(go);
        };
    }
}
