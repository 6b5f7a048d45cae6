/*
 * Drives a draggable unit that aims by rotating a helper object and fires its first bullet along
 * the released rotation, and applies damage from bullets that touch it. Offline, releasing the
 * helper attacks at once. Online, the release is packed into JSON and sent, and ShowOnline fires
 * only after ShowFakeHelper has replayed the aim. Collision handling shares lasCol with
 * NullLastCol, so repeated contacts from the same object are ignored until the field is cleared
 * half a second later.
 */
using System.Collections;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

public class Microwave : Army
{
    /// <summary>
    /// Aiming object: its onRelease callback receives the chosen rotation, and ShowFakeHelper
    /// rotates it to replay a received aim.
    /// </summary>
    [SerializeField] Helper helper;

    /// <summary>
    /// Last object that dealt damage, used to ignore repeated contacts from it until NullLastCol
    /// resets it.
    /// </summary>
    GameObject lasCol;

    void Update()
    {
        CheckHealth();
    }


    /// <summary>
    /// For the opponent's unit, turns the helper toward the received angle in two phases, holds,
    /// hides it, then calls onShowFakeEnd; otherwise it waits one frame and calls back, so the
    /// callback follows at least one yield in both branches.
    /// </summary>
    public IEnumerator ShowFakeHelper(SoldureBulletData data, System.Action onShowFakeEnd)
    {
        if (PlayerType == PlayerType.Opponent)
        {
            var endQuaternion = new Quaternion(0,0,0,0);
            {
                helper.fakeMode = true;
                NGUITools.SetActive(helper.gameObject, true);
                // Only the Euler z angle of this rebuilt rotation is used below.
                endQuaternion   = new Quaternion((float)data.x,(float)data.y,(float)data.z,(float)data.w);

                float elapsedTime = 0;
                int sign = 1;
                float rotate = 0;
                // In rotateMode the target is mirrored: base 180 and the z angle negated, so z=30
                // settles at 180-30=150.
                if (rotateMode)
                {
                    rotate = 180;
                    sign = -1;
                }

                // The first phase aims up to 20 degrees off the base, for example between -20 and
                // 20 added to z when the base is 0, so the helper wobbles before settling.
                float random = Random.Range(rotate - 20, rotate + 20);

                while (elapsedTime < GameConstants.ElapsedTimeFake1)
                {
                    elapsedTime += Time.deltaTime;
                    // Lerping from the current rotation with t rising to 1 eases the motion and
                    // reaches the target by the phase's end; x and y follow this unit's own
                    // rotation.
                    helper.transform.rotation = Quaternion.Lerp(helper.transform.rotation,
                        Quaternion
                            .Euler(new Vector3(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y,
                                random + sign * endQuaternion.eulerAngles.z)),
                        elapsedTime / GameConstants.ElapsedTimeFake1);
                    yield return new WaitForEndOfFrame();
                }

                float elapsedTime2 = 0;
                // The second phase moves from the jittered angle to the exact base plus signed z
                // angle.
                while (elapsedTime2 < GameConstants.ElapsedTimeFake2)
                {
                    elapsedTime2 += Time.deltaTime;
                    helper.transform.rotation = Quaternion.Lerp(helper.transform.rotation,
                        Quaternion.Euler(new Vector3(transform.rotation.eulerAngles.x,
                            transform.rotation.eulerAngles.y, rotate + sign * endQuaternion.eulerAngles.z)),
                        elapsedTime2 / GameConstants.ElapsedTimeFake2);
                    yield return new WaitForEndOfFrame();
                }

                // Holds the final pose before hiding the helper.
                yield return new WaitForSeconds(GameConstants.ElapsedTimeFake3);
                NGUITools.SetActive(helper.gameObject, false);
                onShowFakeEnd.Invoke();
            }
        }
        else
        {
            yield return new WaitForEndOfFrame();
            onShowFakeEnd.Invoke();
        }
    }

    /// <summary>
    /// Deserializes the received rotation, plays the replay, and only in its callback runs the base
    /// handling, fires bullets[0] in that direction and clears the shooting flag.
    /// </summary>
    public override void ShowOnline(string data)
    {
        if (DragType == DragType.DRAGABLE)
        {
            var datas = JsonConvert.DeserializeObject<SoldureBulletData>(data);
            StartCoroutine(ShowFakeHelper(datas, () =>
            {
                base.ShowOnline(data);

                var bullet = bullets[0];
                ColliderManager.SetActiveColider(bullet.gameObject, true);
                // Built from the same four components the sender serialized, so the direction
                // matches the released rotation.
                bullet.GetComponent<MicrowaveBullet>().Direction = new TrueSync.TSQuaternion(datas.x, datas.y, datas.z, datas.w);
                MatchManager.CAN_SHOOT = false;
            }));
        }
    }

