/*
 * Army unit that aims its first bullet through a drag helper, reduces enemy bullets caught by its
 * radar, and turns a pipe toward tracked enemy bullets. Start installs the radar callback and, one
 * second later, collects enemy bullets whose names the radar lists; Update then checks health and
 * re-aims the pipe each frame. Aiming follows two paths: offline the helper release fires
 * directly, online the aim is sent as JSON and ShowOnline replays it with a fake helper animation
 * before firing. OnCollision applies damage by bullet type and owner, using lasCol to ignore
 * repeat hits for half a second.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using TrueSync;
using UnityEngine;
using Random = UnityEngine.Random;

public class Antiaircraft : Army
{
    [SerializeField] private Helper helper;

    [SerializeField] private Radar _radar;

    [SerializeField] private GameObject _destroyBulletGo;

    SoldureBulletData soldureBulletData = new SoldureBulletData();

    /// <summary>
    /// Enemy bullet objects the pipe follows; filled once by FindAllTargetObject, and entries stay
    /// listed while inactive, where Follow skips them.
    /// </summary>
    [SerializeField] private List<GameObject> _targetBullets;

    [SerializeField] private GameObject _followPipe;

    private GameObject lasCol = null;

    IEnumerator Start()
    {
        // Runs for each radar hit, but only while this unit has health and only for the other
        // side's bullets.
        _radar.onHit = radarBullet =>
        {
            if (Health > 0 && radarBullet.PlayerType != PlayerType )
            {
                // The bullet's damage drops by this unit's Damage. Example: FakeDamage 50 and
                // Damage 20 pass 30 to ChangeDamage.
                var damnage = radarBullet.FakeDamage - Damage;

                OnAttack();
                bullets[0].AddFire();
                NGUITools.SetActive(_destroyBulletGo, true);

                Transform tr = radarBullet.transform;

                // The destroy effect is placed on the bullet's first child when it has one, else
                // on the bullet itself.
                if (tr.childCount > 0)
                {
                    tr = tr.GetChild(0);
                }

                _destroyBulletGo.transform.position = tr.position;

                radarBullet.ChangeDamage(damnage);
            }
        };
        // Start runs as a coroutine, so the target scan happens once, one second after the
        // callback is installed; bullets appearing later are not tracked.
        yield return new WaitForSeconds(1f);
        FindAllTargetObject();
    }

    private void FindAllTargetObject()
    {
        // Searches everything under the great-grandparent transform, inactive objects included, so
        // this needs three parent levels above the unit.
        var bullets = transform.parent.parent.parent.transform.GetComponentsInChildren<Bullet>(true);
        for (int i = 0; i < bullets.Length; i++)
        {
            for (int j = 0; j < _radar.BulletNames.Length; j++)
            {
                // A bullet is added once per matching BulletNames entry, so a repeated name adds
                // it twice.
                if (bullets[i].PlayerType != PlayerType && bullets[i].name == _radar.BulletNames[j])
                {
                    _targetBullets.Add(bullets[i].gameObject);
                }
            }
        }
    }

    void Update()
    {
        CheckHealth();
        Follow();
    }

    public void Follow()
    {
        if (_targetBullets.Count > 0)
        {
            // Each active target overwrites the rotation, so the last active one in the list
            // decides the aim. Atan2 of pipe minus target gives the direction from target to pipe,
            // and adding 180 flips it toward the target: a target straight to the right gives 180
            // plus 180, that is 0 degrees. Each target needs a child, whose position is used.
            for (int i = 0; i < _targetBullets.Count; i++)
            {
                if (_targetBullets[i].activeSelf)
                {
                    _followPipe.transform.rotation = Quaternion.Euler(new UnityEngine.Vector3(0f, 0f,
                        Mathf.Atan2(
                            _followPipe.transform.position.y - _targetBullets[i].transform.GetChild(0).position.y,
                            _followPipe.transform.position.x - _targetBullets[i].transform.GetChild(0).position.x) *
                        Mathf.Rad2Deg +
                        180f));
                }
            }
        }
    }


    public IEnumerator ShowFakeHelper(SoldureBulletData data, Action onShowFakeEnd)
    {
        // Only the Opponent plays the replay. The other side still gets the callback one frame later.
        if (PlayerType == PlayerType.Opponent)
        {
            Quaternion endQuaternion = Quaternion.identity;

            helper.fakeMode = true;
            NGUITools.SetActive(helper.gameObject, true);
            endQuaternion = new Quaternion((float) data.x, (float) data.y, (float) data.z, (float) data.w);
            float elapsedTime = 0;

            // rotateMode mirrors the aim, with base 180 and the received z negated, so z 40
            // becomes 140.
            var sign = 1;
            var rotate = 0f;
            if (rotateMode)
            {
                rotate = 180f;
                sign = -1;
            }

            // The first phase heads for a random angle within 20 degrees of the base and the
            // second for the real angle, so the replay looks like searching before locking on.
            var random = Random.Range(rotate - 20f, rotate + 20f);
            while (elapsedTime < GameConstants.ElapsedTimeFake1)
            {
                // Lerp is clamped, so the final frame of each phase, where the factor reaches 1,
                // lands exactly on its target.
                elapsedTime += Time.deltaTime;
                //Rotate helper to initial direction
                helper.transform.rotation = Quaternion.Lerp(helper.transform.rotation,
                    Quaternion.Euler(new UnityEngine.Vector3(transform.rotation.eulerAngles.x,
                        transform.rotation.eulerAngles.y, random + sign * endQuaternion.eulerAngles.z)), elapsedTime / GameConstants.ElapsedTimeFake1);
                yield return new WaitForEndOfFrame();
            }

            float elapsedTime2 = 0;
            while (elapsedTime2 < GameConstants.ElapsedTimeFake2)
            {
                elapsedTime2 += Time.deltaTime;
                //Rotate helper to initial direction
                helper.transform.rotation = Quaternion.Lerp(helper.transform.rotation,
                    Quaternion.Euler(new UnityEngine.Vector3(transform.rotation.eulerAngles.x,
                        transform.rotation.eulerAngles.y, rotate + sign * endQuaternion.eulerAngles.z)), elapsedTime2 / GameConstants.ElapsedTimeFake2);
                yield return new WaitForEndOfFrame();
            }

            // The aim is held for ElapsedTimeFake3, then the helper hides and firing proceeds
            // through the callback.
            yield return new WaitForSeconds(GameConstants.ElapsedTimeFake3);
            NGUITools.SetActive(helper.gameObject, false);
            onShowFakeEnd.Invoke();
        }
        else
        {
            yield return new WaitForEndOfFrame();
            onShowFakeEnd.Invoke();
        }
    }

    public override void ShowOnline(string data)
    {
        if (DragType == DragType.DRAGABLE)
        {
            var bData = JsonConvert.DeserializeObject<SoldureBulletData>(data);
            //Wait few second for helper shoot fake
            StartCoroutine(ShowFakeHelper(bData, () =>
            {
                // base.ShowOnline runs before the bullet is set up; the first bullet's
                // SoldureBullet then gets the received direction and CAN_SHOOT is cleared.
                base.ShowOnline(data);
                Component one = bullets[0];

                ColliderManager.SetActiveColider(one.gameObject, true);

                var q = new TSQuaternion(bData.x, bData.y, bData.z, bData.w);

                one.GetComponent<SoldureBullet>().Direction = q;
                MatchManager.CAN_SHOOT = false;
            }));
        }
    }

    public override void Cancel()
    {
        if (DragType == DragType.DRAGABLE)
            NGUITools.SetActive(helper.gameObject, false);

        //Cancel when drag card to other
    }

    public override void ShowHelper()
    {
        if (DragType == DragType.DRAGABLE)
        {
            // Offline the release fires immediately through OnAttack; online it only builds a
            // BulletOnlineData with a new GUID and this card's ID and passes it to sendData.
            if (!MatchManager.ONLINE)
            {
                helper.gameObject.SetActive(true);
                Bullet bullet = bullets[0];
                helper.onRelease = quaternion =>
                {
                    OnAttack();

                    ColliderManager.SetActiveColider(bullet.gameObject, true);

                    bullet.GetComponent<SoldureBullet>().Direction = quaternion;
                    MatchManager.CAN_SHOOT = false;
                };
            }

            else
            {
                helper.gameObject.SetActive(true);
                var oneBullet = bullets[0];

                helper.onRelease = quaternion =>
                {
                    SoldureBulletData data = new SoldureBulletData {x = quaternion.x, y = quaternion.y, z = quaternion.z, w = quaternion.w};
                    BulletOnlineData bullet = new BulletOnlineData
                    {
                        id = Guid.NewGuid().ToString(),
                        cardId = ID,
                        data = JsonConvert.SerializeObject(data)
                    };
                    sendData.Invoke(bullet);
                };
            }
        }
    }

    #region Col

    private bool isCol()
    {
        // Pairs include each col with itself, so a single non-empty lastCol is enough to return
        // true.
        foreach (var col in cols)
        {
            foreach (var col1 in cols)
            {
                if (col.lastCol.Intersect(col1.lastCol).Any())
                {
                    return true;
                }
            }
        }

        return false;
    }

    #endregion

    public override void OnDead()
    {
        base.OnDead();
    }

    public override void OnCollision(GameObject go, string colName)
    {
        // A dead unit returns before any damage or base.OnCollision.
        if (Dead) return;
        if (go.GetComponent<Bullet>())
        {
            Bullet bul = go.GetComponent<Bullet>();
            // Own-side ENGIN hits damage a VEHICLE unit; the type checks below still run
            // afterwards.
            if (bul.BulletDamageType == BulletDamageType.ENGIN && ArmyType == ArmyType.VEHICLE &&
                bul.PlayerType == PlayerType)
            {
                CalculateHealth(bul, false);
            }

            if (bul.BulletDamageType == BulletDamageType.AMPOOL)
            {
                if (ArmyType == ArmyType.HUMAN)
                {
                    // Own-side AMPOOL on a unit named Doctor exits early, also skipping
                    // base.OnCollision.
                    if (PlayerType == bul.PlayerType && name == "Doctor")
                        return;
                    // Restart happens on every AMPOOL hit to a HUMAN; only the damage is gated by
                    // lasCol.
                    go.GetComponent<Bullet>().Restart();
                    if (lasCol != go)
                    {
                        lasCol = go;
                        StartCoroutine(NullLastCol(go));
                        // CalculateHealth receives true only for the head collider; names other
                        // than head and body cause no damage.
                        switch (colName)
                        {
                            case "head":
                                CalculateHealth(bul, true);
                                break;
                            case "body":
                                CalculateHealth(bul, false);
                                break;
                        }
                    }
                }
            }
            else
            {
                // A friendly TeslaBullet damages any unit except one named Tesla, showing the
                // tesla animation.
                if (go.GetComponent<Bullet>().PlayerType == PlayerType && go.name == "TeslaBullet" && name != "Tesla" &&
                    lasCol != go)
                {
                    NGUITools.SetActive(teslaAnim, true);
                    RunTeslaAnimation();
                    lasCol = go;
                    StartCoroutine(NullLastCol(go));
                    CalculateHealth(bul, false);
                }

                if (go.GetComponent<Bullet>().PlayerType != PlayerType &&
                    go.GetComponent<Bullet>().BulletType == BulletType.NORMAL)
                {
                    // A TeslaBullet is not restarted here; it only triggers the tesla animation.
                    if (go.name != "TeslaBullet")
                    {
                        go.GetComponent<Bullet>().Restart();
                    }
                    else
                    {
                        NGUITools.SetActive(teslaAnim, true);
                        RunTeslaAnimation();
                    }


                    if (lasCol != go)
                    {
                        lasCol = go;
                        StartCoroutine(NullLastCol(go));
                        switch (colName)
                        {
                            case "head":
                                CalculateHealth(bul, true);
                                break;
                            case "body":
                                CalculateHealth(bul, false);
                                break;
                        }
                    }
                }
                else if (go.name == "Explore")
                {
                    // Reached only when the bullet is not an enemy NORMAL. An Explore deals damage
                    // only if no other bullet hit within the last 0.5 s.
                    bul = go.GetComponent<Bullet>();
                    if (lasCol == null)
                    {
                        lasCol = go;

                        StartCoroutine(NullLastCol(go));
                        CalculateHealth(bul, false);
                    }
                }
            }
        }

        base.OnCollision(go, colName);
    }

    /// <summary>
    /// Only a still-matching lasCol is cleared, so a later hit recorded during the wait keeps its
    /// own 0.5 s window.
    /// </summary>
    IEnumerator NullLastCol(GameObject go)
    {
        yield return new WaitForSeconds(.5f);
        if (lasCol == go)
            lasCol = null;
    }
}
