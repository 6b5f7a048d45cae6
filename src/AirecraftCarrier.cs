/*
 * Army unit that lets the player aim its first bullet with a drag helper, replays the opponent's
 * aim online, and applies incoming bullet damage. Offline, ShowHelper wires the helper release
 * straight to firing; online it packs the release rotation into JSON and hands it to sendData, and
 * ShowOnline decodes such JSON, runs the fake aiming replay, then fires. OnCollision sorts hits by
 * damage type, owner and object name, and lasCol with NullLastCol keeps one bullet from damaging
 * twice within half a second. Update checks health every frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using TrueSync;
using UnityEngine;
using Random = UnityEngine.Random;

public class AirecraftCarrier : Army
{
    [SerializeField] private Helper helper;

    /// <summary>
    /// Last bullet object that dealt damage; further hits from it are ignored until NullLastCol
    /// clears it 0.5 s later, and an Explore hit needs it to be null.
    /// </summary>
    private GameObject lasCol = null;

    void Update()
    {
        CheckHealth();
    }

    /// <summary>
    /// Only the Opponent plays the replay. The other side still gets the callback one frame later, so
    /// the callback always runs asynchronously.
    /// </summary>
    public IEnumerator ShowFakeHelper(SoldureBulletData data, Action onShowFakeEnd)
    {
        if (PlayerType == PlayerType.Opponent)
        {
            Quaternion endQuaternion = Quaternion.identity;

            helper.fakeMode = true;
            NGUITools.SetActive(helper.gameObject, true);
            endQuaternion = new Quaternion((float) data.x, (float) data.y, (float) data.z, (float) data.w);
            float elapsedTime = 0;

            // In rotateMode the target angle is mirrored, with base 180 and negated z. Example: a
            // received z of 30 gives 30 normally and 150 when mirrored.
            var sign = 1;
            var rotate = 0f;
            if (rotateMode)
            {
                rotate = 180f;
                sign = -1;
            }

            // The first phase aims at a random angle up to 20 degrees either side of the base, so
            // the replay wobbles before settling on the real angle in the second phase.
            var random = Random.Range(rotate - 20f, rotate + 20f);
            while (elapsedTime < GameConstants.ElapsedTimeFake1)
            {
                // The lerp starts from the current rotation each frame and its factor grows to 1,
                // so the helper ends the phase exactly on the target.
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

            // After both phases the helper holds for ElapsedTimeFake3 before hiding and running
            // the callback.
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
            // data is parsed as the same SoldureBulletData quaternion that ShowHelper serializes
            // in online mode.
            SoldureBulletData datas = JsonConvert.DeserializeObject<SoldureBulletData>(data);
            //Wait few second for helper shoot fake
            StartCoroutine(ShowFakeHelper(datas, () =>
            {
                base.ShowOnline(data);

                // Only the first bullet is fired: its collider is enabled and its direction is
                // built from the received quaternion, then CAN_SHOOT is cleared.
                Component one = bullets[0];

                ColliderManager.SetActiveColider(one.gameObject, true);

                var q = new TSQuaternion(datas.x, datas.y, datas.z, datas.w);

                one.GetComponent<AirecraftCarrierBullet>().Direction = q;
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
            // Offline the release fires at once; online nothing is fired locally, and the aim only
            // leaves through sendData under a fresh GUID.
            if (!MatchManager.ONLINE)
            {
                helper.gameObject.SetActive(true);
                Bullet bullet = bullets[0];
                helper.onRelease = quaternion =>
                {
                    OnAttack();

                    ColliderManager.SetActiveColider(bullet.gameObject, true);

                    bullet.GetComponent<AirecraftCarrierBullet>().Direction = quaternion;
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
        // Every pair is checked, including each col against itself, so any col with a non-empty
        // lastCol makes this true.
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
        // Dead units ignore hits entirely, skipping base.OnCollision too.
        if (Dead) return;
        if (go.GetComponent<Bullet>())
        {
            Bullet bul = go.GetComponent<Bullet>();
            // An own-side ENGIN bullet damages a VEHICLE unit; this does not stop the type checks
            // below.
            if (bul.BulletDamageType == BulletDamageType.ENGIN && ArmyType == ArmyType.VEHICLE &&
                bul.PlayerType == PlayerType)
            {
                CalculateHealth(bul, false);
            }

            // AMPOOL bullets affect only HUMAN units, and an own-side one hitting a unit named
            // Doctor returns before base.OnCollision.
            if (bul.BulletDamageType == BulletDamageType.AMPOOL)
            {
                if (ArmyType == ArmyType.HUMAN)
                {
                    if (PlayerType == bul.PlayerType && name == "Doctor")
                        return;
                    // The bullet is restarted even when lasCol blocks a repeat damage.
                    go.GetComponent<Bullet>().Restart();
                    if (lasCol != go)
                    {
                        lasCol = go;
                        StartCoroutine(NullLastCol(go));
                        // CalculateHealth gets true only for head; any collider name other than
                        // head or body deals no damage.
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
                // An own-side TeslaBullet damages every unit not named Tesla.
                if (go.GetComponent<Bullet>().PlayerType == PlayerType && go.name == "TeslaBullet" && name != "Tesla" &&
                    lasCol != go)
                {
                    NGUITools.SetActive(teslaAnim, true);
                    RunTeslaAnimation();
                    lasCol = go;
                    StartCoroutine(NullLastCol(go));
                    CalculateHealth(bul, false);
                }

                // Enemy NORMAL bullets are restarted on hit, except TeslaBullet, which instead
                // triggers the tesla animation.
                if (go.GetComponent<Bullet>().PlayerType != PlayerType &&
                    go.GetComponent<Bullet>().BulletType == BulletType.NORMAL)
                {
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
    /// Clears lasCol only if it still holds this bullet, so a newer hit recorded meanwhile is not
    /// erased.
    /// </summary>
    IEnumerator NullLastCol(GameObject go)
    {
        yield return new WaitForSeconds(.5f);
        if (lasCol == go)
            lasCol = null;
    }
}
