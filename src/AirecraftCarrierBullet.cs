/*
 * Flies a bullet from a stored start position along its right vector, then stops and fires at
 * nearby enemies. Once the delay runs out, each frame moves it until its TrueSync x position is
 * within 0.1 of zero. It then spawns a sensing object once, and that object's AircraftSee children
 * feed hits into AddTarget. One second later the sensing object is destroyed and a SniperBullet is
 * fired at each collected target, one per second; three seconds after that, all child bullets are
 * removed and Restart returns the bullet to its start. Each move step also schedules a restart if
 * the sprite is off screen a second later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TrueSync;
using UnityEngine;

public class AirecraftCarrierBullet : Bullet
{
    /// <summary>
    /// Speed factor in each move step, multiplied by fixedDeltaTime and
    /// GameConstants.FixedFrameSpeed.
    /// </summary>
    [SerializeField] int bulletSpeed = 1;

    [SerializeField] TSQuaternion _direction;
    public TSQuaternion Direction { get { return _direction; } set { _direction = value; } }
    [SerializeField] TSTransform trans;

    bool _reset;
    /// <summary>
    /// Seconds before the bullet starts moving. OnEnable sets it to 0.1 and each loop pass
    /// subtracts fixedDeltaTime; while it is positive, the bullet is held at firstPos.
    /// </summary>
    public FP delay;

    [SerializeField] GameObject _seeGo;
    /// <summary>
    /// Instance of _seeGo spawned when the bullet stops; ShootToArmies disables and destroys it one
    /// second later.
    /// </summary>
    GameObject _seeCatchGo;
    [SerializeField] GameObject _bulletShoot;

    /// <summary>
    /// Restart invokes resetJet and OnEnable invokes startJet directly, so both must be assigned
    /// before the bullet is enabled.
    /// </summary>
    public Action resetJet;
    public Action startJet;

    /// <summary>
    /// Spawn and reset point, taken from the TrueSync position in Start once the transform is
    /// initialized.
    /// </summary>
    [SerializeField] TSVector firstPos;

    /// <summary>
    /// Makes sure the sensing object is spawned only once per flight; OnEnable clears it.
    /// </summary>
    bool _stop;

    /// <summary>
    /// Hit parts collected for the current flight: only body or head objects of living enemy
    /// armies, at most one per army.
    /// </summary>
    [SerializeField] List<GameObject> _targets = new List<GameObject>();


    /// <summary>
    /// Unity calls OnEnable before Start on the first activation, so that first pass uses the
    /// serialized firstPos; later enables use the value Start recorded.
    /// </summary>
    public override void OnEnable()
    {
        base.OnEnable();
        delay = 0.1f;
        if (trans.Initialized)
        {
            // Restart disables the TrueSync transform, so it is switched back on here before the
            // pose is reset.
            trans.enabled = true;
            trans.rotation = Direction;
            trans.position = firstPos;
        }
        AddFire();
        _targets.Clear();
        _stop = false;
        startJet();
        StartCoroutine(UpdateCorotine());
    }

    public override void Start()
    {
        base.Start();
        if (trans.Initialized)
        {
            // Recorded once, and trans.firstPosition receives the same value.
            firstPos = trans.position;
            trans.firstPosition = firstPos;
        }
    }

    /// <summary>
    /// Set to true from the grandparent Army's rotateMode at the moment the bullet stops.
    /// </summary>
    bool rotateMode;

    /// <summary>
    /// Wires AddTarget into the AircraftSee on each direct child of the sensing object, so every
    /// child must carry that component; then it starts the firing sequence.
    /// </summary>
    void FillSeeActions(GameObject go)
    {
        for (int i = 0; i < go.transform.childCount; i++)
        {
            go.transform.GetChild(i).GetComponent<AircraftSee>().onHit = AddTarget;
        }
        StartCoroutine(ShootToArmies());
    }

    IEnumerator ShootToArmies()
    {
        // This one-second wait is the window in which the sensing colliders can report targets.
        yield return new WaitForSeconds(1);
        ColliderManager.SetActiveColider(_seeCatchGo, false);
        Destroy(_seeCatchGo);

        if (_targets.Count > 0)

            for (int i = 0; i < _targets.Count; i++)
            {
                var aim = TSQuaternion.Euler(0, 0, 0);

                //Flip Mode
                if (rotateMode)
                {
                    aim = TSQuaternion.Euler(0, 0, 180);
                }

                // Atan2 of bullet minus target points away from the target, so 180 is added. For a
                // target directly to the left, atan2(0, positive) = 0, giving 180 degrees.
                aim = TSQuaternion.Euler(0, 0, (FP.Atan2((FP)((transform.position.y) - (_targets[i].transform.position.y)), (FP)((transform.position.x) - (_targets[i].transform.position.x))) * FP.Rad2Deg) + 180);



                // Each shot is parented to this bullet, which lets RemoveAllBullets clear it
                // later.
                var shot = NGUITools.AddChild(gameObject.transform, _bulletShoot).GetComponent<SniperBullet>();
                shot.name = "AJetBullet";
                ColliderManager.SetActiveColider(shot.gameObject, true);
                shot.Set(PlayerType, Damage, ArmyName);
                shot.SetSlots(Slots);
                // The shot's first child gets the same owner, damage and army name as the shot.
                shot.transform.GetChild(0).GetComponent<Bullet>().Set(PlayerType, Damage, ArmyName);
                // Range is the Unity-space distance to the target at firing time.
                shot.Rang = Vector3.Distance(_targets[i].transform.position, transform.position);
                shot.Target = aim;
                shot.Run = true;

                // With two targets, shots go out at 1 and 2 seconds, and removal plus Restart come
                // at 6 seconds. With no targets, Restart comes at 4 seconds.
                yield return new WaitForSeconds(1);
            }
        yield return new WaitForSeconds(3);
        RemoveAllBullets();
        Restart();
    }

    void RemoveAllBullets()
    {
        // Destroy takes effect after the current frame, so childCount stays the same during the
        // loop and every child is removed.
        if (transform.childCount > 0)
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                Destroy(transform.GetChild(i).gameObject);
            }
        }
    }

    /// <summary>
    /// A hit is kept only if its parent has an Army of another player type, it is not already
    /// listed, it is named body or head, no part of the same parent is listed, and the army is
    /// alive. For example, a head hit after that enemy's body was listed is ignored.
    /// </summary>
    void AddTarget(GameObject go)
    {
        var army = go.transform.parent.GetComponent<Army>();
        if (army && army.PlayerType != PlayerType && !HasInstance(go))
        {
            if (go.name == "body" || go.name == "head")
            {

                if (!HasParentName(go))
                {

                    if (!IsDead(go))
                    {
                        _targets.Add(go);
                    }
                }
            }
        }
    }

    bool IsDead(GameObject go)
    {
        // An object without an Army parent counts as alive.
        var army = go.transform.parent.GetComponent<Army>();
        if (army)
        {
            // Either the Dead flag or zero or negative health marks the army as dead.
            if (army.Dead || army.Health <= 0)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Identity check by instance ID, so a repeated hit on the same object is dropped.
    /// </summary>
    bool HasInstance(GameObject go)
    {
        if (_targets.Count > 0)
        {
            for (int i = 0; i < _targets.Count; i++)
            {
                if (_targets[i].GetInstanceID() == go.GetInstanceID())
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Compares parent instance IDs, so two parts of one army count as the same target.
    /// </summary>
    bool HasParentName(GameObject go)
    {
        for (int i = 0; i < _targets.Count; i++)
        {
            if (_targets[i].transform.parent.GetInstanceID() == go.transform.parent.GetInstanceID())
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Polls once per frame at end of frame, and each pass steps by Time.fixedDeltaTime rather than
    /// the frame's own time.
    /// </summary>
    IEnumerator UpdateCorotine()
    {
        while (true)
        {
            if (trans.Initialized)
            {
                delay -= Time.fixedDeltaTime;
                if (delay <= 0)
                {
                    // Movement continues until the x coordinate is within 0.1 of zero, which is
                    // where the bullet stops to look for targets.
                    if (Mathf.Abs((float)trans.position.x) > 0.1f)
                    {
                        trans.rotation = Direction;
                        trans.position += trans.right * Time.fixedDeltaTime * bulletSpeed * GameConstants.FixedFrameSpeed;
                        // Every move step starts its own visibility check.
                        StartCoroutine(VisibleDelay());
                    }
                    else if (!_stop)
                    {
                        _stop = true;
                        var q = Quaternion.Euler(0, 0, 0);
                        // Requires an Army component on the grandparent transform.
                        if (transform.parent.parent.GetComponent<Army>().rotateMode)
                        {
                            rotateMode = true;
                            q = Quaternion.Euler(0, 0, 180);
                        }

                        //To See
                        _seeCatchGo = Instantiate(_seeGo, gameObject.transform.position, q);
                        // The sensing object is spawned at the bullet's world position, turned 180
                        // degrees in flip mode, and its colliders are enabled before AddTarget is
                        // wired in.
                        ColliderManager.SetActiveColider(_seeCatchGo, true);
                        FillSeeActions(_seeCatchGo);

                    }
                }
                else
                {
                    // Until the delay expires, the bullet is pinned to its start pose every frame.
                    trans.rotation = Direction;
                    trans.position = firstPos;
                }
            }
            yield return new WaitForEndOfFrame();
        }
    }

    IEnumerator VisibleDelay()
    {
        yield return new WaitForSeconds(1);
        var render = GetComponent<SpriteRenderer>();
        // Only a sprite that is off screen a second after a move step counts as a lost bullet.
        if (!render.isVisible)
        {
            onLooseBullet();
            Restart();
        }
    }

    /// <summary>
    /// Runs the base Restart first, then resets the TrueSync pose to the start with zero rotation.
    /// It disables the collider and the TrueSync transform, and finally zeroes the Unity local pose
    /// relative to the parent.
    /// </summary>
    public override void Restart()
    {
        base.Restart();
        resetJet();
        trans.position = firstPos;
        trans.rotation = TSQuaternion.Euler(TSVector.zero);
        overScreen();
        ColliderManager.SetActiveColider(this.gameObject, false);
        trans.enabled = false;
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.Euler(Vector3.zero);
    }
}
