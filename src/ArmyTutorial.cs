/*
 * Plays a scripted tutorial army by building the same JSON shot payloads an online opponent would
 * send and passing their data string straight to Army.ShowOnline. AttackToPosition picks a routine
 * from the army's name, and the routine aims at the current atatckPos entry. The index then
 * advances, so later attacks aim at the next position and stay on the last one once the list runs
 * out. Shots are described by Z-axis rotation quaternions, plus the distance to the target for
 * shell-type units.
 */
using UnityEngine;
using Robot;
using System;
using TrueSync;
using Newtonsoft.Json;
using System.Collections.Generic;

public partial class ArmyTutorial : MonoBehaviour
{
    [SerializeField]
    private Transform[] atatckPos;
    [SerializeField]
    public Army army;

    private int index = 0;
    [SerializeField]
    private uint opponentId;

    /// <summary>
    /// Names with no matching case do nothing, but the index still advances.
    /// </summary>
    public void AttackToPosition()
    {
        switch (army.armyName)
        {
            case "DoubleTank":
                TankDoubleThink();
                break;
            case "Grenade":
                GrenadeThink();
                break;
            case "Helicopter":
                HelicopterThink();
                break;
            case "Jet":
                JetThink();
                break;
            case "MachineGun":
                MachineGunThink();
                break;
            case "RocketLauncher":
                RocketLuncherThink();
                break;
            case "RPG":
                RpgThink();
                break;
            case "SimpleSoldier":
                SoldierThink();
                break;
            case "SimpleTank":
                TankThink();
                break;
            case "Sniper":
                SniperThink();
                break;
            case "Terrorist":
                TerroristThink();
                break;
            case "Tesla":
                TeslaThink();
                break;
        }
        index++;
    }

    /// <summary>
    /// Builds five bullets all aimed at the same current target and serializes them as a list.
    /// </summary>
    void MachineGunThink()
    {
        List<SoldureBulletData> list = new List<SoldureBulletData>();

        for (int i = 0; i < 5; i++)
        {
            SoldureBulletData soldure = new SoldureBulletData()
            {
                x = RotationCalculate().x,
                y = RotationCalculate().y,
                z = RotationCalculate().z,
                w = RotationCalculate().w,
            };
            list.Add(soldure);
        }
        // The id and cardId are filled in as for a network packet, but only the serialized data is
        // passed to the army.
        BulletOnlineData bullet = new BulletOnlineData()
        {
            id = Guid.NewGuid().ToString(),
            cardId = army.ID,
            data = JsonConvert.SerializeObject(list),
        };

        army.ShowOnline(bullet.data);
    }

    void RocketLuncherThink()
    {
        TankBulletData shot = new TankBulletData()
        {
            x = RotationCalculate().x,
            y = RotationCalculate().y,
            z = RotationCalculate().z,
            w = RotationCalculate().w,
            range = RangeCalculate,
        };
        BulletOnlineData bullet = new BulletOnlineData()
        {
            id = Guid.NewGuid().ToString(),
            cardId = army.ID,
            data = JsonConvert.SerializeObject(shot),
        };
        army.ShowOnline(bullet.data);
    }

    void RpgThink()
    {
        TankBulletData shot = new TankBulletData()
        {
            x = RotationCalculate().x,
            y = RotationCalculate().y,
            z = RotationCalculate().z,
            w = RotationCalculate().w,
            range = RangeCalculate,
        };
        BulletOnlineData bullet = new BulletOnlineData()
        {
            id = Guid.NewGuid().ToString(),
            cardId = army.ID,
            data = JsonConvert.SerializeObject(shot),
        };

        army.ShowOnline(bullet.data);
    }

    /// <summary>
    /// A single soldier shot is still wrapped in a one-element list so the payload has the same
    /// shape as the machine gun's.
    /// </summary>
    void SoldierThink()
    {
        SoldureBulletData soldure = new SoldureBulletData()
        {
            x = RotationCalculate().x,
            y = RotationCalculate().y,
            z = RotationCalculate().z,
            w = RotationCalculate().w,
        };
        BulletOnlineData bullet = new BulletOnlineData()
        {
            data = JsonConvert.SerializeObject(new List<SoldureBulletData>() { soldure }),
            cardId = army.ID,
            id = Guid.NewGuid().ToString(),
        };

        army.ShowOnline(bullet.data);
    }

