/*
 * A trench that stops enemy bullets and takes body damage from them. AMPOOL bullets are ignored
 * completely. Enemy bullets that are not IGNORE_TRENCH are restarted or ended on contact. lasCol
 * and NullLastCol stop one object from dealing damage twice within a short window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Trench : Army
{
    private GameObject lasCol;

    private void Update()
    {
        CheckHealth();
    }
    #region GameLogic
    public override void OnCollision(GameObject go, string colName)
    {
        if (Dead)
        {
            return;
        }
        if (go.GetComponent<Bullet>() != null)
        {
            Bullet bullet = go.GetComponent<Bullet>();
            if (bullet.BulletDamageType == BulletDamageType.AMPOOL)
            {
                // This return also skips base.OnCollision.
                return;
            }
            if (bullet.BulletDamageType == BulletDamageType.ENGIN && ArmyType == ArmyType.VEHICLE && bullet.PlayerType == PlayerType)
            {
                this.CalculateHealth(bullet, false);
            }
            // Unlike other units, a trench takes damage from any friendly TeslaBullet.
            if (go.GetComponent<Bullet>().PlayerType == PlayerType && (go.name == "TeslaBullet") && lasCol != go)
            {
                lasCol = go;
                StartCoroutine(NullLastCol(go));
                this.CalculateHealth(bullet, false);
                NGUITools.SetActive(teslaAnim, true);
            }
            if (go.GetComponent<Bullet>().PlayerType != PlayerType && go.GetComponent<Bullet>().BulletType != BulletType.IGNORE_TRENCH)
            {
                bullet = go.GetComponent<Bullet>();

                if (go.name == "TeslaBullet")
                {
                    NGUITools.SetActive(teslaAnim, true);
                }
                // Endable bullets get OnEnd, and all others are restarted.
                if (!bullet.Endable)
                {
                    bullet.Restart();
                }
                else
                {
                    bullet.OnEnd();
                }
                // A bullet in ExplotionMode deals no damage. While the recorded hit's name
                // contains "CBomb", new bullets also deal no damage until NullLastCol clears it.
                if (lasCol != go && !bullet.ExplotionMode)
                {
                    if (lasCol != null)
                    {
                        if (!lasCol.name.Contains("CBomb"))
                        {
                            lasCol = go;
                            StartCoroutine(NullLastCol(go));
                            this.CalculateHealth(bullet, false);
                        }
                    }
                    else
                    {
                        lasCol = go;
                        StartCoroutine(NullLastCol(go));
                        this.CalculateHealth(bullet, false);
                    }

                }

            }
            else
            {
                // An "Explore" hit counts whenever it differs from the recorded object, even if
                // another hit is still recorded.
                if (go.name == "Explore")
                {
                    bullet = go.GetComponent<Bullet>();
                    if (lasCol != go)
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
    #endregion
    /// <summary>
    /// lasCol is always set just before this starts. The guard lasts 1 s, or 0.03 s for a
    /// "LaserBullet", so laser hits can register again almost at once.
    /// </summary>
    private IEnumerator NullLastCol(GameObject go)
    {
        var time = 1f;
        if (lasCol.name == "LaserBullet")
        {
            time = .03f;
        }
        yield return new WaitForSeconds(time);
        if (lasCol == go)
            lasCol = null;
    }
}
