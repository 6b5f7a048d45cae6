/*
 * Lets a scene object carry a PlayerType, set in the Inspector or through the property.
 */
using UnityEngine;


public class Area :MonoBehaviour{

    [SerializeField] private PlayerType _playerType;

    public PlayerType PlayerType {
        get {
            return _playerType;
        }
        set {
            _playerType = value;
        }
    }
}
