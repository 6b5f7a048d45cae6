/*
 * A grid tower that gives a TESLA slot to nearby units, can fire an aimed bullet, and takes damage
 * from bullets. Half a second after Start, CheckAround gives each eligible unit in the 3x3 cells
 * around the tower a slot tagged with the tower's ID and adds a particle to it. OnDead later uses
 * the cached grid and snap to remove those slots again. For draggable towers, ShowHelper sets up
 * aiming. Offline, releasing the helper fires at once. Online, only the rotation is sent, and
 * ShowOnline plays an imitated aim before firing.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TowerElectric : Army
{
    [SerializeField]
    private Helper helper;

    /// <summary>
    /// Both are set in CheckAround, and OnDead uses _mySnap being null to know that no slots were
    /// ever given.
    /// </summary>
    private Grid _myGrid;
    private Snap _mySnap;

    private SoldureBulletData soldureBulletData = new SoldureBulletData();

    private GameObject lasCol;

    private void Update()
    {
        CheckHealth();

    }

    /// <summary>
    /// Start runs as a coroutine, so CheckAround happens 0.5 s after the tower starts, not on its
    /// first frame.
    /// </summary>
    private IEnumerator Start()
    {
        yield return new WaitForSeconds(.5f);
        CheckAround();

    }
    private void CheckAround()
    {
        // The parent must carry a Snap, and its grid is the one searched.
        _mySnap = this.transform.parent.GetComponent<Snap>();
        _myGrid = _mySnap.grid;
        // The range covers snap.x-1 to snap.x+1 and snap.y-1 to snap.y+1. A tower at (4,7) scans x
        // 3..5 and y 6..8, nine cells including its own, which army != this skips.
        for (int x = (_mySnap.x - 1); x < (_mySnap.x + 2); ++x)
        {
            for (int y = (_mySnap.y - 1); y < (_mySnap.y + 2); ++y)
            {
                Army army = _myGrid.GetArmy(x, y);
                // Support and special classes such as DOCTOR, ENGINEER, TESLA and TERRORIST never
                // get the slot.
                if (army != null && army != this && army.ArmyClass != ArmyClass.DOCTOR && army.ArmyClass != ArmyClass.CHEMICAL
                    && army.ArmyClass != ArmyClass.HEADSHOOTER && army.ArmyClass != ArmyClass.ENGINEER && army.ArmyClass != ArmyClass.TESLA
                    && army.ArmyClass != ArmyClass.TERRORIST)
                {
                    // Integer division rounds down: with Damage 9 the amount is 4, or 2 for
                    // MACHINE_GUN and VOLLEY units.
                    int amount = Damage / 2;
                    if (army.ArmyClass == ArmyClass.MACHINE_GUN || army.ArmyClass == ArmyClass.VOLLEY)
                    {
                        amount = Damage / 4;
                    }
                    Slot slot = new Slot()
                    {
                        id = ID,
                        type = SlotType.TESLA,
                        amount = amount
                    };
                    // The slot id is this tower's ID, which is how OnDead finds it again.
                    army.AddSlot(slot);

                    GameObject particlePrefab = Prefabs.GetParticle("towerElectric");
                    GameObject pscClone = NGUITools.AddChild(army.gameObject, particlePrefab);
                    pscClone.GetComponent<SlotParticle>().Set(this, army, 0);
                }
            }
        }
    }

    /// <summary>
    /// Plays the received aim on the helper, then runs onShowFakeEnd. Only the Opponent shows the
    /// animation; the other side just waits one frame.
    /// </summary>
    public IEnumerator ShowFakeHelper(SoldureBulletData data, Action onShowFakeEnd)
    {
        if (PlayerType == PlayerType.Opponent)
        {
            var endQuaternion = new Quaternion(0, 0, 0, 0);
            helper.fakeMode = true;
            NGUITools.SetActive(this.helper.gameObject, true);
            // Only the euler z of this received rotation is used below.
            endQuaternion = new Quaternion((float)data.x, (float)data.y, (float)data.z, (float)data.w);
            var elapsedTime = 0f;
            var sign = 1;
            float rotate = 0;
            // In rotateMode the aim is based on 180 degrees and the received angle is mirrored.
            if (rotateMode)
            {
                rotate = 180;
                sign = -1;
            }
            // A random overshoot of up to 20 degrees either way. With rotateMode off and a
            // received z of 30, the first sweep heads for 10 to 50 degrees and the second settles
            // on exactly 30.
            float random = UnityEngine.Random.Range(rotate - 20, rotate + 20);
            while (elapsedTime < GameConstants.ElapsedTimeFake1)
            {
                elapsedTime += Time.deltaTime;
                // The t value reaches 1 on the last pass, because the loop ends once elapsed time
                // passes the duration, so each sweep ends exactly on its target.
                helper.transform.rotation = Quaternion.Lerp(helper.transform.rotation, Quaternion.Euler(new Vector3(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, (random + (sign * endQuaternion.eulerAngles.z)))), elapsedTime / GameConstants.ElapsedTimeFake1);
                yield return new WaitForEndOfFrame();
            }
            var elapsedTime2 = 0f;
            while (elapsedTime2 < GameConstants.ElapsedTimeFake2)
            {
                elapsedTime2 += Time.deltaTime;
                helper.transform.rotation = Quaternion.Lerp(helper.transform.rotation, Quaternion.Euler(new Vector3(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, rotate + (sign * endQuaternion.eulerAngles.z))), elapsedTime2 / GameConstants.ElapsedTimeFake2);
                yield return new WaitForEndOfFrame();
            }
            // The final aim is held for ElapsedTimeFake3 before the helper hides and the callback
            // fires.
            yield return new WaitForSeconds(GameConstants.ElapsedTimeFake3);
            NGUITools.SetActive(this.helper.gameObject, false);
            onShowFakeEnd();
        }
        else
        {
            // Waiting one frame means onShowFakeEnd always runs after the coroutine starts, never
            // inside the StartCoroutine call itself.
            yield return new WaitForEndOfFrame();
            onShowFakeEnd();
        }
    }
    /// <summary>
    /// Only draggable towers respond. base.ShowOnline and the shot run inside the callback, so they
    /// happen after the imitated aim has finished.
    /// </summary>
    public override void ShowOnline(string data)
    {
        if (DragType == DragType.DRAGABLE)
        {
            SoldureBulletData bulletData = JsonConvert.DeserializeObject<SoldureBulletData>(data);
            StartCoroutine(ShowFakeHelper(bulletData, () =>
            {
                base.ShowOnline(data);
                Bullet bullet = bullets[0];
                ColliderManager.SetActiveColider(bullet.gameObject, true);
                TrueSync.TSQuaternion quaternion = new TrueSync.TSQuaternion(bulletData.x, bulletData.y, bulletData.z, bulletData.w);
                bullet.GetComponent<SoldureBullet>().Direction = quaternion;
                // CAN_SHOOT is cleared once a bullet is launched, both here and in the offline
                // release.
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
    /// Each call replaces helper.onRelease, so only the latest release action is kept.
    /// </summary>
    public override void ShowHelper()
    {
        if (DragType == DragType.DRAGABLE)
        {
            if (!MatchManager.ONLINE)
            {
                this.helper.gameObject.SetActive(true);

                Bullet bullet = bullets[0];
                helper.onRelease = new Action<TrueSync.TSQuaternion>((quaternion) =>
                {
                    OnAttack();
                    ColliderManager.SetActiveColider(bullet.gameObject, true);
                    bullet.GetComponent<SoldureBullet>().Direction = quaternion;
                    MatchManager.CAN_SHOOT = false;
                });
            }
            else
            {
                this.helper.gameObject.SetActive(true);
                var bullet = bullets[0];
                helper.onRelease = new Action<TrueSync.TSQuaternion>((quaternion) =>
                {

                    // Online, releasing the helper fires nothing. It only sends the rotation, and
                    // ShowOnline does the firing when the data is applied.
                    SoldureBulletData bulletData = new SoldureBulletData()
                    {
                        x = quaternion.x,
                        y = quaternion.y,
                        z = quaternion.z,
                        w = quaternion.w
                    };
                    BulletOnlineData bulletOnlineData = new BulletOnlineData()
                    {
                        id = Guid.NewGuid().ToString(),
                        cardId = ID,
                        data = JsonConvert.SerializeObject(bulletData)
                    };
                    sendData(bulletOnlineData);
                });
            }
        }
    }

    private bool isCol()
    {
        foreach (OnCol col in cols)
        {
            foreach (OnCol col2 in cols)
            {
                if (col.lastCol.Intersect(col2.lastCol).Any())
                {
                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Removes this tower's slot from the same 3x3 area and classes that CheckAround used. A unit
    /// that moved out of the area keeps its slot. Before CheckAround has run no unit holds the slot.
    /// </summary>
    public override void OnDead()
    {
        base.OnDead();
        if (_mySnap == null)
        {
            return;
        }
        for (int x = (_mySnap.x - 1); x < (_mySnap.x + 2); ++x)
        {
            for (int y = (_mySnap.y - 1); y < (_mySnap.y + 2); ++y)
            {
                Army army = _myGrid.GetArmy(x, y);
                if (army != null && army != this && army.ArmyClass != ArmyClass.DOCTOR && army.ArmyClass != ArmyClass.CHEMICAL
                    && army.ArmyClass != ArmyClass.HEADSHOOTER && army.ArmyClass != ArmyClass.ENGINEER && army.ArmyClass != ArmyClass.TESLA
                    && army.ArmyClass != ArmyClass.TERRORIST)
                {
                    // Only the first slot with this tower's ID is removed. CheckAround runs once,
                    // so each unit holds at most one.
                    int index = army.Slots.FindIndex(t => t.id == ID);
                    if (index > -1)
                    {
                        army.Slots.RemoveAt(index);
                    }
                }
            }
        }
    }
    /// <summary>
    /// A dead tower ignores every collision, and base.OnCollision is skipped as well.
    /// </summary>
    public override void OnCollision(GameObject go, string colName)
    {
        if (Dead)
        {
            return;
        }
        if (go.GetComponent<Bullet>() != null)
        {
            Bullet bullet = go.GetComponent<Bullet>();
            if (bullet.BulletDamageType == BulletDamageType.ENGIN && ArmyType == ArmyType.VEHICLE && bullet.PlayerType == PlayerType)
            {
                this.CalculateHealth(bullet, false);
            }
            if (bullet.PlayerType == PlayerType && (go.name == "TeslaBullet" && name != "Tesla") && lasCol != go)
            {
                NGUITools.SetActive(teslaAnim, true);
                this.RunTeslaAnimation();
                lasCol = go;
                StartCoroutine(NullLastCol(go));
                this.CalculateHealth(bullet, false);
            }
            // An enemy NORMAL bullet is restarted, or only animates if it is a TeslaBullet. It
            // deals head or body damage once while it stays in lasCol.
            if (bullet.PlayerType != PlayerType && bullet.BulletType == BulletType.NORMAL)
            {
                if (go.name != "TeslaBullet")
                {
                    go.GetComponent<Bullet>().Restart();
                }
                else
                {
                    NGUITools.SetActive(teslaAnim, true);
                    this.RunTeslaAnimation();
                }
                if (lasCol != go)
                {
                    lasCol = go;
                    StartCoroutine(NullLastCol(go));
                    switch (colName)
                    {
                        case "head":
                            this.CalculateHealth(bullet, true);
                            break;
                        case "body":
                            this.CalculateHealth(bullet, false);
                            break;
                    }
                }
            }
            else
            {
                // "Explore" hits count only when no other hit is recorded in lasCol.
                if (go.name == "Explore")
                {
                    bullet = go.GetComponent<Bullet>();
                    if (lasCol == null)
                    {
                        lasCol = go;
                        StartCoroutine(NullLastCol(go));
                        this.CalculateHealth(bullet, false);
                    }
                }
            }
        }

        base.OnCollision(go, colName);
    }

    /// <summary>
    /// Clears the guard half a second later, but only if no newer hit has replaced it.
    /// </summary>
    private IEnumerator NullLastCol(GameObject go)
    {
        yield return new WaitForSeconds(.5f);
        if (lasCol == go)
        {
            lasCol = null;
        }
    }
}
