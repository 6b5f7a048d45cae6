/*
 * Holds a projectile's owner, army name, damage values and slots, and handles its lifetime in a
 * match. On enable it spawns an optional pouch at the spawn point, registers with MatchManager
 * when it belongs to the side whose turn it is, and turns on its OnCol after 12 frames. Set or
 * SetForce load the damage, and the _first fields keep a snapshot. Restart and DestroyBullet put
 * that snapshot back after ChangeDamage has lowered the values.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class Bullet : MonoBehaviour
{

    #region Fields

    [SerializeField]
    private string _armyName;
    [SerializeField]
    private bool dontDestroy;
    [SerializeField]
    private PlayerType _playerType;
    [SerializeField]
    private BulletType _bulletType;
    [SerializeField]
    private BulletDamageType _bulletDamageType;
    [SerializeField]
    private int _damage;
    [SerializeField]
    private int _armyDamage;
    [SerializeField]
    private int _fakeDamage;
    /// <summary>
    /// Snapshot of the three damages. All three at zero means no snapshot has been taken yet.
    /// </summary>
    int _firstDamage;
    int _firstArmyDamage;
    int _firstFakeDamage;
    public Action overScreen = () => { };
    public Action onLooseBullet = () => { };

    Vector3 _delta;
    int frame;
    #endregion
    #region public
    [SerializeField]
    private bool _explotionMode;
    [SerializeField]
    private GameObject fireAnim;
    [SerializeField]
    private GameObject fireParticle;

    public bool Endable;
    public bool isBomb;
    [SerializeField]
    private List<Slot> _slots;
    private Vector3 _firstPosition;
    [SerializeField]
    private GameObject _pouchGo;

    public List<Slot> Slots
    {
        get
        {
            return _slots;
        }
    }

    public void SetSlots(List<Slot> slots)
    {
        _slots = slots;
    }

    public BulletData GetData
    {
        get
        {
            // Builds a new object on every read, so changing it does not change the bullet.
            return new BulletData{armyDamage=_armyDamage,damage=_damage,fakeDamage=_fakeDamage,armyName=_armyName,bulletDamageType=_bulletDamageType,dontDestroy=dontDestroy,bulletType=_bulletType  };
        }
    }

    /// <summary>
    /// Replaces a slot with the same id and type, otherwise appends. For example, adding (1,A) to
    /// [(1,A)] leaves one slot, while adding (2,A) gives two.
    /// </summary>
    public void AddSlot(Slot slot)
    {
        int index = IndexOfSlot(slot);
        if (index > -1)
        {
            _slots[index] = slot;
        }else
        {
            _slots.Add(slot);
        }
    }

    int IndexOfSlot(Slot slot)
    {
        if (_slots.Count > 0)
        {
            return _slots.FindIndex(s => s.id == slot.id && s.type == slot.type);
        }
        return -1;
    }

    public string ArmyName
    {
        get
        {
            return _armyName;
        }

        set
        {
            _armyName = value;
        }
    }

    public int Damage
    {
        get
        {
            return _damage;
        }

        set
        {
            _damage = value;
        }
    }

    public int FakeDamage
    {
        get
        {
            return _fakeDamage;
        }

        set
        {
            _fakeDamage = value;
        }
    }

    public bool ExplotionMode
    {
        get
        {
            return _explotionMode;
        }

        set
        {
            _explotionMode = value;
        }
    }

    public int ArmyDamage
    {
        get
        {
            return _armyDamage;
        }

        set
        {
            _armyDamage = value;
        }
    }

    public PlayerType PlayerType
    {
        get
        {
            return _playerType;
        }

        set
        {
            _playerType = value;
        }
    }

    public BulletType BulletType
    {
        get
        {
            return _bulletType;
        }

        set
        {
            _bulletType = value;
        }
    }

    public BulletDamageType BulletDamageType
    {
        get
        {
            return _bulletDamageType;
        }

        set
        {
            _bulletDamageType = value;
        }
    }
    #endregion
    #region unityFunction

    public virtual void Start()
    {

    }
    public virtual void Awake()
    {
        // Only x and y are kept, so z becomes 0. Awake runs before OnEnable, so AddPouch uses this
        // saved spawn point.
        _firstPosition = new Vector3(transform.position.x, transform.position.y);
    }

    public virtual void OnEnable()
    {
        
        AddPouch();
        // Bombs and off-turn bullets are not counted. Restart and DestroyBullet call AddBulletEnd
        // only if the same test holds at that time.
        if(!isBomb && MatchManager.turn == PlayerType)
        {
            MatchManager.AddBulletStart(GetInstanceID());
        }

        frame = 0;
        // frame is reset here because the coroutine counts it up from 0 to 12 before it enables
        // OnCol.
        StartCoroutine(ActiveBullet());
    }

    IEnumerator ActiveBullet()
    {
        while (frame < 12)
        {
            yield return null;
            frame++;
        }
        // This passes at once, since the loop has already brought frame to 12.
        yield return new WaitUntil(() => frame >= 12);
        GetComponent<OnCol>().enabled = true;

    }

    public void AddPouch()
    {
        if (_pouchGo != null)
        {
            Instantiate(_pouchGo, _firstPosition, Quaternion.identity);
        }

    }

    public void AddFire()
    {
        if (fireAnim != null)
        {
            NGUITools.SetActive(fireAnim, true);
        }
        if (fireParticle != null)
        {
            // Turning on run and loop keeps the fire playing. RemoveFire only clears them and
            // leaves the object active, so the particles run out on their own.
            fireParticle.GetComponent<FireParticle>().run = true;
            fireParticle.GetComponent<ParticleSystem>().loop = true;
            fireParticle.SetActive(true);
        }
        
    }

    public void RemoveFire()
    {
        if (fireParticle != null)
        {
            fireParticle.GetComponent<FireParticle>().run = false;
            fireParticle.GetComponent<ParticleSystem>().loop = false;
        }
    }

    public virtual void Restart()
    {
        // Takes a snapshot if none exists yet, so that ResetDamages has values to restore.
        AddFirstDamages();
        OnCol col = GetComponent<OnCol>();
        if (col)
        {
            col.RemoveAllCol();
        }
        if (!isBomb && MatchManager.turn == PlayerType)
        {
            MatchManager.AddBulletEnd(GetInstanceID());
        }

        ResetDamages();
    }

    /// <summary>
    /// Clears collisions, reports the end on the owner's turn and restores the starting damages. It
    /// does not deactivate or destroy the object itself.
    /// </summary>
    public virtual void DestroyBullet()
    {
        AddFirstDamages();
        OnCol col = GetComponent<OnCol>();
        if (col)
        {
            col.RemoveAllCol();
        }
        if (!isBomb && MatchManager.turn == PlayerType)
        {
            MatchManager.AddBulletEnd(GetInstanceID());
        }
        ResetDamages();
    }
    void ResetDamages()
    {
        _fakeDamage = _firstFakeDamage;
        _armyDamage = _firstArmyDamage;
        _damage = _firstDamage;
    }
    public virtual void OnEnd()
    {
        
    }

    public void Deactive()
    {
        ColliderManager.SetActiveColider(gameObject, false);
    }

    /// <summary>
    /// dontDestroy bullets keep their own damage, and only the name, owner and armyDamage change.
    /// Otherwise the damage goes to _damage, or to _fakeDamage in explosion mode, and a snapshot is
    /// taken only if none exists.
    /// </summary>
    public void Set(PlayerType type,int damage,string armyName)
    {

        _armyName = armyName;
        _playerType = type;
        _armyDamage = damage;
        if (dontDestroy)
        {
            return;
        }

        if (!_explotionMode)
        {
            _damage = damage;
        }
        else
        {
            _fakeDamage = damage;
        }

        AddFirstDamages();
        
    }

    /// <summary>
    /// Like Set, but it overwrites the snapshot, so later resets return to these values. The early
    /// return for dontDestroy skips that.
    /// </summary>
    public void SetForce(PlayerType type, int damage, string armyName)
    {

        _armyName = armyName;
        _playerType = type;
        _armyDamage = damage;
        if (dontDestroy)
        {
            return;
        }

        if (!_explotionMode)
        {
            _damage = damage;
        }
        else
        {
            _fakeDamage = damage;
        }

        _firstDamage = _damage;
        _firstArmyDamage = _armyDamage;
        _firstFakeDamage = _fakeDamage;

    }

    void AddFirstDamages()
    {
        if(_firstDamage==0 && _firstArmyDamage == 0 && _firstFakeDamage == 0)
        {
            _firstDamage = _damage;
            _firstArmyDamage = _armyDamage;
            _firstFakeDamage = _fakeDamage;
        }
    }
    /// <summary>
    /// Example: with _damage at 5, ChangeDamage(0) snapshots 5, stores 0 and calls DestroyBullet,
    /// whose ResetDamages puts _damage back to 5.
    /// </summary>
    public void ChangeDamage(int newDamage)
    {
        AddFirstDamages();
        if (!_explotionMode)
        {
            _damage = newDamage;
        }
        else
        {
            _fakeDamage = newDamage;
        }

        if (newDamage < 1)
        {
            DestroyBullet();
        }
    }
    #endregion


}

/// <summary>
/// Plain copy of a bullet's values, filled by Bullet.GetData.
/// </summary>
public class BulletData
{
    public int damage;
    public int armyDamage;
    public int fakeDamage;
    public string armyName;
    public bool dontDestroy;
    public BulletType  bulletType;
    public BulletDamageType bulletDamageType;
}
