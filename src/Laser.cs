/*
 * Drag-aimed laser card. ShowHelper shows the aiming helper and installs an onRelease callback.
 * Offline that callback fires the LaserBullet in the released direction; online it sends that
 * direction as four quaternion components. ShowOnline deserializes such a message and runs
 * ShowFakeHelper first. For an Opponent card this sweeps the helper near the aim and then onto it,
 * and only then fires the bullet in the callback. Firing on either path sets
 * MatchManager.CAN_SHOOT to false. OnCollision applies bullet hits with a half-second lasCol
 * record.
 */
using System;
using System.Collections;
using System.Linq;
using Newtonsoft.Json;
using TrueSync;
using UnityEngine;
using Random = UnityEngine.Random;

public class Laser : Army
{
    [SerializeField] private Helper helper;

    private void Update()
    {
        CheckHealth();
    }

    /// <summary>
    /// Only the Opponent shows the sweep; the other side just waits one frame before the callback,
    /// so onShowFakeEnd always runs.
    /// </summary>
    public IEnumerator ShowFakeHelper(SoldureBulletData data, Action onShowFakeEnd)
    {
        if (PlayerType == PlayerType.Opponent)
        {
            // The helper is put into fakeMode and shown. The sent components are rebuilt as a
            // Unity quaternion whose Z euler angle drives both phases.
            var endQuaternion = new Quaternion(0,0,0,0);
           helper.fakeMode = true;
           NGUITools.SetActive(helper.gameObject,true);
           endQuaternion = new Quaternion((float)data.x,(float)data.y,(float)data.z,(float)data.w);
                    float elapsedTime= 0;

                    int sign = 1;
                    
                    float rotate = 0;
                    // In rotate mode the aim is turned by 180 degrees and the angle is mirrored
                    // with sign -1.
                    if (rotateMode)
                    {
                        rotate = 180f;
                        sign = -1;
                    }
                    
          // The first phase aims at a random offset of up to 20 degrees either side. With target Z
          // 30 and no rotate mode, a random 12 gives 42 degrees. In rotate mode the range is 160
          // to 200, so a random 170 gives 170 - 30 = 140.
          var random = Random.Range(rotate - 20, rotate + 20);
            
                    // Each phase lerps from the current rotation with t = elapsed / duration.
                    // Quaternion.Lerp clamps t, so the frame where elapsed reaches the duration
                    // lands exactly on the target. X and Y are taken from this card's own
                    // rotation.
                    while (elapsedTime <  GameConstants.ElapsedTimeFake1)
                    {
                        elapsedTime += Time.deltaTime;
                        helper.transform.rotation = Quaternion.Lerp(helper.transform.rotation, Quaternion.Euler(new Vector3(transform.rotation.eulerAngles.x,transform.rotation.eulerAngles.y,random +sign* endQuaternion.eulerAngles.z)), elapsedTime / GameConstants.ElapsedTimeFake1);
                        yield return new WaitForEndOfFrame();
                    }

                    // The second phase drops the random offset and settles on rotate + sign * Z:
                    // 30 normally, or 150 in rotate mode. It then holds for ElapsedTimeFake3
                    // before hiding the helper and invoking the callback.
                    var elapsedTime2 = 0f;
                    while (elapsedTime2 < GameConstants.ElapsedTimeFake2)
                    {
                        elapsedTime2 += Time.deltaTime;
                        helper.transform.rotation = Quaternion.Lerp(helper.transform.rotation,
                            Quaternion.Euler(new Vector3(transform.rotation.eulerAngles.x,transform.rotation.eulerAngles.y,rotate+sign*  endQuaternion.eulerAngles.z)), elapsedTime2 / GameConstants.ElapsedTimeFake2);
                        yield return new WaitForEndOfFrame();
                    }

                    yield return new WaitForSeconds(GameConstants.ElapsedTimeFake3);

                    NGUITools.SetActive(helper.gameObject,false);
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
        // Only a draggable card plays a received shot; otherwise the message is dropped.
        if (DragType == DragType.DRAGABLE)
        {
            var datas = JsonConvert.DeserializeObject<SoldureBulletData>(data);

            // The firing steps run inside the callback. So base.ShowOnline, the collider, the
            // direction and CAN_SHOOT all wait until the sweep, or the one-frame wait, has
            // finished.
            StartCoroutine(ShowFakeHelper(datas, () =>
            {
                base.ShowOnline(data);
                ColliderManager.SetActiveColider(bullets[0].gameObject, true);
               bullets[0].GetComponent<LaserBullet>().Direction =
                   new TSQuaternion(datas.x, datas.y, datas.z, datas.w);
                MatchManager.CAN_SHOOT = false;
            }));
        }
    }

    public override void Cancel()
    {
        // Non-draggable cards never show the helper, so Cancel leaves them alone.
        if (DragType == DragType.DRAGABLE)
        {
            NGUITools.SetActive(helper.gameObject, false);
        }
    }

    public override void ShowHelper()
    {
        // ShowHelper does nothing for a non-draggable card. For a draggable one it shows the
        // helper and assigns onRelease, replacing any earlier callback.
        if (DragType == DragType.DRAGABLE)
        {
            if (!MatchManager.ONLINE)
            {
                helper.gameObject.SetActive(true);
                var bullet = bullets[0];
                // Offline, release fires at once: OnAttack, the bullet's collider, the LaserBullet
                // direction and then CAN_SHOOT = false.
                helper.onRelease = (quaternion =>
                {
                    OnAttack();
                    ColliderManager.SetActiveColider(bullet.gameObject, true);
                    bullet.GetComponent<LaserBullet>().Direction =
                        quaternion;
                    MatchManager.CAN_SHOOT = false;
                });
                
                return;
            }

            helper.gameObject.SetActive(true);
            // Online, release only sends the four quaternion components under a fresh Guid. The
            // bullet is fired from ShowOnline.
            helper.onRelease = (quaternion =>
            {
                var data = new SoldureBulletData();
                data.x = quaternion.x;
                data.y = quaternion.y;
                data.z = quaternion.z;
                data.w = quaternion.w;
                var dataSend = new BulletOnlineData()
                {
                    id = System.Guid.NewGuid().ToString(),
                    cardId = ID,
                    data = JsonConvert.SerializeObject(data)
                };

                sendData.Invoke(dataSend);
            });
        }
    }

    bool isCol()
    {
        foreach (var col in cols)
        {
            foreach (var head in cols)
            {
                if (col.lastCol.Intersect(head.lastCol).Any())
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

    private GameObject lasCol;

    public override void OnCollision(GameObject go, string colName)
    {
        if (Dead) return;

        if (go.GetComponent<Bullet>())
        {
            var data = go.GetComponent<Bullet>();
            // Same-side ENGIN bullets affect only a VEHICLE card. AMPOOL bullets affect only HUMAN
            // cards and return early, and a same-side card named Doctor skips base.OnCollision.
            if (data.BulletDamageType == BulletDamageType.ENGIN &&
                ArmyType == ArmyType.VEHICLE && data.PlayerType == PlayerType)
            {
                CalculateHealth(data, false);
            }

            if (data.BulletDamageType == BulletDamageType.AMPOOL)
            {
                if (ArmyType == ArmyType.HUMAN)
                {
                    if (PlayerType == data.PlayerType && name == "Doctor")
                    {
                        return;
                    }

                    go.GetComponent<Bullet>().Restart();
                    if (lasCol != go)
                    {
                        lasCol = go;
                        StartCoroutine(NullLastCol(go));
                        // Only head and body deal damage. Other collider names record lasCol with
                        // no damage.
                        switch (colName)
                        {
                            case "head":
                                CalculateHealth(data, true);
                                break;
                            case "body":
                                CalculateHealth(data, false);
                                break;
                        }
                    }
                }

                base.OnCollision(go, colName);
                return;
            }

            if (go.GetComponent<Bullet>().PlayerType == PlayerType &&
                go.name == "TeslaBullet" &&
                name != "Tesla" && lasCol != go)
            {
                NGUITools.SetActive(teslaAnim, true);
                RunTeslaAnimation();
                lasCol = go;
                StartCoroutine(NullLastCol(go));

                CalculateHealth(data, false);
            }

            // Opposing NORMAL bullets are reset on impact unless they are a TeslaBullet, which
            // plays the Tesla animation instead.
            if (go.GetComponent<Bullet>().PlayerType != PlayerType && go.GetComponent<Bullet>().BulletType ==
                BulletType.NORMAL)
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
                            CalculateHealth(data, true);
                            break;
                        case "body":
                            CalculateHealth(data, false);
                            break;
                    }
                }
            }
            else if (go.name == "Explore")
            {
                data = go.GetComponent<Bullet>();


                // Explore damage requires lasCol to be empty, so any hit recorded in the last half
                // second blocks it.
                if (lasCol == null)
                {
                    lasCol = go;
                    StartCoroutine(NullLastCol(go));
                    CalculateHealth(data, false);
                }
            }
        }

        base.OnCollision(go, colName);
    }

    IEnumerator NullLastCol(GameObject go)
    {
        yield return new WaitForSeconds(0.5f);
        // Leaves a newer bullet's record in place.
        if (lasCol == go)
        {
            lasCol = null;
        }
    }
}
