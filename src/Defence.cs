/*
 * Defence card. Half a second after it starts, it tags every non-building army in the 3x3 grid
 * block around its cell with a DEFENCE_HEAL slot carrying its ID, and OnDead removes those tags
 * again. While the card is selected, a click on a point not owned by its own side fires its single
 * bullet there. Offline the shot runs at once; online the aim and range are serialized and sent,
 * and ShowOnline plays such a message back. OnCollision sorts incoming bullets by damage type,
 * owner and name, and uses lasCol with NullLastCol to ignore repeat hits from the last recorded
 * bullet for up to half a second.
 */
using System;
using System.Collections;
using System.Linq;
using Newtonsoft.Json;
using TrueSync;
using UnityEngine;

public class Defence : Army
{
    [SerializeField] private Helper helper;
    private Grid _myGrid;
    private Snap _mySnap;

    public override void OnAttack()
    {
        base.OnAttack();
        // The slot goes on the bullet, not on this card. Its expiry is four past the current turn
        // count, so a CHANGE_TURN_NUMBER of 10 gives an expireTime of 14, and amount carries this
        // card's Damage.
        var dataEffect = new Slot
        {
            id = ID,
            amount = Damage,
            expireTime = MatchManager.CHANGE_TURN_NUMBER + 4,
            type = SlotType.DEFENCE_BULLET
        };
        bullets[0].AddSlot(dataEffect);
    }

    /// <summary>
    /// Start runs as a coroutine, so the neighbour scan happens half a second after the card starts
    /// rather than in its first frame.
    /// </summary>
    private IEnumerator Start()
    {
        yield return new WaitForSeconds(0.5f);
        CheckAround();
    }

    void CheckAround()
    {
        // The card's parent must carry a Snap whose x, y and grid locate it. If the parent has
        // none, reading .grid from the null result throws.
        _mySnap = transform.parent.GetComponent<Snap>();
        _myGrid = _mySnap.grid;

        // The loops cover the card's own cell and its eight neighbours. For a snap at x 2, y 5
        // they visit x 1 to 3 and y 4 to 6. The own cell is skipped by the army != this check, and
        // BUILD armies are never tagged.
        for (int i = _mySnap.x - 1; i < _mySnap.x + 2; i++)
        {
            for (int j = _mySnap.y - 1; j < _mySnap.y + 2; j++)
            {
                var army = _myGrid.GetArmy(i, j);
                if (army != null && army != this && army.ArmyClass != ArmyClass.BUILD)
                {
                    // Each qualifying neighbour gets one slot with amount 0. Its only link back to
                    // this card is id = ID, which OnDead uses to find and remove it.
                    var dataEffct = new  Slot
                    {
                        id = ID,
                        type = SlotType.DEFENCE_HEAL,
                        amount = 0
                    };
                    army.AddSlot(dataEffct);
            
                }
            }
    
        }
    }

