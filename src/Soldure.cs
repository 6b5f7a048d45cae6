/*
 * A unit that shoots in one of two ways: tapping a target while selected, or releasing the drag
 * helpers set up by ShowHelper. Offline, a tap or a release launches bullets at once. Online, the
 * aim is packed as JSON into a BulletOnlineData and passed to sendData, and ShowOnline turns that
 * JSON back into bullet settings; for draggable units it first replays the aim with
 * ShowFakeHelper. Helper aims build up in soldureBulletDatas until SendAll finds the expected
 * count. OnCollision calls CalculateHealth by bullet type and hit region, using lasCol and
 * NullLastCol so one bullet object counts only once within half a second.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TrueSync;
using UnityEngine;

public class Soldure : Army
{
    /// <summary>
    /// Aiming helpers. Index i pairs with bullets[i] in the per-helper paths, and helper[0] is the
    /// only one used by tap aiming and by the single-helper volley.
    /// </summary>
    [SerializeField]
    private Helper[] helper;
    /// <summary>
    /// Bullets per release when it is 1 or more; below 1, each helper fires exactly one bullet
    /// instead. It is also the divisor in the stagger delay between bullets.
    /// </summary>
    [SerializeField]
    private int bulletCount;
    /// <summary>
    /// When false, a tap fires only at a living Army of the other side. When true, any raycast hit
    /// except an own Army or own Area is a target, aimed at the exact hit point.
    /// </summary>
    [SerializeField]
    private bool anyShoot;
    /// <summary>
    /// While selected, HiddenGerenade runs every frame. After an any-point throw, HiddenGerenade
    /// runs again and the box collider is turned off, both offline and online.
    /// </summary>
    [SerializeField]
    private bool grenade;
    /// <summary>
    /// In ShowFakeHelper, makes each helper turn toward its own received aim instead of all helpers
    /// sharing one angle.
    /// </summary>
    [SerializeField]
    private bool _cowBoy;
    /// <summary>
    /// Bullet object that most recently registered a hit. Hits from that same object are ignored
    /// until NullLastCol clears it half a second later.
    /// </summary>
    private GameObject lasCol;

    public bool Grenade { get { return grenade; } }

    /// <summary>
    /// Aims collected from helper releases during online play. ShowHelper empties it, and SendAll
    /// ships it once it reaches the expected count.
    /// </summary>
    private List<SoldureBulletData> soldureBulletDatas = new List<SoldureBulletData>();

    /// <summary>
    /// Handles tap aiming while the unit is selected. It checks health every frame, even when not
    /// selected.
    /// </summary>
    private void Update()
    {
        CheckHealth();

        if (Selected)
        {
            if (grenade)
            {
                HiddenGerenade();
                // Re-enabled every frame while a grenade unit is selected, so the first bullet
                // object stays active for the throw.
                NGUITools.SetActive(bullets[0].gameObject, true);
            }

            if (Input.GetMouseButtonDown(0))
            {
                RaycastHit hit;
                // A click that hits no collider does nothing, and the unit stays selected.
                if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))
                {
                    if (!anyShoot)
                    {
                        Army army = hit.collider.GetComponent<Army>();
                        // Own units and dead units are ignored, so clicking them neither fires nor
                        // deselects.
                        if (army && army.PlayerType != PlayerType && !army.Dead)
                        {
                            // The bullet's collider is enabled before the ONLINE check, so it is
                            // on in both branches.
                            ColliderManager.SetActiveColider(bullets[0].gameObject, true);
                            if (!MatchManager.ONLINE)
                            {
                                // Offline, the shot is applied at once: helper[0] marks the
                                // target, and the sniper bullet gets rotation and distance before
                                // Run is set.
                                OnAttack();
                                Deselect();
                                helper[0].gameObject.SetActive(true);
                                helper[0].transform.position = hit.collider.transform.position;
                                // The angle is taken in the XY plane only, while the range is the
                                // full 3D distance. For example, a target 3 right and 3 up gives
                                // Atan2(3, 3) = 45 degrees about Z and a range of about 4.24.
                                float angle = Mathf.Atan2(hit.collider.transform.position.y - transform.position.y, hit.collider.transform.position.x - transform.position.x) * Mathf.Rad2Deg;
                                var quaternion = Quaternion.Euler(0f, 0f, angle);
                                bullets[0].GetComponent<SniperBullet>().Target = quaternion.ToTSQuaternion();
                                bullets[0].GetComponent<SniperBullet>().Rang = Vector3.Distance(hit.collider.transform.position, transform.position);
                                bullets[0].GetComponent<SniperBullet>().Run = true;
                            }
                            else
                            {
                                // Online, nothing is launched here. The rotation components and
                                // range go out as JSON, in the same TankBulletData shape that
                                // ShowOnline's non-draggable branch decodes.
                                ReleaseSelect();
                                Deselect();
                                TankBulletData tankBulletData = new TankBulletData();
                                var quaternion = Quaternion.Euler(0f, 0f, Mathf.Atan2(hit.collider.transform.position.y - transform.position.y, hit.collider.transform.position.x - transform.position.x) * Mathf.Rad2Deg).ToTSQuaternion();
                                tankBulletData.x = quaternion.x;
                                tankBulletData.y = quaternion.y;
                                tankBulletData.z = quaternion.z;
                                tankBulletData.w = quaternion.w;
                                tankBulletData.range = Vector3.Distance(hit.collider.transform.position, transform.position);
                                // Each payload gets a fresh GUID as id and this unit's ID as
                                // cardId.
                                BulletOnlineData _bulletOnlineData = new BulletOnlineData()
                                {
                                    id = Guid.NewGuid().ToString(),
                                    cardId = this.ID,
                                    data = JsonConvert.SerializeObject(tankBulletData),
                                };
                                sendData?.Invoke(_bulletOnlineData);
                            }
                        }
                    }
                    else
                    {
                        // Clicks on an own unit or an own Area return early, so nothing is sent
                        // and the unit stays selected.
                        if (hit.collider.GetComponent<Army>()
                            && hit.collider.GetComponent<Army>().PlayerType == PlayerType)
                        {
                            return;
                        }

                        if (hit.collider.GetComponent<Area>()
                        && hit.collider.GetComponent<Area>().PlayerType == PlayerType)
                        {
                            return;
                        }
                        // Any other hit, including ground with a collider, becomes a target. The
                        // aim uses hit.point, the exact surface point, rather than the collider's
                        // position.
                        ColliderManager.SetActiveColider(bullets[0].gameObject, true);
                        if (!MatchManager.ONLINE)
                        {
                            OnAttack();
                            Deselect();
                            helper[0].gameObject.SetActive(true);
                            helper[0].transform.position = hit.point;
                            float angle = Mathf.Atan2(hit.point.y - transform.position.y, hit.point.x - transform.position.x) * Mathf.Rad2Deg;
                            var quaternion = Quaternion.Euler(0f, 0f, angle);
                            bullets[0].GetComponent<SniperBullet>().Target = quaternion.ToTSQuaternion();
                            bullets[0].GetComponent<SniperBullet>().Rang = Vector3.Distance(hit.point, transform.position);
                            bullets[0].GetComponent<SniperBullet>().Run = true;
                        }
                        else
                        {
                            ReleaseSelect();
                            Deselect();
                            TankBulletData tankBulletData = new TankBulletData();
                            var quaternion = Quaternion.Euler(0f, 0f, Mathf.Atan2(hit.point.y - transform.position.y, hit.point.x - transform.position.x) * Mathf.Rad2Deg).ToTSQuaternion();
                            tankBulletData.x = quaternion.x;
                            tankBulletData.y = quaternion.y;
                            tankBulletData.z = quaternion.z;
                            tankBulletData.w = quaternion.w;
                            tankBulletData.range = Vector3.Distance(hit.point, transform.position);
                            BulletOnlineData _bulletOnlineData = new BulletOnlineData()
                            {
                                id = Guid.NewGuid().ToString(),
                                cardId = this.ID,
                                data = JsonConvert.SerializeObject(tankBulletData),
                            };
                            sendData?.Invoke(_bulletOnlineData);
                        }

                        // Runs after both the offline and the online branch, so a grenade unit
                        // always hides the grenade and drops its box collider after an any-point
                        // tap.
                        if (grenade)
                        {
                            HiddenGerenade();
                            GetComponent<BoxCollider>().enabled = false;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Online preview of the opponent's aim. Only the Opponent animates the helpers; otherwise it waits
    /// one frame and calls back at once. The callback always runs at the end, so the real shot is
    /// never skipped.
    /// </summary>
    public IEnumerator ShowFakeHelper(List<SoldureBulletData> data, Action onShowFakeEnd)
    {
        if (PlayerType == PlayerType.Opponent)
        {
            var endQuaternion = new Quaternion();
            List<Quaternion> endQuaternions = new List<Quaternion>();

            for (int i = 0; i < helper.Length; i++)
            {
                helper[i].fakeMode = true;
                NGUITools.SetActive(helper[i].gameObject, true);
            }
            // The preview angle comes from the first aim, or from the second when there are
            // several helpers and cowboy mode is off.
            endQuaternion = new Quaternion(
                (float)data[0].x,
                (float)data[0].y,
                (float)data[0].z,
                (float)data[0].w);
            if (!_cowBoy)
            {
                if (helper.Length > 1)
                {
                    endQuaternion = new Quaternion(
                    (float)data[1].x,
                    (float)data[1].y,
                    (float)data[1].z,
                    (float)data[1].w);
                }
            }
            else
            {
                // Cowboy mode keeps the first two aims, so helper i can turn toward entry i.
                endQuaternions.Add(new Quaternion((float)data[0].x, (float)data[0].y, (float)data[0].z, (float)data[0].w));
                endQuaternions.Add(new Quaternion((float)data[1].x, (float)data[1].y, (float)data[1].z, (float)data[1].w));
            }
            float elapsedTime = 0f;
            // In rotateMode the Z angle is mirrored: the shown angle becomes 180 minus the aim
            // angle, so an aim of 30 degrees shows as 150.
            var sign = 1;
            float rotate = 0;
            if (rotateMode)
            {
                rotate = 180;
                sign = -1;
            }
            // One random offset of up to 20 degrees either side of the base is chosen per call, so
            // phase one swings toward a slightly wrong angle. For example, aim 30 with offset 10
            // gives 40 degrees.
            float random = UnityEngine.Random.Range(rotate - 20, rotate + 20);
            // Each frame lerps from the helper's current rotation rather than a fixed start, so
            // the motion eases out. Quaternion.Lerp clamps t at 1, so the last frame lands on the
            // target.
            while (elapsedTime < GameConstants.ElapsedTimeFake1)
            {
                elapsedTime += Time.deltaTime;
                for (int i = 0; i < helper.Length; i++)
                {
                    if (!_cowBoy)
                    {
                        helper[i].transform.rotation = Quaternion.Lerp(helper[i].transform.rotation, Quaternion.Euler(new Vector3(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, random + (sign * endQuaternion.eulerAngles.z))), elapsedTime / GameConstants.ElapsedTimeFake1);
                    }
                    else
                    {
                        helper[i].transform.rotation = Quaternion.Lerp(helper[i].transform.rotation, Quaternion.Euler(new Vector3(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, random + (sign * endQuaternions[i].eulerAngles.z))), elapsedTime / GameConstants.ElapsedTimeFake1);
                    }
                }
                yield return new WaitForEndOfFrame();
            }
            float elapsedTime2 = 0f;
            while (elapsedTime2 < GameConstants.ElapsedTimeFake2)
            {
                elapsedTime2 += Time.deltaTime;
                for (int i = 0; i < helper.Length; i++)
                {
                    if (!_cowBoy)
                    {
                        // The second phase drops the random offset and settles on the exact aim.
                        helper[i].transform.rotation = Quaternion.Lerp(helper[i].transform.rotation, Quaternion.Euler(new Vector3(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, rotate + (sign * endQuaternion.eulerAngles.z))), elapsedTime2 / GameConstants.ElapsedTimeFake2);
                    }
                    else
                    {
                        helper[i].transform.rotation = Quaternion.Lerp(helper[i].transform.rotation, Quaternion.Euler(new Vector3(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, rotate + (sign * endQuaternions[i].eulerAngles.z))), elapsedTime2 / GameConstants.ElapsedTimeFake2);
                    }
                }
                yield return new WaitForEndOfFrame();
            }
            // Holds the final pose for ElapsedTimeFake3 seconds, then hides the helpers and calls
            // back.
            yield return new WaitForSeconds(GameConstants.ElapsedTimeFake3);

            for (int i = 0; i < helper.Length; i++)
            {
                NGUITools.SetActive(helper[i].gameObject, false);
            }

            onShowFakeEnd?.Invoke();
        }
        else
        {
            yield return new WaitForEndOfFrame();
            onShowFakeEnd?.Invoke();
        }
    }

    /// <summary>
    /// Applies a shot received from the network. Draggable units expect a JSON list of
    /// SoldureBulletData, as SendAll builds it. Other units expect one TankBulletData, as Update
    /// builds it.
    /// </summary>
    public override void ShowOnline(string data)
    {
        if (DragType == DragType.DRAGABLE)
        {
            List<SoldureBulletData> datas = JsonConvert.DeserializeObject<List<SoldureBulletData>>(data);
            StartCoroutine(ShowFakeHelper(datas, () =>
            {
                // The base call and every bullet launch sit inside the callback, so they wait
                // until the preview has finished.
                base.ShowOnline(data);
                // This mirrors ShowHelper. With bulletCount below 1, entry i drives bullets[i] for
                // each helper; otherwise entry ii drives bullets[ii] with a stagger. The list must
                // hold at least as many entries as the bullets read.
                if (bulletCount < 1)
                {
                    for (int i = 0; i < helper.Length; i++)
                    {
                        Bullet b = bullets[i];
                        ColliderManager.SetActiveColider(b.gameObject, true);
                        TrueSync.TSQuaternion quaternion = new TSQuaternion(datas[i].x, datas[i].y, datas[i].z, datas[i].w);
                        b.GetComponent<SoldureBullet>().Direction = quaternion;
                        MatchManager.CAN_SHOOT = false;
                    }
                }
                else
                {
                    for (int ii = 0; ii < bulletCount; ii++)
                    {
                        Bullet b = bullets[ii];
                        ColliderManager.SetActiveColider(b.gameObject, true);
                        TrueSync.TSQuaternion quaternion = new TSQuaternion(datas[ii].x, datas[ii].y, datas[ii].z, datas[ii].w);
                        b.GetComponent<SoldureBullet>().Direction = quaternion;
                        // Bullet ii of n waits ii/n divided by FixedFrameSpeed. With n = 4 the
                        // delays are 0, 0.25, 0.5 and 0.75, each over FixedFrameSpeed.
                        b.GetComponent<SoldureBullet>().delay = ii / (bulletCount * 1f) / GameConstants.FixedFrameSpeed;
                        MatchManager.CAN_SHOOT = false;
                    }
                }
            }));
        }
        else
        {
            // Non-draggable: the base runs first, then helper[0] is shown and the sniper bullet
            // gets the received rotation and range.
            base.ShowOnline(data);
            if (!anyShoot)
            {
                TankBulletData datas = JsonConvert.DeserializeObject<TankBulletData>(data);
                Deselect();
                helper[0].gameObject.SetActive(true);
                TrueSync.TSQuaternion quaternion = new TSQuaternion(datas.x, datas.y, datas.z, datas.w);
                bullets[0].GetComponent<SniperBullet>().Target = quaternion;
                bullets[0].GetComponent<SniperBullet>().Rang = datas.range;
                ColliderManager.SetActiveColider(bullets[0].gameObject, true);
                bullets[0].GetComponent<SniperBullet>().Run = true;
            }
            else
            {
                Deselect();
                helper[0].gameObject.SetActive(true);
                TankBulletData datas = JsonConvert.DeserializeObject<TankBulletData>(data);
                TrueSync.TSQuaternion quaternion = new TSQuaternion(datas.x, datas.y, datas.z, datas.w);
                bullets[0].GetComponent<SniperBullet>().Target = quaternion;
                bullets[0].GetComponent<SniperBullet>().Rang = datas.range;
                ColliderManager.SetActiveColider(bullets[0].gameObject, true);
                bullets[0].GetComponent<SniperBullet>().Run = true;

                // A grenade unit runs the setup again after HiddenGerenade and disabling the box
                // collider, matching the grenade step in Update.
                if (grenade)
                {
                    Deselect();
                    helper[0].gameObject.SetActive(true);
                    datas = JsonConvert.DeserializeObject<TankBulletData>(data);
                    quaternion = new TSQuaternion(datas.x, datas.y, datas.z, datas.w);
                    bullets[0].GetComponent<SniperBullet>().Target = quaternion;
                    bullets[0].GetComponent<SniperBullet>().Rang = datas.range;
                    ColliderManager.SetActiveColider(bullets[0].gameObject, true);
                    HiddenGerenade();
                    GetComponent<BoxCollider>().enabled = false;
                    bullets[0].GetComponent<SniperBullet>().Run = true;
                }
            }
        }
    }

    /// <summary>
    /// Undoes a pending aim. Draggable units hide every helper; other units call ShowGerenade if
    /// they have a grenade, then drop the selection.
    /// </summary>
    public override void Cancel()
    {
        if (DragType == DragType.DRAGABLE)
        {
            for (int i = 0; i < helper.Length; i++)
            {
                NGUITools.SetActive(helper[i].gameObject, false);
            }
        }
        else
        {
            if (Grenade)
            {
                ShowGerenade();
            }
            Deselect();
        }
    }

    public override void ShowHelper()
    {
        // A fresh list means aims from an earlier turn never count toward SendAll's total.
        soldureBulletDatas = new List<SoldureBulletData>();
        // Only draggable units get helpers; for any other unit the method stops after the reset.
        if (DragType == DragType.DRAGABLE)
        {
            if (!MatchManager.ONLINE)
            {
                // Offline, each release fires straight away.
                if (bulletCount < 1)
                {
                    // Each helper fires its own bullet. b is declared inside the loop, so each
                    // closure keeps its own bullet.
                    for (int i = 0; i < helper.Length; i++)
                    {
                        helper[i].gameObject.SetActive(true);
                        var b = bullets[i];
                        helper[i].onRelease = quaternion =>
                        {
                            OnAttack();

                            ColliderManager.SetActiveColider(b.gameObject, true);
                            b.GetComponent<SoldureBullet>().Direction = quaternion;
                            MatchManager.CAN_SHOOT = false;
                        };
                    }
                }
                else
                {
                    // With one helper and bulletCount set, a single release fires bulletCount
                    // bullets in the same direction, staggered as in ShowOnline, and calls
                    // OnAttack once per bullet.
                    if (helper.Length < 2)
                    {
                        helper[0].gameObject.SetActive(true);
                        helper[0].onRelease = quaternion =>
                        {
                            for (int i = 0; i < bulletCount; i++)
                            {
                                OnAttack();
                                var b = bullets[i];

                                ColliderManager.SetActiveColider(b.gameObject, true);
                                b.GetComponent<SoldureBullet>().Direction = quaternion;
                                b.GetComponent<SoldureBullet>().delay = i / (bulletCount * 1f) / GameConstants.FixedFrameSpeed;
                                MatchManager.CAN_SHOOT = false;
                            }
                        };
                    }
                    else
                    {
                        for (int i = 0; i < helper.Length; i++)
                        {
                            // A copy of i for the closure. A C# for-loop variable is shared across
                            // iterations, so capturing i directly would give every release the
                            // value helper.Length.
                            var index = i;
                            helper[i].gameObject.SetActive(true);
                            var b = bullets[i];
                            helper[i].onRelease = quaternion =>
                            {
                                OnAttack();

                                ColliderManager.SetActiveColider(b.gameObject, true);
                                b.GetComponent<SoldureBullet>().Direction = quaternion;
                                b.GetComponent<SoldureBullet>().delay = index / (bulletCount * 1f) / GameConstants.FixedFrameSpeed;
                                MatchManager.CAN_SHOOT = false;

                                // If helper[0] has a RotateByHelper object, each release schedules
                                // it to turn to that shot's aim 0.1 seconds after that bullet's
                                // stagger delay.
                                if (helper[0].RotateByHelper != null)
                                {
                                    StartCoroutine(RotateHelperPipeDelay(0.1f + index / (bulletCount * 1f) / GameConstants.FixedFrameSpeed, quaternion.ToQuaternion()));
                                }
                            };
                        }
                    }
                }
            }
            else
            {
                // Online, releases only record aims and nothing fires here. Entries are appended
                // in release order, not helper order, and ShowOnline pairs entry i with
                // bullets[i].
                if (bulletCount < 1)
                {
                    for (int i = 0; i < helper.Length; i++)
                    {
                        helper[i].gameObject.SetActive(true);
                        helper[i].onRelease = quaternion =>
                        {
                            SoldureBulletData soldureBulletData = new SoldureBulletData()
                            {
                                x = quaternion.x,
                                y = quaternion.y,
                                z = quaternion.z,
                                w = quaternion.w,
                            };
                            soldureBulletDatas.Add(soldureBulletData);
                            SendAll(helper.Length);
                        };
                    }
                }
                else
                {
                    if (helper.Length < 2)
                    {
                        helper[0].gameObject.SetActive(true);
                        helper[0].onRelease = quaternion =>
                        {
                            // Adds bulletCount identical entries and calls SendAll after each one.
                            // The count equals bulletCount only after the last add, so one payload
                            // goes out; with bulletCount 3 the checks see 1, 2, 3 and send at 3.
                            for (int i = 0; i < bulletCount; i++)
                            {
                                SoldureBulletData soldureBulletData = new SoldureBulletData()
                                {
                                    x = quaternion.x,
                                    y = quaternion.y,
                                    z = quaternion.z,
                                    w = quaternion.w,
                                };
                                soldureBulletDatas.Add(soldureBulletData);
                                SendAll(bulletCount);
                            }
                        };
                    }
                    else
                    {
                        for (int i = 0; i < helper.Length; i++)
                        {
                            helper[i].gameObject.SetActive(true);
                            helper[i].onRelease = quaternion =>
                            {
                                SoldureBulletData soldureBulletData = new SoldureBulletData()
                                {
                                    x = quaternion.x,
                                    y = quaternion.y,
                                    z = quaternion.z,
                                    w = quaternion.w,
                                };
                                soldureBulletDatas.Add(soldureBulletData);
                                SendAll(helper.Length);
                            };
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Waits delay seconds, then sets the rotation of helper[0]'s RotateByHelper to q.
    /// </summary>
    private IEnumerator RotateHelperPipeDelay(float delay, Quaternion q)
    {
        yield return new WaitForSeconds(delay);
        helper[0].RotateByHelper.transform.rotation = q;
    }

    /// <summary>
    /// Sends only when the list size equals max exactly; a smaller count waits for more releases.
    /// The whole list is serialized as one JSON array, the shape that ShowOnline's draggable branch
    /// deserializes.
    /// </summary>
    public void SendAll(int max)
    {
        if (soldureBulletDatas.Count == max)
        {
            BulletOnlineData _bulletOnlineData = new BulletOnlineData()
            {
                id = Guid.NewGuid().ToString(),
                cardId = this.ID,
                data = JsonConvert.SerializeObject(soldureBulletDatas),
            };
            sendData?.Invoke(_bulletOnlineData);
        }
    }

    /// <summary>
    /// Returns true when any two entries of cols share an element in lastCol, checking every
    /// ordered pair with LINQ Intersect.
    /// </summary>
    private bool isCol()
    {
        foreach (OnCol a in cols)
        {

            foreach (OnCol b in cols)
            {
                if (a.lastCol.Intersect(b.lastCol).Any())
                {
                    return true;
                }
            }
        }
        return false;
    }

    public override void OnDead()
    {
        base.OnDead();
    }

    /// <summary>
    /// Applies bullet hits by type. Objects without a Bullet are ignored, and a dead unit still
    /// reacts only to AMPOOL bullets.
    /// </summary>
    public override void OnCollision(GameObject go, string colName)
    {
        if (!go.GetComponent<Bullet>())
        {
            return;
        }
        var b = go.GetComponent<Bullet>();
        //If is dead
        if (Dead && b.BulletDamageType != BulletDamageType.AMPOOL)
        {
            return;
        }

        if (go.GetComponent<Bullet>())
        {
            // An ENGIN bullet from the own side calls CalculateHealth only when this unit is a
            // vehicle.
            if (b.BulletDamageType == BulletDamageType.ENGIN && ArmyType == ArmyType.VEHICLE && b.PlayerType == PlayerType)
            {
                CalculateHealth(b);
            }

            // AMPOOL handling ends here: after the base call the method returns, so the Tesla,
            // normal and Explore checks below never see these bullets.
            if (b.BulletDamageType == BulletDamageType.AMPOOL)
            {
                if (ArmyType == ArmyType.HUMAN)
                {
                    // A same-side unit named Doctor ignores the bullet. This early return also
                    // skips base.OnCollision.
                    if (this.PlayerType == b.PlayerType && name == "Doctor")
                    {
                        return;
                    }

                    go.GetComponent<Bullet>().Restart();
                    // The same bullet object counts once until NullLastCol clears it. A "head" hit
                    // passes true to CalculateHealth and "body" does not; any other colName still
                    // records the hit but calls nothing.
                    if (lasCol != go)
                    {
                        lasCol = go;
                        StartCoroutine(NullLastCol(go));
                        switch (colName)
                        {
                            case "head":
                                CalculateHealth(b, true);
                                break;
                            case "body":
                                CalculateHealth(b);
                                break;
                        }
                    }
                }
                base.OnCollision(go, colName);
                return;
            }
            // A same-side TeslaBullet hitting a unit not named Tesla runs the Tesla animation and
            // calls CalculateHealth, once per bullet object.
            if (go.GetComponent<Bullet>().PlayerType == PlayerType && go.name == "TeslaBullet" && name != "Tesla" && lasCol != go)
            {
                NGUITools.SetActive(teslaAnim, true);
                RunTeslaAnimation();
                lasCol = go;
                StartCoroutine(NullLastCol(go));
                CalculateHealth(b);
            }
            // Enemy NORMAL bullets: a non-Tesla bullet is restarted on contact, while a
            // TeslaBullet is left as is and triggers the animation.
            if (go.GetComponent<Bullet>().PlayerType != PlayerType && go.GetComponent<Bullet>().BulletType == BulletType.NORMAL)
            {
                //restart bullet
                //tesla will electrify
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
                            CalculateHealth(b, true);
                            break;
                        case "body":
                            CalculateHealth(b);
                            break;
                    }
                }
            }
            // Explore counts only while no hit is recorded at all, so any bullet within the last
            // half second blocks it. If this same object already counted above, lasCol is set and
            // it is not counted twice.
            if (go.name == "Explore")
            {
                var bullet = go.GetComponent<Bullet>();
                if (lasCol == null)
                {
                    lasCol = go;
                    StartCoroutine(NullLastCol(go));
                    CalculateHealth(bullet);
                }
            }
        }
        base.OnCollision(go, colName);
    }

    /// <summary>
    /// Clears lasCol after half a second only if it still points at go, so an older timer cannot
    /// wipe a newer hit's record.
    /// </summary>
    private IEnumerator NullLastCol(GameObject go)
    {
        yield return new WaitForSeconds(.5f);
        if (lasCol == go)
            lasCol = null;
    }
}
