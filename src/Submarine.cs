/*
 * Drives a submarine unit that stays invisible to its opponent apart from brief reveals, and fires
 * a single bullet aimed with a drag helper. Start hides the opponent's copy. OnAttack and each
 * damaging hit on that copy call ShowThenHide, which shows it for one second and then hides it
 * again. ShowHelper wires the helper's release to one of two paths: offline it fires bullets[0] at
 * once, and online it serializes the aim quaternion and sends it. ShowOnline takes that serialized
 * aim, replays the aiming on the helper through ShowFakeHelper, and fires only when the replay
 * ends. OnCollision applies damage by bullet kind, with lasCol and NullLastCol stopping one bullet
 * object from counting twice within half a second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using TrueSync;
using Newtonsoft.Json;
using System;

public class Submarine : Army {

    [SerializeField]
    private Helper helper;
    [SerializeField]
    private GameObject[] _hidenObjects;

    /// <summary>
    /// Last bullet object that damaged this unit, kept as a half-second guard so a bullet touching
    /// several colliders or staying in contact is counted once; NullLastCol clears it.
    /// </summary>
    GameObject lasCol;

    /// <summary>
    /// Only the opponent's copy starts hidden; the player's own copy is always visible.
    /// </summary>
    void Start () {
        if(PlayerType == PlayerType.Opponent)
        {
            Hide();
        }
        else
        {
            Show();
        }

    }



    // Update is called once per frame
    void Update () {
        CheckHealth();
    }

    public override void OnAttack()
    {
        base.OnAttack();
        // Only the opponent's copy flashes; the player's own copy never hides.
        if (PlayerType == PlayerType.Opponent)
            ShowThenHide();
    }

    /// <summary>
    /// Replays a received shot on the opponent's side by turning the helper toward the sent angle
    /// before firing; the other side skips the animation and calls back after one frame.
    /// </summary>
    public IEnumerator ShowFakeHelper(SoldureBulletData data, Action onShowFakeEnd)
    {
        if (PlayerType == PlayerType.Opponent)
        {
            Quaternion endQuaternion = new Quaternion(0, 0, 0, 0);


            helper.fakeMode = true;

            NGUITools.SetActive(helper.gameObject, true);
            // Only the z Euler angle of the received rotation drives the helper; its x and y
            // always come from this unit's own transform.
            endQuaternion = new Quaternion((float)data.x, (float)data.y, (float)data.z, (float)data.w);
            float elapsedTime = 0;
            int sign = 1;
            float rotate = 0f;
            // rotateMode mirrors the angle. With it, rotate is 180 and sign is -1, so a received z
            // of 30 degrees becomes 180 - 30 = 150. Without it the target stays 30.
            if (rotateMode)
            {
                rotate = 180f;
                sign = -1;
            }
            // Random offset of up to 20 degrees either way around the base angle. The first phase
            // swings toward this offset angle (random 12 with z 30 aims at 42) before the second
            // phase settles on the true one.
            float random = UnityEngine.Random.Range(rotate - 20, rotate + 20);
            while (elapsedTime < GameConstants.ElapsedTimeFake1)
            {
                elapsedTime += Time.deltaTime;
                // Lerps from the current rotation with t = elapsed / duration. Quaternion.Lerp
                // clamps t, so on the frame where elapsed passes the duration the helper lands
                // exactly on the target.
                helper.transform.rotation = UnityEngine.Quaternion.Lerp(helper.transform.rotation, UnityEngine.Quaternion.Euler(new Vector3(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, random + sign * endQuaternion.eulerAngles.z)), elapsedTime / GameConstants.ElapsedTimeFake1);
                yield return new WaitForEndOfFrame();
            }
            float elapsedTime2 = 0;
            while (elapsedTime2 < GameConstants.ElapsedTimeFake2)
            {
                elapsedTime2 += Time.deltaTime;
                // The second phase drops the random offset, so the helper ends on the exact sent
                // aim.
                helper.transform.rotation = UnityEngine.Quaternion.Lerp(helper.transform.rotation, UnityEngine.Quaternion.Euler(new Vector3(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, rotate + sign * endQuaternion.eulerAngles.z)), elapsedTime2 / GameConstants.ElapsedTimeFake2);
                yield return new WaitForEndOfFrame();
            }
            yield return new WaitForSeconds(GameConstants.ElapsedTimeFake3);
            NGUITools.SetActive(helper.gameObject, false);

            // Runs only after the helper is hidden again, so the bullet leaves after the replay.
            onShowFakeEnd();
        }
        else
        {
            // The other side skips the replay but still waits a frame, so the callback is never
            // invoked synchronously in either branch.
            yield return new WaitForEndOfFrame();
            onShowFakeEnd();
        }
    }

    public override void ShowOnline(string data)
    {
        
        // Only DRAGABLE units replay and fire; for any other DragType the message is ignored.
        if (DragType == DragType.DRAGABLE)
        {
            var datas = JsonConvert.DeserializeObject<SoldureBulletData>(data);
            StartCoroutine(ShowFakeHelper(datas, () => {
                base.ShowOnline(data);
                // The submarine always fires its first bullet, so bullets must hold at least one
                // entry.
                var bullet = bullets[0];
                ColliderManager.SetActiveColider(bullet.gameObject, true);
                // The direction is rebuilt as a TSQuaternion from the received fixed-point values,
                // not from the float copy used for the animation.
                TSQuaternion quaternion = new TSQuaternion(datas.x, datas.y, datas.z, datas.w);
                bullet.GetComponent<SubmarineBullet>().Direction = quaternion;
                MatchManager.CAN_SHOOT = false;
            }));
        }
    }

    /// <summary>
    /// Makes the unit invisible. It disables its BoxCollider, sets each listed SpriteRenderer to
    /// transparent white, and deactivates listed objects that have no SpriteRenderer. Show reverses
    /// each of these steps.
    /// </summary>
    public void Hide()
    {
        GetComponent<BoxCollider>().enabled = false;
        for(int i = 0; i < _hidenObjects.Length; i++)
        {
            var r = _hidenObjects[i].GetComponent<SpriteRenderer>();
            if(r)
            {
                r.color = new Color(1f, 1f, 1f, 0f);
            }
            else
            {
                NGUITools.SetActive(_hidenObjects[i], false);
            }
        }
    }

    public void Show()
    {
        GetComponent<BoxCollider>().enabled = true;
        for (int i = 0; i < _hidenObjects.Length; i++)
        {
            var r = _hidenObjects[i].GetComponent<SpriteRenderer>();
            if (r)
            {
                r.color = new Color(1f, 1f, 1f, 1f);
            }
            else
            {
                NGUITools.SetActive(_hidenObjects[i], true);
            }
        }
    }

    public void ShowThenHide()
    {
        StartCoroutine(ShowThenHideDelay());
    }

    /// <summary>
    /// One-second reveal: show, wait one second, hide.
    /// </summary>
    IEnumerator ShowThenHideDelay()
    {
        Show();
        yield return new WaitForSeconds(1f);
        Hide();
    }

    /// <summary>
    /// Mirrors ShowHelper, which only opens the helper for DRAGABLE units.
    /// </summary>
    public override void Cancel()
    {
        if (DragType == DragType.DRAGABLE)
        {
            NGUITools.SetActive(helper.gameObject, false);
        }
    }

    public override void ShowHelper()
    {
        if (DragType != DragType.DRAGABLE)
            return;
       
        helper.gameObject.SetActive(true);
        if (!MatchManager.ONLINE)
        {
            // Offline the shot is applied locally at once. OnAttack reveals an opponent's copy,
            // then the bullet's collider is enabled and its direction set.
            var bullet = bullets[0];
            helper.onRelease = quaternion =>
            {
                OnAttack();
                ColliderManager.SetActiveColider(bullet.gameObject, true);
                bullet.GetComponent<SubmarineBullet>().Direction = quaternion;
                MatchManager.CAN_SHOOT = false;
            };
            
        }
        else
        {
            var bullet = bullets[0];
            helper.onRelease = quaternion =>
            {
                // Online nothing fires locally. The aim is packed into SoldureBulletData, the
                // format ShowOnline deserializes, and sent with a fresh GUID id and this card's
                // ID.
                SoldureBulletData soldureData = new SoldureBulletData()
                {
                    x = quaternion.x,
                    y = quaternion.y,
                    z = quaternion.z,
                    w = quaternion.w
                };
                BulletOnlineData data = new BulletOnlineData()
                {
                    id = System.Guid.NewGuid().ToString(),
                    cardId = ID,
                    data = JsonConvert.SerializeObject(soldureData)
                };
                sendData(data);
            };
        }
    }

    private bool isCol()
    {
        foreach (OnCol c in this.cols)
            foreach (OnCol f in this.cols)
                if (c.lastCol.Intersect(f.lastCol).Any()) { return true; }
        return false;
    }

    public override void OnDead()
    {
        base.OnDead();
    }

    public override void OnCollision(GameObject go, string colName)
    {
        // A dead unit ignores every hit and skips base.OnCollision as well.
        if (Dead) return;
        if (go.GetComponent<Bullet>())
        {
            Bullet bullet = go.GetComponent<Bullet>();
            // Engine bullets from this unit's own side apply body damage only when this unit is a
            // VEHICLE.
            if (bullet.BulletDamageType == BulletDamageType.ENGIN && ArmyType == ArmyType.VEHICLE)
                if (bullet.PlayerType == PlayerType)
                {
                    CalculateHealth(bullet, false);
                    if (PlayerType == PlayerType.Opponent)
                        ShowThenHide();
                }
            // An own-side TeslaBullet damages any unit not named Tesla, at most once per bullet
            // object within the lasCol window.
            if ((go.GetComponent<Bullet>().PlayerType == PlayerType) && (go.name == "TeslaBullet") && (name != "Tesla") && (lasCol != go))
            {
                NGUITools.SetActive(teslaAnim, true);
                RunTeslaAnimation();
                lasCol = go;
                StartCoroutine(NullLastCol(go));
                CalculateHealth(bullet, false);
                if (PlayerType == PlayerType.Opponent)
                    ShowThenHide();
            }
            // Enemy NORMAL bullets are restarted unless they are TeslaBullet, which plays the
            // Tesla animation instead. Damage then uses the head or body flag from colName; any
            // other collider name applies no damage.
            if (go.GetComponent<Bullet>().PlayerType != PlayerType)
                if (go.GetComponent<Bullet>().BulletType == BulletType.NORMAL)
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
                                if (PlayerType == PlayerType.Opponent)
                                    ShowThenHide();
                                break;
                            case "body":
                                CalculateHealth(bullet, false);
                                if (PlayerType == PlayerType.Opponent)
                                    ShowThenHide();
                                break;
                        }
                    }

                }
            if (go.name == "Explore")
            {
                bullet = go.GetComponent<Bullet>();
                // Explosion damage applies only when lasCol is empty, so any hit recorded in the
                // last half second blocks it.
                if (lasCol == null)
                {
                    lasCol = go;
                    StartCoroutine(NullLastCol(go));
                    CalculateHealth(bullet, false);
                    if (PlayerType == PlayerType.Opponent)
                        ShowThenHide();
                }
            }
        }

        base.OnCollision(go, colName);
    }

    IEnumerator NullLastCol(GameObject go)
    {
        yield return new WaitForSeconds(0.5f);
        // Clears the guard only if it still holds this object, so a newer hit recorded during the
        // wait keeps its own half-second window.
        if (lasCol == go)
            lasCol = null;
    }
}