    private void Update()
    {
        CheckHealth();
            
        // Input is read only while this card is selected. The left click becomes a world point
        // through a raycast from the main camera, and a click that hits nothing does nothing.
        if (Selected)
        {
            if (Input.GetMouseButtonDown(0))
            {
                RaycastHit hit;
                if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))
                {
                    // Clicking an army or area of this card's own player is ignored and keeps the
                    // card selected, so only unowned or opposing points can be targeted.
                    if ( hit.collider.GetComponent<Army>() &&
                         hit.collider.GetComponent<Army>().PlayerType == PlayerType)
                    {
                        return;
                    }
                    
                    if ( hit.collider.GetComponent<Area>() &&
                         hit.collider.GetComponent<Area>().PlayerType == PlayerType)
                    {
                        return;
                    }
                    // The bullet collider is switched on before the branch, so it is active
                    // locally in both the offline and the online path.
                    ColliderManager.SetActiveColider(bullets[0].gameObject, true);
                    if (!MatchManager.ONLINE)
                    {
                        OnAttack();
                        Deselect();
                        helper.gameObject.SetActive(true);
                        helper.transform.position = hit.point;
                        // The aim is the angle in the XY plane from this card to the hit point. A
                        // hit 3 units right and 3 up gives Atan2(3, 3) = 45 degrees about Z. The
                        // range is the 3D distance, about 4.24 here when z is equal.
                        var targetRotation =
                            Quaternion.Euler(0, 0,
                                Mathf.Atan2(hit.point.y - transform.position.y,
                                    hit.point.x - transform.position.x) * Mathf.Rad2Deg);
                        bullets[0].GetComponent<SniperBullet>().Target = targetRotation.ToTSQuaternion();
                        bullets[0].GetComponent<SniperBullet>().Rang = Vector3.Distance(hit.point, transform.position);
                        bullets[0].GetComponent<SniperBullet>().Run = true;
                    }
                    else
                    {
                        // Online nothing is fired here. The same rotation, as a TrueSync
                        // quaternion, is split into four components plus range and sent under a
                        // fresh Guid message id.
                        var targetRotation =
                            Quaternion.Euler(0, 0,
                                Mathf.Atan2(hit.point.y - transform.position.y,
                                    hit.point.x - transform.position.x) * Mathf.Rad2Deg).ToTSQuaternion();
                        var data = new TankBulletData();
                        data.x = targetRotation.x;
                        data.y = targetRotation.y;
                        data.z = targetRotation.z;
                        data.w = targetRotation.w;
                        data.range = Vector3.Distance(hit.point, transform.position);
                        var dataSend = new BulletOnlineData()
                        {
                            id = Guid.NewGuid().ToString(),
                            cardId = ID,
                            data = JsonConvert.SerializeObject(data)
                        };

                        Deselect();
                        sendData.Invoke(dataSend);
                    }
                }
            }
        }
    }

    public override void ShowOnline(string data)
    {
        base.ShowOnline(data);
        Deselect();
        helper.gameObject.SetActive(true);
        // The receiver rebuilds the TSQuaternion from the four sent components and assigns Rang
        // before setting Run, in the same order as the offline path.
        var dataDes = JsonConvert.DeserializeObject<TankBulletData>(data);
        var targetRot = new TSQuaternion(dataDes.x, dataDes.y, dataDes.z, dataDes.w);
        bullets[0].GetComponent<SniperBullet>().Target = targetRot;
        bullets[0].GetComponent<SniperBullet>().Rang = dataDes.range;
        ColliderManager.SetActiveColider(bullets[0].gameObject, true);

        bullets[0].GetComponent<SniperBullet>().Run = true;
    }

    public override void Cancel()
    {
        Deselect();
    }

    public override void ShowHelper()
    {
       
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

    /// <summary>
    /// Uses _mySnap and _myGrid from CheckAround; a card that dies before that delayed scan has
    /// tagged no neighbour yet, so there is nothing to remove.
    /// </summary>
    public override void OnDead()
    {
        base.OnDead();
        if (_mySnap == null) return;

        for (int i = _mySnap.x - 1; i < _mySnap.x + 2; i++)
        {
            for (int j = _mySnap.y - 1; j < _mySnap.y + 2; j++)
            {
                var army = _myGrid.GetArmy(i, j);
                if (army != null && army != this && army.ArmyClass != ArmyClass.BUILD)
                {
                    // FindIndex removes only the first slot with this ID, which matches the single
                    // slot CheckAround added to each neighbour. An army that entered the block
                    // after the scan has no such slot and is left unchanged.
                    var index =army.Slots.FindIndex(t => t.id == ID);
                    if (index > -1)
                    {
                        army.Slots.RemoveAt(index);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Holds the last bullet object that dealt damage. NullLastCol clears it after half a second
    /// unless a newer object has replaced it.
    /// </summary>
    private GameObject lasCol;

    public override void OnCollision(GameObject go, string colName)
    {
        if (Dead) return;
        if (go.GetComponent<Bullet>())
        {
            var data = go.GetComponent<Bullet>();
            // Same-side ENGIN bullets affect this card only when it is a VEHICLE. They count as a
            // body hit and then fall through to the checks below.
            if (data.BulletDamageType == BulletDamageType.ENGIN &&
                ArmyType == ArmyType.VEHICLE && data.PlayerType == PlayerType)
            {
                CalculateHealth(data, false);
            }

            // AMPOOL bullets affect only HUMAN cards and end the method here. A same-side AMPOOL
            // hit on a card named Doctor returns before base.OnCollision runs.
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
                        // Only the collider names head and body deal damage, with head passing
                        // true to CalculateHealth. Any other name still records lasCol but applies
                        // nothing.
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

            // A same-side TeslaBullet hits any card not named Tesla, playing the Tesla animation
            // and dealing a body hit.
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

            // Opposing NORMAL bullets are reset on impact, except a TeslaBullet, which plays the
            // Tesla animation instead.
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
        // The identity check stops a timer started for an older bullet from clearing the record of
        // a newer one.
        if (lasCol == go)
        {
            lasCol = null;
        }
    }
}