    void SniperThink()
    {
        TankBulletData shot = new TankBulletData()
        {
            x = RotationCalculate().x,
            y = RotationCalculate().y,
            z = RotationCalculate().z,
            w = RotationCalculate().w,
            range = RangeCalculate,
        };
        BulletOnlineData bullet = new BulletOnlineData()
        {
            id = Guid.NewGuid().ToString(),
            cardId = army.ID,
            data = JsonConvert.SerializeObject(shot),
        };

        army.ShowOnline(bullet.data);
    }

    /// <summary>
    /// Targets the unit with opponentId rather than a position, so it does not use atatckPos at
    /// all.
    /// </summary>
    void TerroristThink()
    {
        TerroristData terrorist = new TerroristData
        {
            attackId = opponentId,
        };
        BulletOnlineData bullet = new BulletOnlineData()
        {
            id = Guid.NewGuid().ToString(),
            cardId = army.ID,
            data = JsonConvert.SerializeObject(terrorist),
        };
        army.ShowOnline(bullet.data);
    }

    /// <summary>
    /// Fires two shells splayed 10 degrees either side of the direct line to the target, both
    /// carrying the same range.
    /// </summary>
    void TankDoubleThink()
    {
        List<TankBulletData> shots = new List<TankBulletData>();
        TankBulletData shot1 = new TankBulletData()
        {
            x = RotationCalculateOffset(10f).x,
            y = RotationCalculateOffset(10f).y,
            z = RotationCalculateOffset(10f).z,
            w = RotationCalculateOffset(10f).w,
            range = RangeCalculate,
        };
        shots.Add(shot1);
        TankBulletData shot2 = new TankBulletData()
        {
            x = RotationCalculateOffset(-10f).x,
            y = RotationCalculateOffset(-10f).y,
            z = RotationCalculateOffset(-10f).z,
            w = RotationCalculateOffset(-10f).w,
            range = RangeCalculate,
        };
        shots.Add(shot2);
        BulletOnlineData bullet = new BulletOnlineData()
        {
            id = Guid.NewGuid().ToString(),
            cardId = army.ID,
            data = JsonConvert.SerializeObject(shots),
        };

        army.ShowOnline(bullet.data);
    }

    /// <summary>
    /// Same aim as RotationCalculate with degreeOffset added to the angle.
    /// </summary>
    Quaternion RotationCalculateOffset(float degreeOffset)
    {
        return Quaternion.Euler(0f, 0f, Mathf.Atan2(army.transform.position.y - atatckPos[Mathf.Min(index, atatckPos.Length - 1)].position.y, army.transform.position.x - atatckPos[Mathf.Min(index, atatckPos.Length - 1)].position.x) * Mathf.Rad2Deg + 180f + degreeOffset);
    }

    /// <summary>
    /// Angle from the army toward the target. Atan2 of army minus target points away from the
    /// target, and adding 180 degrees turns it around. Example: a target directly to the right
    /// gives atan2(0, -dx) = 180, plus 180 = 360, which faces +x.
    /// </summary>
    Quaternion RotationCalculate()
    {
        return Quaternion.Euler(0f, 0f, Mathf.Atan2(army.transform.position.y - atatckPos[Mathf.Min(index, atatckPos.Length - 1)].position.y, army.transform.position.x - atatckPos[Mathf.Min(index, atatckPos.Length - 1)].position.x   ) * Mathf.Rad2Deg + 180f );
    }

    /// <summary>
    /// Straight-line distance from the army to the current target, with the index clamped to the
    /// last position like the aim methods.
    /// </summary>
    float RangeCalculate
    {
        get
        {
            return Vector3.Distance(atatckPos[Mathf.Min(index, atatckPos.Length - 1)].position, army.transform.position);
        }
    }
}
