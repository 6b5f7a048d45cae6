/*
 * Drives a tank unit that fires one TankBullet along an aim and range chosen with a drag helper.
 * ShowHelper sets the helper's range-aware release callback. Offline that callback fires at once;
 * online it serializes rotation and range as TankBulletData and sends it. ShowOnline deserializes
 * that data, replays the aim and a growing tube on the helper through ShowFakeHelper, and only
 * then fires. OnCollision resolves damage by bullet kind, with lasCol and NullLastCol letting one
 * bullet object count once per half second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TrueSync;
using Newtonsoft.Json;
using System;

public class Tank : Army {

    [SerializeField]
    TankBullet tankBullet;
    [SerializeField]
    private Helper helper;

    /// <summary>
    /// Last damaging bullet object, cleared by NullLastCol after half a second, so a single bullet
    /// is not counted twice.
    /// </summary>
    GameObject lasCol; 

    // Update is called once per frame
    void Update() {
        CheckHealth();
    }

    /// <summary>
    /// Replays a received shot on the opponent's side by turning the helper and growing its tube to
    /// the sent range before firing.
    /// </summary>
    public IEnumerator ShowFakeHelper(TankBulletData data, Action onShowFakeEnd)
    {
        if(PlayerType == PlayerType.Opponent)
        {
            Quaternion endQuaternion = new Quaternion(0, 0, 0, 0);


            helper.fakeMode = true;

            NGUITools.SetActive(helper.gameObject, true);
            endQuaternion = new Quaternion((float)data.x, (float)data.y, (float)data.z, (float)data.w);
            // Maps the sent range to the tube radius. Range 1 gives 1 * 5 - 0.5 = 4.5, and range
            // 0.1 gives 0.
            float tubeRange = (float)data.range * 5f - 0.5f;
            float elapsedTime = 0;
            int sign = 1;
            float rotate = 0f;
            // rotateMode mirrors the aim: rotate is 180 and sign is -1, so a z of 30 degrees ends
            // at 150.
            if (rotateMode)
            {
                rotate = 180f;
                sign = -1;
            }
            // Random start offset of up to 20 degrees either way around the base. The helper first
            // swings toward this offset and then settles on the exact angle.
            float random = UnityEngine.Random.Range(rotate - 20, rotate + 20);
            while (elapsedTime < GameConstants.ElapsedTimeFake1)
            {
                elapsedTime += Time.deltaTime;
                helper.transform.rotation = UnityEngine.Quaternion.Lerp(helper.transform.rotation, UnityEngine.Quaternion.Euler(new Vector3(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, random + sign * endQuaternion.eulerAngles.z)), elapsedTime / GameConstants.ElapsedTimeFake1);
                // Phase one grows the tube radius from 0 to tubeRange as the helper swings.
                // Mathf.Lerp clamps t, so the radius reaches tubeRange on the last frame.
                helper.Tube.radius = Mathf.Lerp(0f, tubeRange, elapsedTime / GameConstants.ElapsedTimeFake1);
                yield return new WaitForEndOfFrame();
            }
            float elapsedTime2 = 0;
            while (elapsedTime2 < GameConstants.ElapsedTimeFake2)
            {
                elapsedTime2 += Time.deltaTime;
                helper.transform.rotation = UnityEngine.Quaternion.Lerp(helper.transform.rotation, UnityEngine.Quaternion.Euler(new Vector3(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, rotate + sign * endQuaternion.eulerAngles.z)), elapsedTime2 / GameConstants.ElapsedTimeFake2);
                // Phase two starts with the radius already at tubeRange and keeps it there while
                // the rotation settles on the exact sent angle.
                helper.Tube.radius = Mathf.Lerp(helper.Tube.radius, tubeRange, elapsedTime2 / GameConstants.ElapsedTimeFake2);
                yield return new WaitForEndOfFrame();
            }
            yield return new WaitForSeconds(GameConstants.ElapsedTimeFake3);
            NGUITools.SetActive(helper.gameObject, false);

            // Called only after the helper is hidden, so the bullet fires after the replay.
            onShowFakeEnd();
        }
        else
        {
            // The other side still waits a frame before the callback, so the callback never runs
            // synchronously.
            yield return new WaitForEndOfFrame();
            onShowFakeEnd();
        }

    }

    public override void ShowOnline(string data)
    {
        // No DragType check here; every received message is replayed and fired.
        var tankData = JsonConvert.DeserializeObject<TankBulletData>(data);
        StartCoroutine(ShowFakeHelper(tankData, () => {
            base.ShowOnline(data);
            ColliderManager.SetActiveColider(tankBullet.gameObject, true);
            TSQuaternion quaternion = new TSQuaternion(tankData.x, tankData.y, tankData.z, tankData.w);
            tankBullet.GetComponent<TankBullet>().Direction = quaternion;
            // Direction and range both come from the sent fixed-point values, not from the float
            // copies used for the animation.
            tankBullet.GetComponent<TankBullet>().Rang = tankData.range;
            MatchManager.CAN_SHOOT = false;
        }));
    }

    public override void Cancel()
    {
        NGUITools.SetActive(helper.gameObject, false);
    }

    public override void ShowHelper()
    {
        if(!MatchManager.ONLINE)
        {
            helper.gameObject.SetActive(true);
            // Offline the release fires at once: OnAttack, then enabling the bullet collider and
            // setting its direction and range.
            helper.onReleaseByRange = (quaternion, range) =>
            {
                OnAttack();
                ColliderManager.SetActiveColider(tankBullet.gameObject, true);
                tankBullet.GetComponent<TankBullet>().Direction = quaternion;
                tankBullet.GetComponent<TankBullet>().Rang = range;
                MatchManager.CAN_SHOOT = false;
            };
        }
        else
        {
            helper.gameObject.SetActive(true);
            helper.onReleaseByRange = (quaternion, range) =>
            {
                // Online nothing fires locally. Aim and range are packed as TankBulletData, the
                // format ShowOnline deserializes, and sent with a new GUID id and this card's ID.
                TankBulletData tankData = new TankBulletData()
                {
                    x = quaternion.x,
                    y = quaternion.y,
                    z = quaternion.z,
                    w = quaternion.w,
                    range = range
                };
                BulletOnlineData data = new BulletOnlineData()
                {
                    id = System.Guid.NewGuid().ToString(),
                    cardId = ID,
                    data = JsonConvert.SerializeObject(tankData)
                };
                sendData(data);
            };
        }

    }

    IEnumerator NullLastCol(GameObject go)
    {
        yield return new WaitForSeconds(0.5f);
        // Clears the guard only if no newer bullet has replaced it during the wait.
        if (lasCol == go)
            lasCol = null;
    }

    public override void OnCollision(GameObject go, string colName)
    {
        // Non-bullet contacts are ignored completely, including base.OnCollision.
        if (!go.GetComponent<Bullet>())
            return;
        Bullet bullet = go.GetComponent<Bullet>();
        // A dead tank still reacts to AMPOOL bullets but ignores every other kind.
        if (Dead && bullet.BulletDamageType != BulletDamageType.AMPOOL)
            return;
        if (go.GetComponent<Bullet>())
        {
            if (bullet.BulletDamageType == BulletDamageType.AMPOOL && ArmyType == ArmyType.HUMAN)
            {
                // A same-side bullet on a HUMAN named Doctor returns here, skipping
                // base.OnCollision.
                if ((PlayerType == bullet.PlayerType) && (name == "Doctor"))
                    return;
                else
                {
                    // Any other AMPOOL hit on a HUMAN restarts the bullet, then applies head or
                    // body damage once per lasCol window.
                    go.GetComponent<Bullet>().Restart();
                    if (lasCol != go)
                    {
                        lasCol = go;
                        StartCoroutine(NullLastCol(go));
                        switch (colName)
                        {
                            case "head":
                                CalculateHealth(bullet, true);
                                break;
                            case "body":
                                CalculateHealth(bullet, false);
                                break;
                        }
                    }
                }
            }
            // Own-side engine bullets damage vehicles with no lasCol guard.
            if (bullet.BulletDamageType == BulletDamageType.ENGIN && ArmyType == ArmyType.VEHICLE
               && bullet.PlayerType == PlayerType)
            {
                CalculateHealth(bullet, false);
            }
            // An own-side TeslaBullet damages this unit at most once per lasCol window.
            if ((go.GetComponent<Bullet>().PlayerType == PlayerType) && (go.name == "TeslaBullet"))
            {
                if (lasCol != go)
                {
                    NGUITools.SetActive(teslaAnim, true);
                    RunTeslaAnimation();
                    lasCol = go;
                    StartCoroutine(NullLastCol(go));
                    CalculateHealth(bullet, false);
                }

            }
            // Enemy NORMAL bullets are restarted, or play the Tesla animation if they are
            // TeslaBullet. Head or body damage is then chosen from colName, once per window.
            if (bullet.PlayerType != PlayerType)
                if (bullet.BulletType == BulletType.NORMAL)
                {
                    if (go.name != "TeslaBullet")
                        go.GetComponent<Bullet>().Restart();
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
                                CalculateHealth(bullet, true);
                                break;
                            case "body":
                                CalculateHealth(bullet, false);
                                break;
                        }
                    }

                }
            if (go.name == "Explore")
            {
                bullet = go.GetComponent<Bullet>();
                // Explosion damage applies only if no hit is recorded in the last half second.
                if (lasCol == null)
                {
                    lasCol = go;
                    StartCoroutine(NullLastCol(go));
                    CalculateHealth(bullet, false);
                }
            }
        }


        base.OnCollision(go, colName);
    }
}

/// <summary>
/// Wire format for one tank shot: the four aim quaternion components and the range, as TrueSync FP
/// values serialized with Newtonsoft.Json. TankTwo sends a list of two of these.
/// </summary>
public class TankBulletData
{
    public FP x;
    public FP y;
    public FP z;
    public FP w;
    public FP range;
}
