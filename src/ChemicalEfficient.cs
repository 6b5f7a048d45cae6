/*
 * Lingering chemical effect that pulses one bomb collider per turn change after it was placed. Set
 * from a live bullet records the current turn as the start. Set from data restores the count and
 * turn numbers, and GetData saves them, preferring the live bullet's data when one exists. Update
 * watches the global turn number. On the first and second later turns, it enables the next bomb
 * for one second; after the second pulse, it stops the particles from looping and destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using strange.extensions.mediation.impl;
using UnityEngine;

public class ChemicalEfficentData
{
    public BulletData bulletData;
    public int count;
    public int tunrNumber;
    public int initTurnNumber;
}

public class ChemicalEfficent : MonoBehaviour
{
    public string prefixName;
    public float radius;

    [SerializeField] Bullet[] _bullets;

    public Bullet[] Bullets { get { return _bullets; } }

    [SerializeField] ParticleSystem[] _particleSystems;
    [SerializeField] GameObject[] _bombs;

    MatchManager _matchManager;

    [SerializeField] int _initTurnNumber;
    [SerializeField] int _currentTurnNumber;

    Bullet _bullet;
    BulletData _bulletData;

    int _count;

    /// <summary>
    /// Starts a fresh effect: count zero, start turn set to the current turn, and every sub-bullet
    /// given the owner, fake damage and army name.
    /// </summary>
    public void Set(Bullet currentBullet)
    {
        _count = 0;
        _bullet = currentBullet;

        foreach (var bullet in _bullets)
        {
            bullet.Set(currentBullet.PlayerType, currentBullet.FakeDamage, currentBullet.ArmyName);
        }

        _initTurnNumber = MatchManager.CHANGE_TURN_NUMBER;
        _currentTurnNumber = _initTurnNumber;

    }

    /// <summary>
    /// Restores a saved effect; _bullet is left as it was.
    /// </summary>
    public void Set(ChemicalEfficentData data, PlayerType playerType)
    {
        _count = data.count;
        _currentTurnNumber = data.tunrNumber;
        _initTurnNumber = data.initTurnNumber;
        _bulletData = data.bulletData;
        foreach (var bullet in _bullets)
        {
            bullet.Set(playerType, data.bulletData.fakeDamage, data.bulletData.armyName);
        }
    }

    public ChemicalEfficentData GetData
    {
        get
        {
            return new ChemicalEfficentData()
            {
                count = _count,
                initTurnNumber = _initTurnNumber,
                tunrNumber = _currentTurnNumber,
                bulletData = _bullet != null ? _bullet.GetData : _bulletData
            };
        }
    }

    /// <summary>
    /// With a start turn of 5: turn 6 gives a difference of 1, so count becomes 1 and _bombs[0]
    /// fires. Turn 7 gives 2, so _bombs[1] fires and the effect is destroyed a second later. A jump
    /// of three or more turns takes the else branch instead.
    /// </summary>
    void Update()
    {
        if (MatchManager.CHANGE_TURN_NUMBER > _currentTurnNumber)
        {
            _currentTurnNumber = MatchManager.CHANGE_TURN_NUMBER;
            if (_currentTurnNumber - _initTurnNumber < 3)
            {
                _count++;
                ColliderManager.SetActiveColider(_bombs[_count - 1], true);
                StartCoroutine(DeaciveBomb());
            }
            else
            {
                ColliderManager.SetActiveColider(_bombs[_count - 1], false);
                Destroy(gameObject);
            }
        }
    }

    IEnumerator DeaciveBomb()
    {
        yield return new WaitForSeconds(1);
        ColliderManager.SetActiveColider(_bombs[_count - 1], false);

        if (_count == 2)
        {
            // Only the first particle system is moved to the parent, so it outlives Destroy and,
            // no longer looping, finishes playing.
            _particleSystems[0].transform.parent = transform.parent;
            foreach (var part in _particleSystems)
            {
                var main = part.main;
                main.loop = false;
            }
            Destroy(gameObject);
        }
    }

}
