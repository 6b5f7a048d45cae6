/*
 * A unit that plants a delayed bomb on an enemy unit and takes damage from bullets that hit it.
 * When it is selected and the player left-clicks a living enemy, the offline path places the bomb
 * at once. The online path only sends the target's ID, and ShowOnline repeats the same bomb
 * placement from that data. OnCollision and NullLastCol share lasCol so that one bullet object
 * deals damage at most once while it stays recorded, which is for half a second.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Terrorist : Army
{
    [SerializeField]
    private Helper helper;

    [SerializeField]
    private GameObject bomb;

    private GameObject lasCol;


    private void Update()
    {
        CheckHealth();

        RaycastHit hit;
        // The branch runs only while selected, on the frame the left button goes down, and when
        // the camera ray through the mouse hits some collider.
        if (Selected && Input.GetMouseButtonDown(0) && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))
        {
            // The target must carry an Army component, belong to the other player and not be dead.
            if (hit.collider.GetComponent<Army>() && hit.collider.GetComponent<Army>().PlayerType != this.PlayerType && !hit.collider.GetComponent<Army>().Dead)
            {
                // Selected is cleared before anything else, so a later click does nothing until
                // the unit is selected again.
                Selected = false;
                if (!MatchManager.ONLINE)
                {
                    this.bullets[0].gameObject.SetActive(true);
                    this.OnAttack();
                    GameObject bombClone = Instantiate(bomb);
                    // Only bomb position 0 is checked. If it already has a child, the bomb goes to
                    // position 1. A target with one bomb gets the second at position 1, and a
                    // third bomb also lands at position 1.
                    bombClone.transform.SetParent(hit.collider.GetComponent<Army>().bombPositions[0].childCount > 0 ?
                        hit.collider.GetComponent<Army>().bombPositions[1] : hit.collider.GetComponent<Army>().bombPositions[0]);
                    this.helper.gameObject.SetActive(true);
                    // The bomb's explosion carries this unit's owner, Damage and armyName.
                    bombClone.GetComponent<Bomb>().exploreGo.Set(PlayerType, Damage, armyName);
                    // The explode turn is four changes of turn ahead: with CHANGE_TURN_NUMBER at
                    // 10 it stores 14.
                    bombClone.GetComponent<Bomb>().ExporeTurn = MatchManager.CHANGE_TURN_NUMBER + 4;
                    // The TrueSync position is copied from the new parent after parenting, so the
                    // bomb's deterministic transform matches its visible spot.
                    bombClone.GetComponent<TrueSync.TSTransform>().position = bombClone.transform.parent.position.ToTSVector();
                    Deselect();
                    bullets[0].Restart();
                    this.bullets[0].gameObject.SetActive(false);
                    StartCoroutine(DeactiveHelper());
                }
                else
                {
                    // Online, nothing is applied here. Only the target's ID goes out, wrapped in a
                    // BulletOnlineData with a fresh Guid and this card's ID.
                    Army.ReleaseSelect();
                    TerroristData data = new TerroristData();
                    data.attackId = hit.collider.GetComponent<Army>().ID;


                    BulletOnlineData bulletOnlineData = new BulletOnlineData()
                    {
                        id = Guid.NewGuid().ToString(),
                        cardId = ID,
                        data = JsonConvert.SerializeObject(data)
                    };
                    sendData(bulletOnlineData);
                }
            }
        }
    }

    /// <summary>
    /// Hides the helper half a second after a bomb is placed.
    /// </summary>
    private IEnumerator DeactiveHelper()
    {
        yield return new WaitForSeconds(.5f);
        this.helper.gameObject.SetActive(false);
    }

    public override void Cancel()
    {
        Deselect();
    }
    public override void ShowHelper()
    {

    }
    /// <summary>
    /// Repeats the offline bomb placement from a received TerroristData, finding the target through
    /// MatchManager.GetArmy. Unlike the offline path, it does not call OnAttack.
    /// </summary>
    public override void ShowOnline(string data)
    {
        base.ShowOnline(data);
        this.bullets[0].gameObject.SetActive(true);
        this.helper.gameObject.SetActive(true);
        GameObject bombClone = Instantiate(bomb);
        bombClone.GetComponent<Bomb>().exploreGo.Set(PlayerType, Damage, armyName);
        TerroristData terroristData = JsonConvert.DeserializeObject<TerroristData>(data);
        bombClone.transform.SetParent(MatchManager.GetArmy(terroristData.attackId).bombPositions[0].childCount > 0 ?
            MatchManager.GetArmy(terroristData.attackId).bombPositions[1] : MatchManager.GetArmy(terroristData.attackId).bombPositions[0]);
        bombClone.GetComponent<Bomb>().ExporeTurn = MatchManager.CHANGE_TURN_NUMBER + 4;
        bombClone.GetComponent<TrueSync.TSTransform>().position = bombClone.transform.parent.position.ToTSVector();
        this.bullets[0].Restart();
        this.bullets[0].gameObject.SetActive(false);
        Deselect();
        StartCoroutine(DeactiveHelper());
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
    /// Only Bullet objects are handled. A dead unit still reacts to AMPOOL bullets, and AMPOOL hits
    /// count only on HUMAN units, with head or body damage chosen by colName. base.OnCollision runs
    /// after every handled bullet.
    /// </summary>
    public override void OnCollision(GameObject go, string colName)
    {
        if (go.GetComponent<Bullet>() == null)
        {
            return;
        }
        Bullet bullet = go.GetComponent<Bullet>();
        if (Dead && bullet.BulletDamageType != BulletDamageType.AMPOOL)
        {
            return;
        }
        if (go.GetComponent<Bullet>() != null)
        {
            // An ENGIN bullet from this unit's own side passes through CalculateHealth only when
            // this unit is a VEHICLE.
            if (bullet.BulletDamageType == BulletDamageType.ENGIN && ArmyType == ArmyType.VEHICLE && bullet.PlayerType == PlayerType)
            {
                this.CalculateHealth(bullet, false);
            }
            if (bullet.BulletDamageType == BulletDamageType.AMPOOL)
            {
                if (ArmyType == ArmyType.HUMAN)
                {
                    go.GetComponent<Bullet>().Restart();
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
            }
            else
            {
                // A friendly TeslaBullet plays the tesla animation and deals body damage, but not
                // on a unit named "Tesla".
                if (go.GetComponent<Bullet>().PlayerType == PlayerType && (go.name == "TeslaBullet" && name != "Tesla") && lasCol != go)
                {
                    NGUITools.SetActive(teslaAnim, true);
                    this.RunTeslaAnimation();
                    lasCol = go;
                    StartCoroutine(NullLastCol(go));
                    this.CalculateHealth(bullet, false);
                }
                // An enemy NORMAL bullet is restarted on contact, except a TeslaBullet, which only
                // starts the animation. A colName other than "head" or "body" deals no damage.
                if (go.GetComponent<Bullet>().PlayerType != PlayerType && go.GetComponent<Bullet>().BulletType == BulletType.NORMAL)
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
                    // An "Explore" hit counts only when lasCol is null, so any bullet recorded in
                    // the last half second blocks it.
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
        }
        base.OnCollision(go, colName);
    }

    /// <summary>
    /// Clears lasCol only if it still holds this same object, so an older timer never wipes a newer
    /// hit's guard.
    /// </summary>
    private IEnumerator NullLastCol(GameObject go)
    {
        yield return new WaitForSeconds(.5f);
        if (lasCol == go)
            lasCol = null;
    }
}

/// <summary>
/// The payload of an online bomb attack: the ID of the targeted unit.
/// </summary>
public class TerroristData
{
    public uint attackId;
}
