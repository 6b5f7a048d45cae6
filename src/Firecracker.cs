/*
 * Throwing card. While it is selected, it keeps its grenade hidden and its bullet shown. A click
 * on any point that is not an army of its own side aims the bullet there by angle and distance.
 * Offline the bullet runs at once; online the aim is sent as four quaternion components and a
 * range, which ShowOnline unpacks into the same bullet settings. After a shot on either path the
 * grenade is hidden and the BoxCollider switched off, and Cancel shows the grenade again.
 * OnCollision applies bullet hits with a half-second lasCol record.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using TrueSync;
using UnityEngine;

public class Firecracker : Army
{
    [SerializeField] private Helper helper;

    private void Update()
    {
        CheckHealth();
        if (Selected)
        {
            // These calls run every frame while the card is selected, so the grenade stays hidden
            // and the bullet shown until a shot or Cancel deselects it.
            HiddenGerenade();
            NGUITools.SetActive(bullets[0].gameObject, true);
            if (Input.GetMouseButtonDown(0))
            {
                RaycastHit hit;
                if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))
                {
                    // Only an army of this card's own side blocks a target. Any other surface the
                    // ray hits is accepted.
                    if ( hit.collider.GetComponent<Army>() &&
                         hit.collider.GetComponent<Army>().PlayerType == PlayerType)
                    {
                        return;
                    }
                    ColliderManager.SetActiveColider(bullets[0].gameObject, true);
                    if (!MatchManager.ONLINE)
                    {
                        OnAttack();
                        Deselect();
                        helper.gameObject.SetActive(true);
                        helper.transform.position = hit.point;
                        // The angle is measured in the XY plane. A hit 4 units left and 4 up gives
                        // Atan2(4, -4) = 135 degrees about Z, and Rang is the 3D distance to the
                        // hit point.
                        var targetRotation = Quaternion.Euler(0, 0,
                            Mathf.Atan2(hit.point.y - transform.position.y, hit.point.x - transform.position.x) *
                            Mathf.Rad2Deg);
                        bullets[0].GetComponent<SniperBullet>().Target = targetRotation.ToTSQuaternion();
                        bullets[0].GetComponent<SniperBullet>().Rang = Vector3.Distance(hit.point, transform.position);

                        bullets[0].GetComponent<SniperBullet>().Run = true;
                    }
                    else
                    {
                        var targetRotation =
                            Quaternion.Euler(0, 0,
                                Mathf.Atan2(hit.point.y - transform.position.y,
                                    hit.point.x - transform.position.x) * Mathf.Rad2Deg).ToTSQuaternion();
                        // The message carries the TrueSync quaternion's x, y, z and w plus the
                        // range. ShowOnline rebuilds the TSQuaternion from exactly these fields.
                        var data = new TankBulletData();
                        data.x = targetRotation.x;
                        data.y = targetRotation.y;
                        data.z = targetRotation.z;
                        data.w = targetRotation.w;
                        data.range = Vector3.Distance(hit.point, transform.position);
                        var dataSend = new BulletOnlineData()
                        {
                            id = System.Guid.NewGuid().ToString(),
                            cardId = ID,
                            data = JsonConvert.SerializeObject(data)
                        };

                        Deselect();
                        sendData.Invoke(dataSend);
                    }
                    
                    // This runs after both branches, so the grenade is hidden and the collider
                    // disabled even when the shot is only sent. After this, raycasts no longer hit
                    // this BoxCollider.
                    HiddenGerenade();
                    GetComponent<BoxCollider>().enabled = false;
                }
            }
        }
    }

    public override void ShowOnline(string data)
    {
        base.ShowOnline(data);
        Deselect();
        helper.gameObject.SetActive(true);
        var dataDes = JsonConvert.DeserializeObject<TankBulletData>(data);
        var targetRot = new TSQuaternion(dataDes.x, dataDes.y, dataDes.z, dataDes.w);
        bullets[0].GetComponent<SniperBullet>().Target = targetRot;
        bullets[0].GetComponent<SniperBullet>().Rang = dataDes.range;
        ColliderManager.SetActiveColider(bullets[0].gameObject, true);
        HiddenGerenade();
        // The collider is disabled before Run is set, which matches the state the sender's Update
        // leaves behind.
        GetComponent<BoxCollider>().enabled = false;
        bullets[0].GetComponent<SniperBullet>().Run = true;
    }

    public override void Cancel()
    {
        // Reverses the HiddenGerenade calls made while the card was selected.
        ShowGerenade();
        Deselect();
    }

    public override void ShowHelper()
    {
        base.ShowHelper();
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
            // Same-side ENGIN bullets affect only a VEHICLE card, as a body hit. AMPOOL bullets
            // affect only HUMAN cards and end the method, and a same-side card named Doctor
            // returns without calling base.OnCollision.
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
                        // Only head and body deal damage, with head passing true. Other collider
                        // names record lasCol with no damage.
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

            // Same-side TeslaBullets hit any card not named Tesla.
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

    /// <summary>
    /// A timer started for an older bullet leaves a newer record in place.
    /// </summary>
    IEnumerator NullLastCol(GameObject go)
    {
        yield return new WaitForSeconds(0.5f);
        if (lasCol == go)
            lasCol = null;
    }
}
