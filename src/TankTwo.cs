/*
 * Drives a two-barrel tank that fires two TankBullets, each with its own helper, aim and range.
 * Offline each helper's release fires its own bullet at once. Online each release appends a
 * TankBulletData to tankBulletDatas, and SendAll sends the list only once it holds two entries.
 * ShowOnline deserializes that list and replays both helpers turning to the mean of the two aims.
 * It then fires entry 0 from tankBullet and entry 1 from tankBullet2. ShowHelper must run before
 * the releases, since its online branch starts a fresh list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TrueSync;
using Newtonsoft.Json;
using System;

public class TankTwo : Army {

    [SerializeField]
    TankBullet tankBullet;
    [SerializeField]
    TankBullet tankBullet2;
    [SerializeField]
    private Helper helper;
    [SerializeField]
    private Helper helper2;


    // Update is called once per frame
    void Update() {
        CheckHealth();
    }

    /// <summary>
    /// Hides both helpers, since ShowHelper always opens both.
    /// </summary>
    public override void Cancel()
    {
        NGUITools.SetActive(helper.gameObject, false);
        NGUITools.SetActive(helper2.gameObject, false);
    }

    public IEnumerator ShowFakeHelper(List<TankBulletData> data, Action onShowFakeEnd)
    {
        if (PlayerType == PlayerType.Opponent)
        {
            helper.fakeMode = true;
            helper2.fakeMode = true;

            NGUITools.SetActive(helper.gameObject, true);
            NGUITools.SetActive(helper2.gameObject, true);

            // The received list must hold at least two entries; only the first two are read.
            Quaternion firstQuaternion = new Quaternion((float)data[0].x, (float)data[0].y, (float)data[0].z, (float)data[0].w);
            Quaternion secondQuaternion = new Quaternion((float)data[1].x, (float)data[1].y, (float)data[1].z, (float)data[1].w);
            // Both helpers turn to one angle: the component-wise mean of the two rotations, of
            // which only the z Euler angle is used. Two pure z rotations of 20 and 40 degrees give
            // roughly 30.
            Quaternion endQuaternion = new Quaternion((firstQuaternion.x + secondQuaternion.x) / 2,
                (firstQuaternion.y + secondQuaternion.y) / 2,
                (firstQuaternion.z + secondQuaternion.z) / 2,
                (firstQuaternion.w + secondQuaternion.w) / 2);

            int sign = 1;
            float elapsedTime = 0;
            float rotate = 0f;
            // rotateMode mirrors the shared angle: rotate is 180 and sign is -1, so a mean of 30
            // degrees ends at 150.
            if (rotateMode)
            {
                rotate = 180f;
                sign = -1;
            }
            float random = UnityEngine.Random.Range(rotate - 20, rotate + 20);
            // The tube radius is taken from data[0].range only, so range 1 gives 4.5. Only
            // helper's tube is animated.
            float tubeRange = (float)data[0].range * 5f - 0.5f;
            while (elapsedTime < GameConstants.ElapsedTimeFake1)
            {
                elapsedTime += Time.deltaTime;
                helper.transform.rotation = UnityEngine.Quaternion.Lerp(helper.transform.rotation, UnityEngine.Quaternion.Euler(new Vector3(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, random + sign * endQuaternion.eulerAngles.z)), elapsedTime / GameConstants.ElapsedTimeFake1);
                helper2.transform.rotation = UnityEngine.Quaternion.Lerp(helper2.transform.rotation, UnityEngine.Quaternion.Euler(new Vector3(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, random + sign * endQuaternion.eulerAngles.z)), elapsedTime / GameConstants.ElapsedTimeFake1);
                helper.Tube.radius = Mathf.Lerp(0f, tubeRange, elapsedTime / GameConstants.ElapsedTimeFake1);
                yield return new WaitForEndOfFrame();
            }
            
            float elapsedTime2 = 0;
            while (elapsedTime2 < GameConstants.ElapsedTimeFake2)
            {
                elapsedTime2 += Time.deltaTime;
                // Phase two drops the random offset so both helpers settle on the mean angle. The
                // tube radius is left where phase one ended.
                helper.transform.rotation = UnityEngine.Quaternion.Lerp(helper.transform.rotation, UnityEngine.Quaternion.Euler(new Vector3(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, rotate + sign * endQuaternion.eulerAngles.z)), elapsedTime2 / GameConstants.ElapsedTimeFake2);
                helper2.transform.rotation = UnityEngine.Quaternion.Lerp(helper2.transform.rotation, UnityEngine.Quaternion.Euler(new Vector3(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, rotate + sign * endQuaternion.eulerAngles.z)), elapsedTime2 / GameConstants.ElapsedTimeFake2);
                yield return new WaitForEndOfFrame();
            }
            yield return new WaitForSeconds(GameConstants.ElapsedTimeFake3);

            NGUITools.SetActive(helper.gameObject, false);
            NGUITools.SetActive(helper2.gameObject, false);

            // Runs only after both helpers are hidden, so both bullets fire after the replay.
            onShowFakeEnd();
        }
        else
        {
            // The other side waits one frame before the callback, so it never runs synchronously.
            yield return new WaitForEndOfFrame();
            onShowFakeEnd();
        }
    }

    public override void ShowOnline(string data)
    {
        var tankData = JsonConvert.DeserializeObject<List<TankBulletData>>(data);
        StartCoroutine(ShowFakeHelper(tankData, () => {
            base.ShowOnline(data);
            TankBulletData first = tankData[0];
            TankBulletData second = tankData[1];
            // Entry 0 drives tankBullet and entry 1 drives tankBullet2, each with its own
            // direction and range.
            ColliderManager.SetActiveColider(tankBullet.gameObject, true);
            TSQuaternion quaternion = new TSQuaternion(first.x, first.y, first.z, first.w);
            tankBullet.GetComponent<TankBullet>().Direction = quaternion;
            tankBullet.GetComponent<TankBullet>().Rang = first.range;
            ColliderManager.SetActiveColider(tankBullet2.gameObject, true);
            TSQuaternion quaternion2 = new TSQuaternion(second.x, second.y, second.z, second.w);
            tankBullet2.GetComponent<TankBullet>().Direction = quaternion2;
            tankBullet2.GetComponent<TankBullet>().Rang = second.range;
            MatchManager.CAN_SHOOT = false;
        }));
    }

    public override void ShowHelper()
    {
        if (!MatchManager.ONLINE)
        {
            helper.gameObject.SetActive(true);
            helper2.gameObject.SetActive(true);

            // Offline only the first helper's release calls OnAttack; both releases enable their
            // own bullet and clear CAN_SHOOT.
            helper.onReleaseByRange = (quaternion, range) =>
            {
                OnAttack();
                ColliderManager.SetActiveColider(tankBullet.gameObject, true);
                tankBullet.GetComponent<TankBullet>().Direction = quaternion;
                tankBullet.GetComponent<TankBullet>().Rang = range;
                MatchManager.CAN_SHOOT = false;
            };
            helper2.onReleaseByRange = (quaternion, range) =>
            {
                ColliderManager.SetActiveColider(tankBullet2.gameObject, true);
                tankBullet2.GetComponent<TankBullet>().Direction = quaternion;
                tankBullet2.GetComponent<TankBullet>().Rang = range;
                MatchManager.CAN_SHOOT = false;
            };
        }
        else
        {
            // A fresh list each time the helpers open online, so aims from an earlier round are
            // not sent again.
            tankBulletDatas = new List<TankBulletData>();
            helper.gameObject.SetActive(true);
            helper2.gameObject.SetActive(true);

            helper.onReleaseByRange = (quaternion, range) =>
            {
                TankBulletData tankData = new TankBulletData()
                {
                    x = quaternion.x,
                    y = quaternion.y,
                    z = quaternion.z,
                    w = quaternion.w,
                    range = range
                };
                // Entries are appended in the order the two helpers are released.
                tankBulletDatas.Add(tankData);
                SendAll();
            };
            helper2.onReleaseByRange = (quaternion, range) =>
            {
                TankBulletData tankData = new TankBulletData()
                {
                    x = quaternion.x,
                    y = quaternion.y,
                    z = quaternion.z,
                    w = quaternion.w,
                    range = range
                };
                tankBulletDatas.Add(tankData);
                SendAll();
            };

        }

    }

    /// <summary>
    /// Aims collected from online releases until both are in; reset by ShowHelper.
    /// </summary>
    List<TankBulletData> tankBulletDatas = new List<TankBulletData>();

    public void SendAll()
    {
        // Sends only at exactly two entries. The first release leaves the count at 1 and sends
        // nothing; the second brings it to 2 and sends both as one JSON array.
        if (tankBulletDatas.Count == 2)
        {
                BulletOnlineData data = new BulletOnlineData()
                {
                    id = System.Guid.NewGuid().ToString(),
                    cardId = ID,
                    data = JsonConvert.SerializeObject(tankBulletDatas)
                };
                sendData(data);
        }
    }


    public override void OnCollision(GameObject go, string colName)
    {
        // A dead unit ignores every hit and skips base.OnCollision.
        if (Dead)
            return;
        if (go.GetComponent<Bullet>())
        {
            Bullet bullet = go.GetComponent<Bullet>();
            // AMPOOL bullets return here, before base.OnCollision.
            if(bullet.BulletDamageType == BulletDamageType.AMPOOL)
            {
                return;
            }
            if (bullet.BulletDamageType == BulletDamageType.ENGIN && ArmyType == ArmyType.VEHICLE
              )
            {
                if(bullet.PlayerType == PlayerType)
                     CalculateHealth(bullet, false);
            }
            if ((go.GetComponent<Bullet>().PlayerType == PlayerType) && (go.name == "TeslaBullet"))
            {
                   
                // An own-side TeslaBullet applies damage with the head flag set and has no lasCol
                // guard, so each contact call counts.
                CalculateHealth(bullet, true);
                NGUITools.SetActive(teslaAnim, true);
            }
            // Enemy NORMAL bullets are restarted unless they are TeslaBullet. Only a body hit
            // applies damage here; a head hit applies none.
            if (bullet.PlayerType != PlayerType && bullet.BulletType == BulletType.NORMAL)
                {
                    if (go.name != "TeslaBullet")
                        bullet.Restart();
                    else
                    {
                        NGUITools.SetActive(teslaAnim, true);
                    }
                    if (colName == "body")
                        CalculateHealth(bullet, false);
                }
                else
                {
                    // Explosion damage applies for any bullet the enemy NORMAL branch did not
                    // take, with no repeat guard.
                    if (go.name == "Explore")
                    {
                        bullet = go.GetComponent<Bullet>();

                        CalculateHealth(bullet, false);

                    }
                }
        }
        base.OnCollision(go, colName);
    }
}
