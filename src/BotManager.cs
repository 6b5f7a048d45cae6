/*
 * Plays the opponent side automatically. Start fills both army lists from the team parents and
 * subscribes to matchManager.changeTurn. On the first Opponent turn notification, SelectArmy picks
 * a random living own army other than a Trench, plus a random living enemy. Shoot then dispatches
 * on the army name to a Think method, which turns the aim angle, and for some types the distance,
 * into TrueSync shot data. That data is serialized with Json.NET into a BulletOnlineData carrying
 * a fresh GUID and the army's card ID, and handed to the army's sendData one second later.
 */
using System.Collections;
using System.Collections.Generic;
using strange.extensions.mediation.impl;
using TrueSync;
using UnityEngine;
using Newtonsoft.Json;
using System;

public class BotManager : MonoBehaviour
{
    /// <summary>
    /// Armies the bot controls, taken from the right team.
    /// </summary>
    [SerializeField] List<Army> armies = new List<Army>();
    /// <summary>
    /// Enemy armies, taken from the left team.
    /// </summary>
    [SerializeField] List<Army> OpponentArmies = new List<Army>();

    [SerializeField] GameObject rightTeamParent;
    [SerializeField] GameObject leftTeamParent;

    [SerializeField] MatchManager matchManager;


    /// <summary>
    /// Shooter and target for the current turn; every aim and range helper reads both, so they must
    /// be set first.
    /// </summary>
    Army selectedArmy;
    Army opponentArmy;

    #region common
    /// <summary>
    /// Each team slot's first child holds its Army. The right team's child count is used for both
    /// sides, so the left team needs at least as many slots. Entries are appended, so a second call
    /// would duplicate them.
    /// </summary>
    void SetArmies()
    {
        var rightArmies = rightTeamParent.transform.childCount;
        for (var i = 0; i < rightArmies; i++)
        {
            this.armies.Add(rightTeamParent.transform.GetChild(i).GetChild(0).GetComponent<Army>());
            this.OpponentArmies.Add(leftTeamParent.transform.GetChild(i).GetChild(0).GetComponent<Army>());
        }
    }

    void Start()
    {
        SetArmies();

        // Runs on every turn change, but only Opponent turns can lead to a shot.
        matchManager.changeTurn += (turn) =>
        {
            if (turn == PlayerType.Opponent)
            {
                // Only the first of consecutive Opponent notifications acts. For example,
                // Opponent, Opponent, Player, Opponent produces shots on the first and fourth.
                if (oneCall == 0)
                {
                    oneCall++;
                    SelectArmy();
                }
            }
            else
            {
                oneCall = 0;
            }
        };
    }

    int oneCall = 0;

    /// <summary>
    /// Ends without sending anything when the game is stopped or either side has no eligible army.
    /// </summary>
    void SelectArmy()
    {

        if (matchManager.stopGame)
        {
            return;
        }

        selectedArmy = UnDeadArmy;
        opponentArmy = SelectOpponentArmy;

        if (selectedArmy == null || opponentArmy == null)
        {
            return;
        }

        Shoot();
    }

    void Shoot()
    {

        // Any army name not listed here, such as Trench, sends no shot.
        switch (selectedArmy.armyName)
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
    }
    #endregion

    #region Properties
    /// <summary>
    /// Rejection sampling: draws random indices until one lands on a living army that is not a
    /// Trench. DeadAll having returned false means such an entry exists.
    /// </summary>
    private Army UnDeadArmy
    {
        get
        {
            if (DeadAll(armies))
            {
                return null;
            }
            else
            {
                var index = 0;
                while (true)
                {
                    index = UnityEngine.Random.Range(0, OpponentArmies.Count);
                    if (!armies[index].Dead &&
                        armies[index].armyName != "Trench")
                    {
                        break;
                    }
                }

                return armies[index];
            }
        }
    }