    public override void Cancel()
    {
        if (DragType == DragType.DRAGABLE)
        {
            NGUITools.SetActive(helper.gameObject, false);
        }
    }

    /// <summary>
    /// bullets[0] is captured when the helper is shown, and that bullet is the one the release
    /// fires.
    /// </summary>
    public override void ShowHelper()
    {
        if (DragType == DragType.DRAGABLE)
        {
            if (!MatchManager.ONLINE)
            {
                helper.gameObject.SetActive(true);
                Bullet bullet = bullets[0];

                // Offline: attack locally and fire along the released rotation straight away.
                helper.onRelease = quaternion =>
                {
                    OnAttack();
                    ColliderManager.SetActiveColider(bullet.gameObject, true);
                    bullet.GetComponent<MicrowaveBullet>().Direction = quaternion;
                    MatchManager.CAN_SHOOT = false;
                };
            }
            else
            {
                helper.gameObject.SetActive(true);
                Bullet bullet = bullets[0];

                // Online: nothing fires here; the rotation is sent with a fresh GUID and this
                // unit's ID, in the shape ShowOnline deserializes.
                helper.onRelease = quaternion =>
                {
                    SoldureBulletData datas = new SoldureBulletData();
                    {
                        datas.x = quaternion.x;
                        datas.y = quaternion.y;
                        datas.z = quaternion.z;
                        datas.w = quaternion.w;
                    };

                    BulletOnlineData data = new BulletOnlineData();
                    {
                        data.id = System.Guid.NewGuid().ToString();
                        data.cardId = ID;
                        data.data = JsonConvert.SerializeObject(datas);
                    }
                    sendData(data);
                };
            }
        }
    }

    private bool isCol()
    {
        foreach (var a in cols)
        {
            foreach (var b in cols)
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
    /// Applies damage per bullet kind, then passes the collision to the base handling; a dead unit
    /// returns first and skips both.
    /// </summary>
    public override void OnCollision(GameObject go, string colName)
    {
        if (Dead)
            return;

        if (go.GetComponent<Bullet>())
        {
            var bullet = go.GetComponent<Bullet>();

            // This check stands apart from the chain below, so an own-side ENGIN bullet on a
            // vehicle can also match a later branch.
            if (bullet.BulletDamageType == BulletDamageType.ENGIN && ArmyType == ArmyType.VEHICLE &&
                bullet.PlayerType == PlayerType)
            {
                CalculateHealth(bullet, false);
            }

            // AMPOOL bullets affect only non-vehicles; a same-side unit named Doctor returns
            // early, which also skips base.OnCollision, and collider names other than head or body
            // deal no damage.
            if (bullet.BulletDamageType == BulletDamageType.AMPOOL)
            {
                if (ArmyType != ArmyType.VEHICLE)
                {
                    if (PlayerType == bullet.PlayerType)
                    {
                        if (name == "Doctor")
                        {
                            return;
                        }
                    }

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
            else if (go.GetComponent<Bullet>().PlayerType == PlayerType && go.name == "TeslaBullet" && name != "Tesla" &&
                     lasCol != go)
            {
                NGUITools.SetActive(teslaAnim, true);
                RunTeslaAnimation();
                lasCol = go;
                StartCoroutine(NullLastCol(go));
                CalculateHealth(bullet, false);
            }
            else if (go.GetComponent<Bullet>().PlayerType != PlayerType && go.GetComponent<Bullet>().BulletType == BulletType.NORMAL)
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
                            CalculateHealth(bullet, true);
                            break;
                        case "body":
                            CalculateHealth(bullet, false);
                            break;
                    }
                }
            }
            else if (go.name == "Explore")
            {
                var b = go.GetComponent<Bullet>();

                if (lasCol == null)
                {
                    lasCol = go;
                    StartCoroutine(NullLastCol(go));
                    CalculateHealth(b, false);
                }
            }
        }

        base.OnCollision(go, colName);
    }

    /// <summary>
    /// Clears lasCol after 0.5 s only if it still holds go, so a newer contact keeps its own
    /// window.
    /// </summary>
    IEnumerator NullLastCol(GameObject go)
    {
        yield return new WaitForSeconds(0.5f);
        if (lasCol == go)
            lasCol = null;
    }
}
