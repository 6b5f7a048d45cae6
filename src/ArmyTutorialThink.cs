// The scripted tutorial shots of the remaining unit types, each sending the same data as its RobotManager match.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

public partial class ArmyTutorial
{
    /// <summary>
    /// The grenade is lobbed like the sniper shot: the aim and the distance to the target.
    /// </summary>
    void GrenadeThink()
    {
        SniperThink();
    }

    /// <summary>
    /// Three shots, in the order +10 degrees, straight, then +20 degrees.
    /// </summary>
    void HelicopterThink()
    {
        List<SoldureBulletData> list = new List<SoldureBulletData>();
        foreach (var offset in new[] { 10f, 0f, 20f })
        {
            SoldureBulletData soldure = new SoldureBulletData()
            {
                x = RotationCalculateOffset(offset).x,
                y = RotationCalculateOffset(offset).y,
                z = RotationCalculateOffset(offset).z,
                w = RotationCalculateOffset(offset).w,
            };
            list.Add(soldure);
        }
        BulletOnlineData bullet = new BulletOnlineData()
        {
            id = Guid.NewGuid().ToString(),
            cardId = army.ID,
            data = JsonConvert.SerializeObject(list),
        };

        army.ShowOnline(bullet.data);
    }

    /// <summary>
    /// Jet and Tesla send one aimed shot in a list, like the soldier; the tank sends aim and range
    /// like the rocket launcher.
    /// </summary>
    void JetThink()
    {
        SoldierThink();
    }

    void TankThink()
    {
        RocketLuncherThink();
    }

    void TeslaThink()
    {
        SoldierThink();
    }
}
