/*
 * Repair card. While it is selected, a click on a living, non-human army of its own side raises
 * that army's health by this card's Damage and counts the fix in CounterManager. Offline the
 * repair runs at once. Online only the target's ID is sent, and ShowOnline finds the army by that
 * ID and repeats the same steps. Run takes the card out of play by showing a red or blue marker,
 * marking it dead and disabling its parent's colliders. OnCollision applies bullet damage with a
 * half-second lasCol record.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

public class Engineer : Army
{
    [SerializeField] private Helper helper;
    [SerializeField] private GameObject acharSprite;


    [SerializeField] private GameObject runRed;
    [SerializeField] private GameObject runBlue;

    public void Start()
    {
    }

    private void Update()
    {
        CheckHealth();
            
        if (Selected)
        {
            if (Input.GetMouseButtonDown(0))
            {
                RaycastHit hit;
                if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))
                {
                    // Clicks on enemy armies, dead armies or anything without an Army are ignored
                    // and keep the card selected. A HUMAN target also returns, so only non-human
                    // armies can be repaired.
                    if (hit.collider.GetComponent<Army>()
                        && hit.collider.GetComponent<Army>().PlayerType == PlayerType
                        && !hit.collider.GetComponent<Army>().Dead)
                    {
                        if ( hit.collider.GetComponent<Army>().ArmyType == ArmyType.HUMAN)
                        {
                            return;
                        }
                        if (!MatchManager.ONLINE)
                        {
                            // The bullet is activated, used through OnAttack, then reset and
                            // hidden within the same frame. The repair itself is the direct
                            // SetHealth call: health 40 with Damage 15 asks for 55.
                            bullets[0].gameObject.SetActive(true);
                            OnAttack();
                            ColliderManager.SetActiveColider(helper.gameObject, true);
                            acharSprite.transform.position = hit.collider.transform.position;
                            acharSprite.SetActive(true);
                            hit.collider.GetComponent<Army>().SetHealth(hit.collider.GetComponent<Army>().Health + Damage,false);
                            CounterManager.Instance.enginFixCount++;
                            bullets[0].Restart();
                            bullets[0].gameObject.SetActive(false);
                            Deselect();
                            // The helper whose collider was enabled above is hidden one second
                            // later by DeactiveHelper.
                            StartCoroutine(DeactiveHelper());
                        }
                        else
                        {
                            // Online, the static Army.ReleaseSelect event is raised, and only the
                            // target's ID travels in the message.
                            Army.ReleaseSelect.Invoke();
                            Deselect();
                            var data = new TerroristData(){attackId = hit.collider.GetComponent<Army>().ID};
                            var dataSend = new BulletOnlineData()
                            {
                                id = Guid.NewGuid().ToString(),
                                cardId = ID,
                                data = JsonConvert.SerializeObject(data)
                            };
                            sendData.Invoke(dataSend);
                        }
                    }
                }
            }
        }
    }

    IEnumerator DeactiveHelper()
    {
        yield return new WaitForSeconds(1);

        helper.gameObject.SetActive(false);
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

    public override void ShowOnline(string data)
    {
        base.ShowOnline(data);
        bullets[0].gameObject.SetActive(true);
        var datas = JsonConvert.DeserializeObject<TerroristData>(data);
        // The target is looked up with MatchManager.GetArmy by the received attackId. The steps
        // after this mirror the offline branch in Update.
        var target = MatchManager.GetArmy(datas.attackId);
        acharSprite.transform.position = target.transform.position;
        acharSprite.SetActive(true);
        target.GetComponent<Army>()
            .SetHealth(target.GetComponent<Army>().Health + Damage,false);
        CounterManager.Instance.enginFixCount++;
        bullets[0].Restart();
        bullets[0].gameObject.SetActive(false);
        Deselect();
        StartCoroutine(DeactiveHelper());
    }

    /// <summary>
    /// The marker is chosen by comparing color with GameConstants.RedColor, so any other colour
    /// gets the blue one. The marker is moved to the card's grandparent before Health and Dead are
    /// set directly, and the parent's colliders are switched off.
    /// </summary>
    public void Run()
    {
        if (color == GameConstants.RedColor)
        {
            runRed.SetActive(true);
            runRed.transform.SetParent(transform.parent.parent);
        }
        else
        {
            runBlue.SetActive(true);
            runBlue.transform.SetParent(transform.parent.parent);
        }

        Health = 0;
        Dead = true;

        ColliderManager.SetActiveColider(
            transform.parent.gameObject,
            false);
    }

    private GameObject lasCol;

    public override void OnCollision(GameObject go, string colName)
    {
        if (!go.GetComponent<Bullet>())
        {
            return;
        }

        var data = go.GetComponent<Bullet>();
        // While the card is dead only AMPOOL bullets get through, so a dead HUMAN engineer still
        // takes head and body AMPOOL hits. An object without a Bullet returns before
        // base.OnCollision.
        if (Dead && data.BulletDamageType != BulletDamageType.AMPOOL)
        {
            return;
        }

        if (data.BulletDamageType == BulletDamageType.AMPOOL)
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

        // Here a same-side TeslaBullet counts as a body hit whatever this card is named.
        if (go.GetComponent<Bullet>().PlayerType == PlayerType &&
            go.name == "TeslaBullet" &&  lasCol != go)
        {
            lasCol = go;
            StartCoroutine(NullLastCol(go));
            
            CalculateHealth(data, false);

            NGUITools.SetActive(teslaAnim, true);
            RunTeslaAnimation();
        }

        // Opposing NORMAL bullets are reset on impact unless they are a TeslaBullet. Only the
        // collider names head and body deal damage.
        if (data.PlayerType != PlayerType && data.BulletType ==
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

        base.OnCollision(go, colName);
    }

    IEnumerator NullLastCol(GameObject go)
    {
        yield return new WaitForSeconds(0.5f);
        // Clears the record only if no newer bullet has replaced it.
        if (lasCol == go)
            lasCol = null;
    }
}
