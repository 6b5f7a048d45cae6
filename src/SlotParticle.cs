/*
 * Destroys its own object when the origin army is dead. It is also destroyed when the target army
 * dies if _destroyOnDead is set, or when the turn number passes _expireTurn if it is not.
 */
using UnityEngine;

public class SlotParticle : MonoBehaviour {

    [SerializeField]
    private Army _army;
    [SerializeField]
    private Army _originArmy;
    [SerializeField]
    private int _expireTurn;
    [SerializeField]
    private bool _destroyOnDead;

    public void Set(Army army, Army originArmy, int expireTurn)
    {
        _army = army;
        _originArmy = originArmy;
        _expireTurn = expireTurn;
    }

    void Update () {

        if (_destroyOnDead)
        {
            if (_army.Dead)
            {
                Destroy(gameObject);
            }
        }else
        {
            // The test is strictly less-than: with _expireTurn at 5 the object stays through turn
            // 5 and goes once the number reaches 6.
            if (_expireTurn < MatchManager.CHANGE_TURN_NUMBER)
            {
                Destroy(gameObject);
            }
        }

        if (_originArmy.Dead)
        {
            Destroy(gameObject);
        }
    }
}