    /// <summary>
    /// Trench armies count as dead here, and an empty list returns true, so selection then yields
    /// null.
    /// </summary>
    bool DeadAll(List<Army> allArmies)
    {
        foreach (var army in allArmies)
        {
            if (!army.Dead && army.armyName != "Trench")
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Trenches can be picked as targets here, but if only living Trenches remain, DeadAll reports
    /// all dead and the getter returns null.
    /// </summary>
    Army SelectOpponentArmy
    {
        get
        {
            if (DeadAll(OpponentArmies))
            {
                return null;
            }
            else
            {
                var index = 0;
                while (true)
                {
                    index = UnityEngine.Random.Range(0, OpponentArmies.Count);
                    if (!OpponentArmies[index].Dead)
                    {
                        break;
                    }
                }

                return OpponentArmies[index];
            }
        }
    }

    /// <summary>
    /// Angle from the shooter to the target in degrees.
    /// Atan2 of shooter minus target points back at the shooter, so 180 is added to face the
    /// target; e.g. a target straight to the right gives 180 + 180 = 360, that is 0 degrees.
    /// </summary>
    Quaternion RotationCalculate(int spread)
    {
        // spread is added on top in degrees; for example, a base angle of 30 with spread -2 gives
        // 28.
        return Quaternion.Euler(new Vector3(0,0,(Mathf.Atan2((selectedArmy.transform.position.y) - (opponentArmy.transform.position.y), (selectedArmy.transform.position.x) - (opponentArmy.transform.position.x)) * Mathf.Rad2Deg) + 180 +spread));
    }
    /// <summary>
    /// Same angle with no spread. The RPG, sniper, grenade and rocket launcher shots use it and aim
    /// exactly.
    /// </summary>
    Quaternion PosCalculate
    {
        get
        {
            return Quaternion.Euler(new Vector3(0,0,(Mathf.Atan2((selectedArmy.transform.position.y) - (opponentArmy.transform.position.y), (selectedArmy.transform.position.x) - (opponentArmy.transform.position.x)) * Mathf.Rad2Deg) + 180));
        }
    }

    /// <summary>
    /// Adds a fixed offset in degrees before the spread; used to fan out multi-shot attacks.
    /// </summary>
    Quaternion RotationCalculateOffset(float degreeOffset, int spread)
    {
        return Quaternion.Euler(new Vector3(0, 0, (Mathf.Atan2((selectedArmy.transform.position.y) - (opponentArmy.transform.position.y), (selectedArmy.transform.position.x) - (opponentArmy.transform.position.x)) * Mathf.Rad2Deg) + 180 + degreeOffset+spread));
    }

    /// <summary>
    /// Straight-line distance between the two armies' transforms, in Unity units.
    /// </summary>
    float RangeCalculate
    {
        get
        {
            return Vector3.Distance(opponentArmy.transform.position, selectedArmy.transform.position);
        }

    }

    /// <summary>
    /// Random.Range with int bounds excludes the upper bound, so the spread runs from -2 to 2
    /// degrees inclusive.
    /// </summary>
    int CalculateTelorance
    {
        get
        {
            return UnityEngine.Random.Range(-2, 3);
        }
    }
    #endregion

    #region Type Shoot

    /// <summary>
    /// Sends a single TankBulletData object, not a list, with the exact aim quaternion and the
    /// range.
    /// </summary>
    public void RpgThink()
    {
        var shot = new TankBulletData();
        var aim = PosCalculate.ToTSQuaternion();
        shot.x = aim.x;
        shot.y = aim.y;
        shot.z = aim.z;
        shot.w = aim.w;
        shot.range = RangeCalculate;
        var onlineData = new BulletOnlineData()
        {
            id = System.Guid.NewGuid().ToString(),
            cardId = selectedArmy.Card.ID,
            data = JsonConvert.SerializeObject(shot),
        };

        StartCoroutine(SendDataDelay(onlineData));
    }

    /// <summary>
    /// Same payload shape as RpgThink.
    /// </summary>
    public void SniperThink()
    {
        var shot = new TankBulletData();
        var aim = PosCalculate.ToTSQuaternion();
        shot.x = aim.x;
        shot.y = aim.y;
        shot.z = aim.z;
        shot.w = aim.w;
        shot.range = RangeCalculate;

        var onlineData = new BulletOnlineData()
        {
            id = System.Guid.NewGuid().ToString(),
            cardId = selectedArmy.Card.ID,
            data = JsonConvert.SerializeObject(shot),
        };

        StartCoroutine(SendDataDelay(onlineData));
    }

   /// <summary>
   /// Same payload shape as RpgThink.
   /// </summary>
   public void GrenadeThink()
    {
        var shot = new TankBulletData();
        var aim = PosCalculate.ToTSQuaternion();
        shot.x = aim.x;
        shot.y = aim.y;
        shot.z = aim.z;
        shot.w = aim.w;
        shot.range = RangeCalculate;


        var onlineData = new BulletOnlineData()
        {
            id = System.Guid.NewGuid().ToString(),
            cardId = selectedArmy.Card.ID,
            data = JsonConvert.SerializeObject(shot),
        };

        StartCoroutine(SendDataDelay(onlineData));
    }

    /// <summary>
    /// Same payload shape as RpgThink.
    /// </summary>
    public void RocketLuncherThink()
    {
        var shot = new TankBulletData();
        var aim = PosCalculate.ToTSQuaternion();
        shot.x = aim.x;
        shot.y = aim.y;
        shot.z = aim.z;
        shot.w = aim.w;
        shot.range = RangeCalculate;


        var onlineData = new BulletOnlineData()
        {
            id = System.Guid.NewGuid().ToString(),
            cardId = selectedArmy.Card.ID,
            data = JsonConvert.SerializeObject(shot),
        };

        StartCoroutine(SendDataDelay(onlineData));
    }

    /// <summary>
    /// Sends a list holding one shot aimed with spread and no range; the list form matches the
    /// multi-shot types.
    /// </summary>
    public void SoldierThink()
    {
        var spread = CalculateTelorance;
        var shot = new SoldureBulletData();
        var aim = RotationCalculate(spread).ToTSQuaternion();
        shot.x = aim.x;
        shot.y = aim.y;
        shot.z = aim.z;
        shot.w = aim.w;

        var shots = new List<SoldureBulletData>();
        shots.Add(shot);
        var onlineData = new BulletOnlineData()
        {
            data = JsonConvert.SerializeObject(shots),
            cardId = selectedArmy.Card.ID,
            id = System.Guid.NewGuid().ToString(),
        };

        StartCoroutine(SendDataDelay(onlineData));
    }

    /// <summary>
    /// Same payload shape as SoldierThink.
    /// </summary>
    public void JetThink()
    {
        var spread = CalculateTelorance;
        var shot = new SoldureBulletData();
        var aim = RotationCalculate(spread).ToTSQuaternion();
        shot.x = aim.x;
        shot.y = aim.y;
        shot.z = aim.z;
        shot.w = aim.w;

        var shots = new List<SoldureBulletData>();
        shots.Add(shot);
        var onlineData = new BulletOnlineData()
        {
            data = JsonConvert.SerializeObject(shots),
            cardId = selectedArmy.Card.ID,
            id = System.Guid.NewGuid().ToString(),
        };

        StartCoroutine(SendDataDelay(onlineData));
    }

    /// <summary>
    /// Same payload shape as SoldierThink.
    /// </summary>
    public void TeslaThink()
    {
        var spread = CalculateTelorance;
        var shot = new SoldureBulletData();
        var aim = RotationCalculate(spread).ToTSQuaternion();
        shot.x = aim.x;
        shot.y = aim.y;
        shot.z = aim.z;
        shot.w = aim.w;

        var shots = new List<SoldureBulletData>();
        shots.Add(shot);
        var onlineData = new BulletOnlineData()
        {
            data = JsonConvert.SerializeObject(shots),
            cardId = selectedArmy.Card.ID,
            id = System.Guid.NewGuid().ToString(),
        };

        StartCoroutine(SendDataDelay(onlineData));
    }

    /// <summary>
    /// Sends only the target's Army ID, with no aim data.
    /// </summary>
    public void TerroristThink()
    {
        var attack = new TerroristData();
        attack.attackId = opponentArmy.GetComponent<Army>().ID;
        var onlineData = new BulletOnlineData
        {
            id = System.Guid.NewGuid().ToString(),
            cardId = selectedArmy.Card.ID,
            data = JsonConvert.SerializeObject(attack)
        };
        StartCoroutine(SendDataDelay(onlineData));
    }
    public void MachineGunThink()
    {
        var shots = new List<SoldureBulletData>();
        // The spread is drawn once before the loop, so all five shots carry the same rotation.
        var spread = CalculateTelorance;
        for (int i = 0; i < 5; i++)
        {
            var shot = new SoldureBulletData();
            var aim = RotationCalculate(spread).ToTSQuaternion();
            shot.x = aim.x;
            shot.y = aim.y;
            shot.z = aim.z;
            shot.w = aim.w;
            shots.Add(shot);
        }
        var onlineData = new BulletOnlineData
        {
            id = System.Guid.NewGuid().ToString(),
            cardId = selectedArmy.Card.ID,
            data = JsonConvert.SerializeObject(shots)

        };
        StartCoroutine(SendDataDelay(onlineData));
    }
    /// <summary>
    /// Three shots fanned 10 degrees apart around the aimed direction; for example, base 30 with
    /// spread 1 gives 41, 31 and 21.
    /// </summary>
    public void HelicopterThink()
    {
        var shots = new List<SoldureBulletData>();
        var spread = CalculateTelorance;

        var r1 = new SoldureBulletData();
        var d1 = RotationCalculateOffset(10, spread).ToTSQuaternion();
        r1.x = d1.x;
        r1.y = d1.y;
        r1.z = d1.z;
        r1.w = d1.w;

        var r2 = new SoldureBulletData();
        var d2 = RotationCalculate(spread).ToTSQuaternion();
        r2.x = d2.x;
        r2.y = d2.y;
        r2.z = d2.z;
        r2.w = d2.w;

        var r3 = new SoldureBulletData();
        var d3 = RotationCalculateOffset(-10, spread).ToTSQuaternion();
        r3.x = d3.x;
        r3.y = d3.y;
        r3.z = d3.z;
        r3.w = d3.w;

        shots.Add(r1);
        shots.Add(r2);
        shots.Add(r3);

        var onlineData = new BulletOnlineData
        {
            id = System.Guid.NewGuid().ToString(),
            cardId = selectedArmy.Card.ID,
            data = JsonConvert.SerializeObject(shots)

        };
        StartCoroutine(SendDataDelay(onlineData));
    }
    /// <summary>
    /// One shot with spread and range, sent as a single object.
    /// </summary>
    public void TankThink()
    {
        var spread = CalculateTelorance;
        var tankData = new TankBulletData();

        var aim = RotationCalculate(spread).ToTSQuaternion();
        tankData.x = aim.x;
        tankData.y = aim.y;
        tankData.z = aim.z;
        tankData.w = aim.w;

        tankData.range = RangeCalculate;

        var onlineData = new BulletOnlineData
        {
            id = System.Guid.NewGuid().ToString(),
            cardId = selectedArmy.Card.ID,
            data = JsonConvert.SerializeObject(tankData)
        };

        StartCoroutine(SendDataDelay(onlineData));
    }

    /// <summary>
    /// Two shots sharing spread and range, one on the aim line and one rotated 20 degrees less. For
    /// example, base 30 with spread 0 gives 30 and 10.
    /// </summary>
    public void TankDoubleThink()
    {
        var spread = CalculateTelorance;
        var shots = new List<TankBulletData>();
        var tankData = new TankBulletData();

        var aim = RotationCalculateOffset(0,spread).ToTSQuaternion();
        tankData.x = aim.x;
        tankData.y = aim.y;
        tankData.z = aim.z;
        tankData.w = aim.w;
        tankData.range = RangeCalculate;

        shots.Add(tankData);

        var tankData2 = new TankBulletData();

        var aim2 = RotationCalculateOffset(-20, spread).ToTSQuaternion();
        tankData2.x = aim2.x;
        tankData2.y = aim2.y;
        tankData2.z = aim2.z;
        tankData2.w = aim2.w;
        tankData2.range = RangeCalculate;

        shots.Add(tankData2);

        var onlineData = new BulletOnlineData
        {
            id = System.Guid.NewGuid().ToString(),
            cardId = selectedArmy.Card.ID,
            data = JsonConvert.SerializeObject(shots)
        };
        StartCoroutine(SendDataDelay(onlineData));
    }

    /// <summary>
    /// Every bot shot waits one second; selectedArmy is read when the wait ends.
    /// </summary>
    IEnumerator SendDataDelay(object data)
    {
        yield return new WaitForSeconds(1);
        selectedArmy.sendData(data);
    }

    #endregion
}
