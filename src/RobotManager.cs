/*
 * Picks and fires one shot for the computer-controlled side each time the match manager passes the
 * turn to the Opponent. After a two-second wait it rebuilds the army lists from the two team
 * objects and gives every bot army a threat score from its damage. It then gives every live player
 * army a threat score by running the same per-weapon scoring the bot uses, with the sides swapped.
 * Those stored scores become target weights in EstimateScore, and each live bot army's *Bullet
 * method keeps the best-scoring shooter, target and aim point in shared fields. Shoot hands that
 * choice to a *Think method, which turns it into an angle, range or target ID, serializes it as
 * JSON and sends it after a delay, either to be played locally or sent online. Scoring works by
 * switching BoxColliders on and off and casting lines or spheres, so which colliders are enabled
 * between calls is part of the logic.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using TrueSync;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Driven by the match manager's turn events rather than by Update. The fields _selectedArmy,
/// _targetArmy, _bulletPosition and maxScore are written by the *Bullet methods during Simulate and
/// read by Shoot, the *Think methods and the Calculate members, so they only hold a usable choice
/// after a Simulate pass has picked a shooter.
/// </summary>
[ExecuteInEditMode]
public class RobotManager : MonoBehaviour
{
    /// <summary>
    /// Target recorded by the winning *Bullet call; TerroristThink and EngineerThink read it to
    /// send the target's ID instead of an aim angle.
    /// </summary>
    private Army _targetArmy;
    public GameObject targetTest;
    /// <summary>
    /// Source of the changeTurn event subscribed in Start, and of OfflineChangeTurn, which is
    /// called after an offline shot.
    /// </summary>
    [SerializeField]
    private MatchManager _matchManager;
    /// <summary>
    /// The left team's armies, rebuilt from _leftTeam by RestartPlayerArmies; these are the targets
    /// of every bot shot and the shooters in the player threat pass.
    /// </summary>
    [SerializeField]
    private List<Army> _playerArmies = new List<Army>();
    /// <summary>
    /// The right team's armies, rebuilt by RestartBotArmies or by RestartPlayerArmies(_botArmies,
    /// _rightTeam); the bot picks its shooter from this list.
    /// </summary>
    [SerializeField]
    private List<Army> _botArmies = new List<Army>();
    /// <summary>
    /// Each direct child of a team object is a slot, and the slot's first child carries the Army;
    /// empty slots are skipped when the lists are rebuilt.
    /// </summary>
    [SerializeField]
    private GameObject _leftTeam;
    [SerializeField]
    private GameObject _rightTeam;
    /// <summary>
    /// Aim accuracy read by CalculateTelorance: the random angle error is drawn from level - 3 up
    /// to but not including 3 - level, so level 3 gives no error and level 1 gives -2 to 1 degrees.
    /// </summary>
    public int level = 3;
    /// <summary>
    /// The bot army that will fire; set only when a *Bullet result beats maxScore.
    /// </summary>
    private Army _selectedArmy;
    /// <summary>
    /// World point the chosen shot aims at; the Calculate members derive the firing angle and range
    /// from it.
    /// </summary>
    private Vector3 _bulletPosition;
    /// <summary>
    /// Best total score seen this turn across all bot armies. SimulateDelay resets it to -10000, so
    /// the first result above that is kept, and a later bot replaces the choice only with a
    /// strictly higher score; ties keep the earlier bot in _botArmies order.
    /// </summary>
    private int maxScore = -10000;
    private float maxDegree = -1000;
    private int oneCall;
    /// <summary>
    /// Static, so one flag is shared by every instance. Once true, no new simulation starts,
    /// Simulate returns at once and a pending shot is not sent; OnEnable sets it back to false.
    /// </summary>
    [SerializeField]
    public static bool EndMatch = false;

    void Update()
    {

    }


    /// <summary>
    /// Returns a point far along the line from origin through target, used as the end of a linecast
    /// so the ray runs past the target. It goes 100 units in x beyond target on the side away from
    /// origin, following the same slope, then rotates that point by deg degrees counterclockwise
    /// about the world origin with the standard 2D rotation matrix. Example: origin (0,0), target
    /// (1,2), deg 0 gives slope 2, side 1 and far point (101, 202), returned unchanged.
    /// </summary>
    private Vector3 RayTarget(Transform origin, Vector3 target, float deg)
    {
        // Drops z so the line is worked out in the x-y plane.
        Vector3 other = new Vector3(target.x, target.y);
        float slope = (other.y - origin.position.y) / (other.x - origin.position.x);
        int side = 0;
        if (other.x > origin.position.x)
        {
            side = 1;
        }
        else
        {
            side = -1;
        }
        Vector3 farPoint = new Vector3(other.x + 100 * side, other.y + slope * 100 * side);
        // With deg 0 the cosine is 1 and the sine 0, so x1 and y1 equal farPoint; DefaultScore
        // passes degree * j, so only its fanned rays after the first get a nonzero angle.
        float x1 = (float)(Math.Cos(deg * Math.PI / 180) * farPoint.x - Math.Sin(deg * Math.PI / 180) * farPoint.y);
        float y1 = (float)(Math.Sin(deg * Math.PI / 180) * farPoint.x + Math.Cos(deg * Math.PI / 180) * farPoint.y);
        return new Vector3(x1, y1);

    }

    #region BOT_LOGIC

    /// <summary>
    /// Clears the end flag each time the component is enabled, since a static value is not reset by
    /// creating a new instance.
    /// </summary>
    private void OnEnable()
    {
        EndMatch = false;
    }
    /// <summary>
    /// Hooks the bot into the turn cycle through the match manager's changeTurn event; the handler
    /// below starts at most one SimulateDelay per Opponent turn.
    /// </summary>
    void Start()
    {
        // Runs on every turn change. The bot acts only on Opponent turns, and oneCall makes sure one
        // simulation starts per Opponent turn even if Opponent is raised more than once. Any other turn
        // resets the guard.
        _matchManager.changeTurn += turn =>
        {
            if (!EndMatch)
            {
                if (turn == PlayerType.Opponent)
                {
                    if (oneCall == 0)
                    {
                        oneCall++;
                        StartCoroutine(SimulateDelay());
                    }
                }
                else oneCall = 0;
            }
        };
    }

    /// <summary>
    /// Waits two seconds of scaled game time, then rebuilds both army lists, clears the best-score
    /// state and runs Simulate in the same frame. maxDegree is reset alongside maxScore.
    /// </summary>
    private IEnumerator SimulateDelay()
    {
        yield return new WaitForSeconds(2f);
        ResetArmies();
        maxScore = -10000;
        maxDegree = -1000;
        Simulate();
    }

    /// <summary>
    /// The player list is rebuilt with colliders enabled; the bot list is rebuilt without touching
    /// colliders.
    /// </summary>
    private void ResetArmies()
    {
        RestartPlayerArmies(_playerArmies, _leftTeam);
        RestartBotArmies();
    }

    /// <summary>
    /// Walks the slots of _rightTeam in order; a slot with no children is skipped, otherwise its
    /// first child supplies the Army, so list order follows slot order and empty slots leave no
    /// gap.
    /// </summary>
    private void RestartBotArmies()
    {
        _botArmies.Clear();
        for (int i = 0; i < _rightTeam.transform.childCount; i++)
        {
            if (_rightTeam.transform.GetChild(i).childCount > 0)
            {
                _botArmies.Add(_rightTeam.transform.GetChild(i).GetChild(0).GetComponent<Army>());
            }
        }
    }

    /// <summary>
    /// Same slot walk as RestartBotArmies for any team and list, plus switching every listed army's
    /// BoxCollider back on. Simulate calls it between evaluations to undo collider changes left by
    /// the previous scoring call; dead armies are enabled too, so callers follow it with
    /// DeactivePlayerDead.
    /// </summary>
    private void RestartPlayerArmies(List<Army> armies, GameObject playerSide)
    {
        // Clearing first means repeated calls never duplicate entries.
        armies.Clear();
        for (int i = 0; i < playerSide.transform.childCount; i++)
        {
            if (playerSide.transform.GetChild(i).childCount > 0)
            {
                armies.Add(playerSide.transform.GetChild(i).GetChild(0).GetComponent<Army>());
            }
        }
        foreach (var armie in armies)
        {
            armie.GetComponent<BoxCollider>().enabled = true;
        }
    }

    /// <summary>
    /// Three passes in fixed order. First each live bot army gets a Score from its damage; then
    /// each live player army gets a Score equal to the best total its own weapon could reach
    /// against the bot armies; then each live bot army is evaluated as a shooter against the player
    /// armies. The order matters because EstimateScore weighs a target by its Score through
    /// ArmyWeights, so player threat scores use the bot scores set just before, and bot choices use
    /// the player scores. Shoot then fires what the last pass left in the shared fields.
    /// </summary>
    public void Simulate()
    {
        if (EndMatch)
        {
            return;
        }
        //consider bot damage
        foreach (var botArmy in _botArmies)
        {
            // Example: a live MachineGun with Damage 4 gets Score 20, a Trench 0, any other type
            // its Damage. Dead armies keep whatever Score they already had.
            if ((botArmy.Dead == false && botArmy.Health > 0))
            {
                switch (botArmy.armyName)
                {
                    case ("MachineGun"):
                        botArmy.Score = botArmy.Damage * 5;
                        break;
                    case ("Trench"):
                        botArmy.Score = 0;
                        break;
                    default:
                        botArmy.Score = botArmy.Damage;
                        break;
                }
            }
        }
        

        //mohasebe bazi player
        for (int i = 0; i < _playerArmies.Count; i++)
        {
            // A dead or zero-health player army gets Score 0, which makes its weight in
            // ArmyWeights 0 unless it is a Grenade, whose weight is its Degree.
            if (_playerArmies[i].Dead || _playerArmies[i].Health <= 0)
            {
                _playerArmies[i].Score = 0;
            }
            else
            {
                // Every scoring method switches colliders on both lists on or off, so the bot list
                // is rebuilt with colliders on before each player army is scored, and dead bot
                // armies are then switched off so lines pass through them.
                RestartPlayerArmies(_botArmies, _rightTeam);  // refresh colliders
                DeactivePlayerDead(_botArmies);
                // Here the player army is the shooter and the bot armies are its targets, so Score
                // records how much damage-weighted value that player unit threatens. A name with
                // no case leaves its Score unchanged.
                switch (_playerArmies[i].armyName)
                {
                    case ("Doctor"):
                        _playerArmies[i].Score = DoctorScore(_playerArmies[i], _playerArmies, _botArmies).bestScore;
                        break;
                    case ("DoubleTank"):
                        // DoubleTank fires 2 shells 20 degrees apart; the same bulletCount and
                        // degree pairs are passed again for bot armies in the third pass.
                        _playerArmies[i].Score = TankScore(_playerArmies[i], _playerArmies, _botArmies, 2, 20).bestScore;
                        break;
                    case ("Engineer"):
                        _playerArmies[i].Score = EngineerScore(_playerArmies[i], _playerArmies, _botArmies).bestScore;
                        break;
                    case ("Grenade"):
                        _playerArmies[i].Score = AnyShootScore(_playerArmies[i], _playerArmies, _botArmies).bestScore;
                        break;
                    case ("Helicopter"):
                        // Helicopter gets 3 rays each 10 degrees further round than the last;
                        // below, MachineGun gets 5 rays along one line and Volley 10 rays 10
                        // degrees apart.
                        _playerArmies[i].Score = DefaultScore(_playerArmies[i], _playerArmies, _botArmies, 3, 10).bestScore;
                        break;
                    case ("Jet"):
                        _playerArmies[i].Score = JetScore(_playerArmies[i], _playerArmies, _botArmies).bestScore;
                        break;
                    case ("MachineGun"):
                        _playerArmies[i].Score = DefaultScore(_playerArmies[i], _playerArmies, _botArmies, 5, 0).bestScore;
                        break;
                    case ("RocketLauncher"):
                        _playerArmies[i].Score = AnyShootScore(_playerArmies[i], _playerArmies, _botArmies).bestScore;
                        break;
                    case ("RPG"):
                        _playerArmies[i].Score = RPGScore(_playerArmies[i], _playerArmies, _botArmies).bestScore;
                        break;
                    case ("Trench"):
                        _playerArmies[i].Score = 0;
                        break;
                    case ("SimpleSoldier"):
                        _playerArmies[i].Score = DefaultScore(_playerArmies[i], _playerArmies, _botArmies).bestScore;
                        break;
                    case ("SimpleTank"):
                        _playerArmies[i].Score = TankScore(_playerArmies[i], _playerArmies, _botArmies).bestScore;
                        break;
                    case ("Sniper"):
                        _playerArmies[i].Score = SniperScore(_playerArmies[i], _playerArmies, _botArmies).bestScore;
                        break;
                    case ("Terrorist"):
                        _playerArmies[i].Score = TerroristScore(_playerArmies[i], _playerArmies, _botArmies).bestScore;
                        break;
                    case ("Tesla"):
                        _playerArmies[i].Score = TeslaScore(_playerArmies[i], _playerArmies, _botArmies).bestScore;
                        break;
                    case ("TowerElectric"):
                        _playerArmies[i].Score = DefaultScore(_playerArmies[i], _playerArmies, _botArmies).bestScore;
                        break;
                    case ("AntiAircraft"):
                        _playerArmies[i].Score = DefaultScore(_playerArmies[i], _playerArmies, _botArmies).bestScore;
                        break;
                    case ("Defence"):
                        _playerArmies[i].Score = DefaultScore(_playerArmies[i], _playerArmies, _botArmies).bestScore;
                        break;
                    case ("Volley"):
                        _playerArmies[i].Score = DefaultScore(_playerArmies[i], _playerArmies, _botArmies, 10, 10)
                            .bestScore;
                        break;
                    case ("Firecracker"):
                        _playerArmies[i].Score = FireCrackerScore(_playerArmies[i], _playerArmies, _botArmies).bestScore;
                        break;
                    case ("Mortar"):
                        _playerArmies[i].Score = AnyShootScore(_playerArmies[i], _playerArmies, _botArmies).bestScore;
                        break;
                    case ("Laser"):
                        _playerArmies[i].Score = LaserScore(_playerArmies[i], _playerArmies, _botArmies).bestScore;
                        break;
                    case ("Chemical"):
                        _playerArmies[i].Score = DefaultScore(_playerArmies[i], _playerArmies, _botArmies).bestScore;
                        break;
                    case ("Microwave"):
                        _playerArmies[i].Score = TeslaScore(_playerArmies[i], _playerArmies, _botArmies).bestScore;
                        break;
                    case ("Cowboy"):
                        _playerArmies[i].Score = DefaultScore(_playerArmies[i], _playerArmies, _botArmies).bestScore;
                        break;
                    case ("AircraftCarrier"):
                        _playerArmies[i].Score = DefaultScore(_playerArmies[i], _playerArmies, _botArmies).bestScore;
                        break;
                    case ("Submarine"):
                        _playerArmies[i].Score = DefaultScore(_playerArmies[i], _playerArmies, _botArmies).bestScore;
                        break;
                }
            }
        }
        
        //reset active collider
        ActiveArmies(_playerArmies);
        //tanzim bazi ha bara bot
        foreach (var botArmy in _botArmies)
        {
            // Same live-only filter as the first pass. Each live bot army is tried as the shooter,
            // and its *Bullet method replaces the shared choice only when its result beats
            // maxScore.
            if ((botArmy.Dead == false && botArmy.Health > 0))
            {
                 // Rebuilds the player list with colliders on because the previous bot's scoring
                 // may have switched some off; TeslaScore, for example, disables each collider it
                 // hits.
                 RestartPlayerArmies(_playerArmies, _leftTeam);  // refresh colliders
                DeactivePlayerDead(_playerArmies);
               
                // Trench has no case here, so a bot Trench is never chosen to fire.
                switch (botArmy.armyName)
                {
                    case ("Doctor"):
                        DoctorBullet(botArmy);
                        break;
                    case ("DoubleTank"):
                        TankBullet(botArmy, 2, 20);
                        break;
                    case ("Engineer"):
                        EngineerBullet(botArmy);
                        break;
                    case ("Grenade"):
                        AnyShootBullet(botArmy);
                        break;
                    case ("Helicopter"):
                        DefaultBullet(botArmy, 3, 10);
                        break;
                    case ("Jet"):
                        JetBullet(botArmy);
                        break;
                    case ("MachineGun"):
                        DefaultBullet(botArmy, 5, 0);
                        break;
                    case ("RocketLauncher"):
                        AnyShootBullet(botArmy);
                        break;
                    case ("RPG"):
                        RPGBullet(botArmy);
                        break;
                    case ("SimpleSoldier"):
                        DefaultBullet(botArmy);
                        break;
                    case ("SimpleTank"):
                        TankBullet(botArmy);
                        break;
                    case ("Sniper"):
                        SniperBullet(botArmy);
                        break;
                    case ("Terrorist"):
                        TerroristBullet(botArmy);
                        break;
                    case ("Tesla"):
                        TeslaBullet(botArmy);
                        break;
                    case ("TowerElectric"):
                        DefaultBullet(botArmy);
                        break;
                    case ("AntiAircraft"):
                        DefaultBullet(botArmy);
                        break;
                    case ("Defence"):
                        DefaultBullet(botArmy);
                        break;
                    case ("Volley"):
                        DefaultBullet(botArmy, 10, 10);
                        break;
                    case ("Firecracker"):
                        FireCrackerBullet(botArmy);
                        break;
                    case ("Mortar"):
                        AnyShootBullet(botArmy);
                        break;
                    case ("Laser"):
                        LaserBullet(botArmy);
                        break;
                    case ("Chemical"):
                        DefaultBullet(botArmy);
                        break;
                    case ("Microwave"):
                        TeslaBullet(botArmy);
                        break;
                    case ("Cowboy"):
                        DefaultBullet(botArmy);
                        break;
                    case ("AircraftCarrier"):
                        DefaultBullet(botArmy);
                        break;
                    case ("Submarine"):
                        DefaultBullet(botArmy);
                        break;
                }
            }
        }

        Shoot();
    }

    /// <summary>
    /// Turns the colliders of both sides back on, since scoring leaves many disabled and the real
    /// shot must be able to hit them, then dispatches on the chosen army's name to the matching
    /// *Think method. Each Think method ends by starting SendDataDelay, so Shoot returns before the
    /// shot is delivered.
    /// </summary>
    void Shoot()
    {
         ActiveArmies(_botArmies);
         ActiveArmies(_playerArmies);
        switch (_selectedArmy.armyName)
        {
            case ("Engineer"):
                EngineerThink();
                break;

            case ("Doctor"):
                DoctorThink();
                break;

            case ("DoubleTank"):
                TankDoubleThink();
                break;

            case ("Grenade"):
                GrenadeThink();
                break;

            case ("Helicopter"):
                HelicopterThink();
                break;

            case ("Jet"):
                JetThink();
                break;

            case ("MachineGun"):
                MachineGunThink();
                break;

            case ("RocketLauncher"):
                RocketLuncherThink();
                break;

            case ("RPG"):
                RpgThink();
                break;

            case ("SimpleSoldier"):
                SoldierThink();
                break;

            case ("SimpleTank"):
                TankThink();
                break;

            case ("Sniper"):
                SniperThink();
                break;

            case ("Terrorist"):
                TerroristThink();
                break;

            case ("Tesla"):
                TeslaThink();
                break;

            case ("TowerElectric"):
                TowerElectricThink();
                break;

            case ("AntiAircraft"):
                AntiAircraftThink();
                break;

            case ("Defence"):
                DefenceThink();
                break;

            case ("Volley"):
                VolleyThink();
                break;

            case ("Firecracker"):
                FireCrackerThink();
                break;

            case ("Mortar"):
                MortarThink();
                break;

            case ("Laser"):
                LaserThink();
                break;

            case ("Chemical"):
                ChemicalThink();
                break;

            case ("Microwave"):
                MicrowaveThink();
                break;
            case ("Cowboy"):
                CowboyThink();
                break;
            case ("AircraftCarrier"):
                AircraftCarrierThink();
                break;
            case ("Submarine"):
                SubmarineThink();
                break;
                
        }

    }

    /// <summary>
    /// For each live opponent, traces a bouncing beam of up to 7 segments, each cast from the last
    /// unit hit, adding EstimateScore for every unit struck. Own non-dead colliders are on, so a
    /// segment can stop on a friendly unit and count it. A segment that hits a collider without an
    /// Army ends the beam; the opponent with the highest total becomes the target, aimed at its
    /// centre.
    /// </summary>
    BestScoreStruct LaserScore(Army myArmy, List<Army> myArmies, List<Army> opponentArmies)
    {
        BestScoreStruct best = new BestScoreStruct();
        
        for (var i = 0; i < opponentArmies.Count; i++)
        {
            // Collider states are set again for each opponent, so every candidate is traced from
            // the same starting state.
            foreach (var army in myArmies)
            {
                if (!army.Dead)
                {
                    army.GetComponent<BoxCollider>().enabled = true;
                }
            }

            ActiveArmies(opponentArmies);
            DeactivePlayerDead(opponentArmies);
            int sum = 0;
            Army opponentArmy = opponentArmies[i];
            if (opponentArmy.Dead == false && opponentArmy.Health > 0)
            {
                Transform origin = myArmy.transform;
                Vector3 target = opponentArmy.transform.position;
                for (int j = 0; j < 7; j++)
                {
                    RaycastHit hit;
                    // RayTarget with angle 0 gives the far end of the current segment, so the cast
                    // runs from origin past target.
                    if (Physics.Linecast(origin.position, RayTarget(origin, target, 0), out hit))
                    {
                        Army hitArmy = hit.collider.GetComponent<Army>();
                        if (hitArmy != null)
                        {
                            // Reflects the beam off the struck unit: the horizontal direction is
                            // reversed and the slope's sign with it. Example: origin x 0, target x
                            // 5 and slope 1 give x1 -100 and y1 100, so the next segment runs from
                            // the hit unit toward a point 100 left and 100 up of it, turning an
                            // up-right beam into an up-left one.
                            float slope = (target.y - origin.position.y) / (target.x - origin.position.x);
                            float x1 = 100;
                            if (origin.transform.position.x < target.x)
                            {
                                x1 = -100;
                            }

                            float y1 = -slope * (x1);
                            // origin is replaced only after slope and x1 are worked out, so both
                            // still describe the segment that was just cast.
                            origin = hitArmy.transform;
                            target = new Vector3(origin.position.x + x1, origin.position.y + y1);
                            sum += EstimateScore(myArmy, hitArmy);
                        }
                        else
                        {
                            break;
                        }
                    }
                }

                // Only a strictly higher total replaces the best, so ties keep the earlier
                // opponent in list order.
                if (sum > best.bestScore)
                {
                    best.bestScore = sum;
                    best.targetArmy = opponentArmy;
                    best.targetPosition = opponentArmy.transform.position;
                }
            }
        }

        return best;
    }

    /// <summary>
    /// Scores the laser for this bot army against the player armies and, when the result beats the
    /// turn's best, records this bot as the shooter along with its target and aim point. The other
    /// *Bullet methods follow the same pattern with their own scoring method.
    /// </summary>
    void LaserBullet(Army botArmy)
    {
        BestScoreStruct result = LaserScore(botArmy, _botArmies, _playerArmies);
        if (result.bestScore > maxScore)
        {
            _targetArmy = result.targetArmy;
            _selectedArmy = botArmy;
            _bulletPosition = result.targetPosition;
            maxScore = result.bestScore;
        }
    }

    /// <summary>
    /// Evaluates five aim points around each live opponent: its centre and four points offset about
    /// 0.12 in both x and y. For each aim point it casts eight 20-unit lines in the four axis and
    /// four diagonal directions, starting from the shooter shifted by signX, signY and the line's
    /// own direction, and sums EstimateScore for each army hit. Own colliders stay off, so only
    /// opponents count; the highest sum picks the target and aim point.
    /// </summary>
    BestScoreStruct FireCrackerScore(Army myArmy, List<Army> myArmies, List<Army> opponentArmies)
    {
        BestScoreStruct best = new BestScoreStruct();
        // Turned off once before the loop; nothing later in this method switches them back on.
        foreach (var army in myArmies)
        {
            army.GetComponent<BoxCollider>().enabled = false;
        }

        for (int i = 0; i < opponentArmies.Count; i++)
        {
            Army opponentArmy = opponentArmies[i];
            if (opponentArmy.Dead == false && opponentArmy.Health > 0)
            {
                for (int j = 0; j < 5; j++)
                {
                    int sum = 0;
                    Vector3 pos = opponentArmy.transform.position;
                    int signX = 0;
                    int signY = 0;
                    switch (j)
                    {
                        case 0:
                            signX = 0;
                            signY = 0;
                            break;
                        case 1:
                            signX = 1;
                            signY = -1;
                            break;
                        case 2:
                            signX = -1;
                            signY = 1;
                            break;
                        case 3:
                            signX = -1;
                            signY = -1;
                            break;
                        case 4:
                            signX = 1;
                            signY = 1;
                            break;
                    }

                    // sqrt(2) * 0.17 / 2 is about 0.120, so each diagonal point lies 0.17 from the
                    // opponent's centre; case 0 keeps the centre itself.
                    pos = new Vector3(
                        opponentArmy.transform.position.x + signX * (float) Math.Sqrt(2) * .17f / 2,
                        opponentArmy.transform.position.y + signY * (float) Math.Sqrt(2) * .17f / 2);
                    ActiveArmies(opponentArmies);
                    for (int k = 0; k < 8; k++)
                    {
                        int x = 0;
                        int y = 0;
                        switch (k)
                        {
                            case 0:
                                x = 0;
                                y = 1;
                                break;
                            case 1:
                                x = 1;
                                y = 1;
                                break;
                            case 2:
                                x = -1;
                                y = 1;
                                break;
                            case 3:
                                x = 1;
                                y = 0;
                                break;
                            case 4:
                                x = -1;
                                y = 0;
                                break;
                            case 5:
                                x = 0;
                                y = -1;
                                break;
                            case 6:
                                x = 1;
                                y = -1;
                                break;
                            case 7:
                                x = -1;
                                y = -1;
                                break;
                        }

                        // Each ray starts one unit away from the shooter in its direction, plus
                        // the aim-point offset signX, signY. This keeps the ray from starting
                        // inside the shooter's own collider.
                        Vector3 origin = new Vector3(myArmy.transform.position.x + signX + x,
                            myArmy.transform.position.y + signY + y);
                        RaycastHit hit;
                        // Each line runs 20 units along (x, y), so the diagonal lines cover 20
                        // units on both axes.
                        if (Physics.Linecast(origin,
                            new Vector3(origin.x + x * 20, origin.y + y * 20),
                            out hit))
                        {
                            Army hitArmy = hit.collider.GetComponent<Army>();
                            if (hitArmy != null)
                                sum += EstimateScore(myArmy, hitArmy);
                        }
                    }

                    if (best.bestScore < sum)
                    {
                        best.bestScore = sum;
                        best.targetArmy = opponentArmy;
                        best.targetPosition = pos;
                    }
                }
            }
        }

        return best;
    }

    void FireCrackerBullet(Army botArmy)
    {
        BestScoreStruct result = FireCrackerScore(botArmy, _botArmies, _playerArmies);
        if (result.bestScore > maxScore)
        {
            _targetArmy = result.targetArmy;
            _selectedArmy = botArmy;
            _bulletPosition = result.targetPosition;
            maxScore = result.bestScore;
        }
    }

    /// <summary>
    /// Same selection rule as LaserBullet, fed by TeslaScore; Microwave armies use it too.
    /// </summary>
    void TeslaBullet(Army botArmy)
    {
        BestScoreStruct result = TeslaScore(botArmy, _botArmies, _playerArmies);
        if (result.bestScore > maxScore)
        {
            _targetArmy = result.targetArmy;
            _selectedArmy = botArmy;
            _bulletPosition = result.targetPosition;
            maxScore = result.bestScore;
        }
    }

    /// <summary>
    /// Casts the same line from the shooter past each live opponent up to 7 times, switching off
    /// the collider of every unit it hits so the next cast reaches the unit behind. The sum of
    /// EstimateScore over those hits, at most seven units, rates the opponent. Own non-dead
    /// colliders are on, so friendly units on the line are hit as well and count against the total.
    /// </summary>
    BestScoreStruct TeslaScore(Army myArmy, List<Army> myArmies, List<Army> opponentArmies)
    {
        BestScoreStruct best = new BestScoreStruct();
        for (var i = 0; i < opponentArmies.Count; i++)
        {
            // Restores collider states for each opponent, undoing the switch-offs made by the
            // casts for the previous opponent.
            foreach (var army in myArmies)
            {
                if (!army.Dead)
                {
                    army.GetComponent<BoxCollider>().enabled = true;
                }
            }
            ActiveArmies(opponentArmies);
            DeactivePlayerDead(opponentArmies);
            int sum = 0;
            Army opponentArmy = opponentArmies[i];
            if (opponentArmy.Dead == false && opponentArmy.Health > 0)
            {
                for (int j = 0; j < 7; j++)
                {
                    RaycastHit hit;
                    // All seven casts use the same endpoints; only the colliders disabled in
                    // between make them differ. A cast that hits nothing or a collider without an
                    // Army adds nothing and leaves the next cast unchanged.
                    if (Physics.Linecast(myArmy.transform.position,
                            RayTarget(myArmy.transform, opponentArmy.transform.position, 0),
                            out hit))
                    {
                        Army hitArmy = hit.collider.GetComponent<Army>();
                        if (hitArmy != null)
                        {
                            hitArmy.GetComponent<BoxCollider>().enabled = false;
                            sum += EstimateScore(myArmy, hitArmy);
                        }
                    }
                }

                if (sum > best.bestScore)
                {
                    best.bestScore = sum;
                    best.targetArmy = opponentArmy;
                    best.targetPosition = opponentArmy.transform.position;
                }
            }
        }

        return best;
    }

    /// <summary>
    /// The defaults give one shell with no spread, as used for SimpleTank.
    /// </summary>
    void TankBullet(Army botArmy, int bulletCount = 1, int degree = 0)
    {
        BestScoreStruct result = TankScore(botArmy, _botArmies, _playerArmies, bulletCount, degree);
        if (maxScore < result.bestScore)
        {
            _bulletPosition = result.targetPosition;
            _selectedArmy = botArmy;
            _targetArmy = result.targetArmy;
            maxScore = result.bestScore;
        }
    }

    /// <summary>
    /// Models shells that land at a point. For each live opponent it tries five aim points, the
    /// centre and four diagonals about 0.092 off on each axis, and for each fires bulletCount
    /// shells, shell k turned k * degree degrees about the shooter from the shooter-to-aim vector.
    /// Every live army inside a 0.13 sphere at a landing point adds EstimateScore, summed over all
    /// shells; own colliders are off, so only opponents can score.
    /// </summary>
    BestScoreStruct TankScore(Army myArmy, List<Army> myArmies, List<Army> opponentArmies, int bulletCount = 1, int degree = 0)
    {
        BestScoreStruct best = new BestScoreStruct();
        foreach (var army in myArmies)
        {
            army.GetComponent<BoxCollider>().enabled = false;
        }

        for (int i = 0; i < opponentArmies.Count; i++)
        {
            Army opponentArmy = opponentArmies[i];
            if (opponentArmy.Dead == false && opponentArmy.Health > 0)
            {
                DeactiveArmies(opponentArmies);
                List<string> hitArmyNames = new List<string>();
                for (int j = 0; j < 5; j++)
                {
                    int sum = 0;
                    Vector3 pos = opponentArmy.transform.position;

                    for (int k = 0; k < bulletCount; k++)
                    {
                        int signX = 0;
                        int signY = 0;
                        if (j == 0)
                        {
                            signX = 0;
                            signY = 0;
                        }
                        else if (j == 1)
                        {
                            signX = 1;
                            signY = -1;
                        }
                        else if (j == 2)
                        {
                            signX = -1;
                            signY = 1;
                        }
                        else if (j == 3)
                        {
                            signX = -1;
                            signY = -1;
                        }
                        else if (j == 4)
                        {
                            signX = 1;
                            signY = 1;
                        }

                        // 0.13 * sqrt(2) / 2 is about 0.092, so diagonal aim points sit 0.13 from
                        // the opponent's centre, the same distance as the blast radius.
                        float dx = opponentArmy.transform.position.x + signX * (float) Math.Sqrt(2) * .13f / 2 -
                                  myArmy.transform.position.x;
                        float dy = opponentArmy.transform.position.y + signY * (float) Math.Sqrt(2) * .13f / 2 -
                                  myArmy.transform.position.y;
                        // Standard 2D rotation of (dx, dy) by k * degree degrees, then moved back
                        // to the shooter's position. Example: DoubleTank with degree 20 lands
                        // shell 0 on the aim point and shell 1 at the same distance turned 20
                        // degrees counterclockwise.
                        float x1 = (float) (Math.Cos(k * degree * Math.PI / 180) * dx -
                                            Math.Sin(k * degree * Math.PI / 180) * dy) + myArmy.transform.position.x;
                        float y1 = (float) (Math.Sin(k * degree * Math.PI / 180) * dx +
                                            Math.Cos(k * degree * Math.PI / 180) * dy) + myArmy.transform.position.y;
            
                        // pos ends as the last shell's landing point, and that is the aim point
                        // recorded for the best candidate.
                        pos = new Vector3(x1, y1);
                        ActiveArmies(opponentArmies);

                        //ارتش هایی که درمعرض حمله هستن در آرایه بولت ایمپکت اضافه میشن
                        Collider[] colliders = Physics.OverlapSphere(new Vector3(x1, y1), .13f);
                        hitArmyNames.Clear();
                        foreach (var hitCollider in colliders)
                        {
                            // Dead armies caught in the sphere are skipped; each collider's Army
                            // supplies both its name and its score.
                            if (hitCollider.GetComponent<Army>() && !hitCollider.GetComponent<Army>().Dead)
                            {
                                hitArmyNames.Add(hitCollider.GetComponent<Army>().armyName);
                                sum += EstimateScore(myArmy, hitCollider.GetComponent<Army>());
                            }
                        }
                    }

                    if (best.bestScore < sum)
                    {
                        best.bestScore = sum;
                        best.targetArmy = opponentArmy;
                        best.targetPosition = pos;
                    }
                }
            }
        }

        return best;
    }

    /// <summary>
    /// Gives the multiplier EstimateScore applies to a target: a Grenade is weighed by its Degree,
    /// any other army by the Score set in Simulate. Example: a player SimpleTank whose best attack
    /// total was 30 weighs 30 when a bot considers hitting it.
    /// </summary>
    int ArmyWeights(Army army)
    {
        switch (army.armyName)
        {
            case ("Grenade"):
                return (army.Degree);
            default:
                return (army.Score);
        }
    }

    /// <summary>
    /// Rates one hit or heal by the shooter bot on the target player; despite the names, either
    /// side can be the shooter. The common form is bot.Damage * weight + bot.Damage, with the
    /// weight from ArmyWeights, and the special cases below double or cut parts of it by weapon and
    /// target type. Example: Damage 10 on a target of weight 4 gives 10 * 4 + 10 = 50.
    /// </summary>
    int EstimateScore(Army bot, Army player)
    {
        // Counts live, non-trap armies on the side opposite the shooter's PlayerType; only the
        // terrorist rule reads it.
        int liveTargetCount = 0;
        if (bot.PlayerType == PlayerType.Opponent)
        {
            foreach (var army in _playerArmies)
            {
                if (!army.Dead && army.ArmyClass != ArmyClass.TRAP)
                {
                    liveTargetCount++;
                }
            }
        }
        else
        {
            foreach (var army in _botArmies)
            {
                if (!army.Dead && army.ArmyClass != ArmyClass.TRAP)
                {
                    liveTargetCount++;
                }
            }
        }

        // Tesla hits both sides. For it and the Microwave, whose lines TeslaScore also casts
        // through own units, a hit on a unit of the shooter's own side gives the same value, but
        // negative.
        if (bot.armyName == "Tesla" || bot.armyName == "Microwave")
        {
            if (player.PlayerType == bot.PlayerType)
            {
                return -bot.Damage * ArmyWeights(player) - bot.Damage;
            }

            return bot.Damage * ArmyWeights(player) + bot.Damage;
        }

        if (bot.armyName == "Doctor" || bot.armyName == "Engineer")
        {
            // Heal value: the amount restored is capped by the target's missing health, then
            // weighed by the target's own Damage, plus the amount itself. Example: Damage 20 on a
            // target at 90 of 100 with Damage 8 heals 10, giving 10 * 8 + 10 = 90; a target at
            // full health scores 0.
            return Math.Min(bot.Damage, player.MaxHealth - player.Health) * player.Damage +
                   Math.Min(bot.Damage, player.MaxHealth - player.Health);
        }

        if (bot.ArmyClass == ArmyClass.TERRORIST)
        {
            // With one target left the terrorist's value is cut to a third using integer division:
            // Damage 10 and weight 4 give 3 * 4 + 3 = 15 instead of 50.
            if (liveTargetCount == 1)
                return bot.Damage / 3 * ArmyWeights(player) + bot.Damage / 3;
            return bot.Damage * ArmyWeights(player) + bot.Damage;
        }

        if (bot.armyName == "Sniper")
        {
            // The sniper doubles only the weighted term against HUMAN targets: Damage 10 and
            // weight 4 give 90 rather than 50.
            if (player.ArmyType == ArmyType.HUMAN)
            {
                return bot.Damage * 2 * ArmyWeights(player) + bot.Damage;
            }

            return bot.Damage * ArmyWeights(player) + bot.Damage;
        }

        if (bot.armyName == "RPG")
        {
            // The RPG doubles both terms against VEHICLE targets: Damage 10 and weight 4 give 100.
            if (player.ArmyType == ArmyType.VEHICLE)
            {
                return bot.Damage * 2 * ArmyWeights(player) + bot.Damage * 2;
            }

            return bot.Damage * ArmyWeights(player) + bot.Damage;
        }

        if (bot.armyName == "AntiAircraft")
        {
            // Against any other target AntiAircraft falls through the checks below and ends at the
            // common form.
            if (player.armyName == "Helicopter" || player.armyName == "Jet")
            {
                return bot.Damage * 2 * ArmyWeights(player) + bot.Damage * 2;
            }
        }

        if (bot.armyName == "SimpleSoldier")
        {
            // SimpleSoldier follows the same doubling rule as the sniper.
            if (player.ArmyType == ArmyType.HUMAN)
            {
                return bot.Damage * 2 * ArmyWeights(player) + bot.Damage;
            }
            return bot.Damage * ArmyWeights(player) + bot.Damage;
        }

        return bot.Damage * ArmyWeights(player) + bot.Damage;
    }

    
    /// <summary>
    /// Switches off every collider in the list except traps, which keep their current state.
    /// </summary>
    void DeactiveArmies(List<Army> armies)
    {
        foreach (var army in armies)
        {
            if (army.ArmyClass != ArmyClass.TRAP)
            {
                army.GetComponent<BoxCollider>().enabled = false;
            }
        }
    }

    /// <summary>
    /// Enables a collider unless the army is both marked dead and at zero or less health; an army
    /// meeting only one of those conditions is enabled.
    /// </summary>
    void ActiveArmies(List<Army> armies)
    {
        foreach (var army in armies)
        {
            if (army.Dead == false || army.Health > 0)
            {
                army.GetComponent<BoxCollider>().enabled = true;
            }
            else army.GetComponent<BoxCollider>().enabled = false;
        }
    }

    /// <summary>
    /// Only switches colliders off; live armies keep whatever state they had.
    /// </summary>
    void DeactivePlayerDead(List<Army> armies)
    {
        foreach (var army in armies)
        {
            if (army.Dead)
            {
                army.GetComponent<BoxCollider>().enabled = false;
            }
        }
    }

    void DeactiveTrench()
    {
        foreach (var army in _playerArmies)
        {
            if (army.ArmyClass == ArmyClass.TRAP)
            {
                army.GetComponent<BoxCollider>().enabled = false;
            }
        }
    }

    /// <summary>
    /// Leaves only live traps collidable: every non-trap collider goes off, and a trap goes off
    /// once its health is zero or less, while a trap with health above zero keeps its current
    /// state. RPGScore relies on this so a linecast can stop only on a trench.
    /// </summary>
    void DeactiveWithoutTrench(List<Army> armies)
    {
        foreach (var army in armies)
        {
            if (army.ArmyClass != ArmyClass.TRAP)
            {
                army.GetComponent<BoxCollider>().enabled = false;
            }
            else if (army.Health <= 0)
            {
                army.GetComponent<BoxCollider>().enabled = false;
            }
        }
    }

    

    /// <summary>
    /// The defaults give one straight ray, used by most direct-fire types.
    /// </summary>
    void DefaultBullet(Army botArmy, int bulletCount = 1, int degree = 0)
    {
        BestScoreStruct result = DefaultScore(botArmy, _botArmies, _playerArmies, bulletCount, degree);
        if (result.bestScore > maxScore)
        {
            _targetArmy = result.targetArmy;
            _selectedArmy = botArmy;
            _bulletPosition = result.targetPosition;
            maxScore = result.bestScore;
        }
    }

    /// <summary>
    /// Direct-fire model: for each live opponent it casts bulletCount rays from the shooter through
    /// that opponent, ray j turned degree * j degrees by RayTarget, and adds EstimateScore for the
    /// first army each ray strikes, which may be a unit in front of the aimed one. The recorded
    /// target is the last army struck and the aim point is the opponent's first entry in cols. Own
    /// colliders are off, so a ray cannot stop on a friendly unit.
    /// </summary>
    BestScoreStruct DefaultScore(Army myArmy, List<Army> myArmies, List<Army> opponentArmies, int bulletCount = 1, int degree = 0)
    {
        BestScoreStruct best = new BestScoreStruct();
        foreach (var army in myArmies)
        {
            army.GetComponent<BoxCollider>().enabled = false;
        }
        for (int i = 0; i < opponentArmies.Count; i++)
        {
            Army opponentArmy = opponentArmies[i];
            if (opponentArmy.Dead == false && opponentArmy.Health > 0)
            {
                // One Army per opponent, built with Set from its Card and PlayerType; only the
                // copy's Health is reduced below, so the real armies keep their Health during the
                // evaluation.
                List<Army> copyOfArmies = new List<Army>();

                foreach (var army in opponentArmies)
                {
                    if (army.Dead == false || army.Health > 0)
                    {
                        army.GetComponent<BoxCollider>().enabled = true;
                    }

                    else army.GetComponent<BoxCollider>().enabled = false;
                }

                foreach (var army in opponentArmies)
                {
                    Army newArmy = new Army();
                    newArmy.Set(army.Card, army.PlayerType);
                    copyOfArmies.Add(newArmy);
                }

                int sum = 0;
                Army minArmy = opponentArmy;
                for (int j = 0; j < bulletCount; j++)
                {
                    RaycastHit hit;
                    if (Physics.Linecast(myArmy.transform.position,
                        RayTarget(myArmy.transform, opponentArmy.transform.position, degree * j), out hit))
                    {
                        if (hit.collider.GetComponent<Army>())
                        {
                            // Any army hit reduces the copy of the aimed opponent at index i. Once
                            // that copy reaches zero or less, the opponent's collider goes off so
                            // later rays of the burst pass through to whatever lies behind.
                            // Example: a MachineGun with 5 rays and Damage 4 against a copy with 8
                            // health switches the collider off after two hits, and rays three to
                            // five go on past it.
                            copyOfArmies[i].Health -= myArmy.Damage;
                            if (copyOfArmies[i].Health <= 0)
                            {
                                opponentArmy.GetComponent<BoxCollider>().enabled = false;
                            }

                            sum += EstimateScore(myArmy, hit.collider.GetComponent<Army>());
                            minArmy = hit.collider.GetComponent<Army>();
                        }
                    }
                }

                if (sum > best.bestScore)
                {
                    best.bestScore = sum;
                    best.targetArmy = minArmy;
                    best.targetPosition =
                        new Vector3(opponentArmy.cols[0].transform.position.x, opponentArmy.cols[0].transform.position.y);
                }
            }
        }

        return best;
    }

    public void JetBullet(Army botArmy)
    {
        BestScoreStruct result = JetScore(botArmy, _botArmies, _playerArmies);
        if (result.bestScore > maxScore)
        {
            _targetArmy = result.targetArmy;
            _selectedArmy = botArmy;
            _bulletPosition = result.targetPosition;
            maxScore = result.bestScore;
        }
    }

    /// <summary>
    /// Casts one line from the Jet's muzzle, the parent of its first bullet, to each live opponent;
    /// if the line stops on an army, that army's EstimateScore rates the opponent, otherwise the
    /// opponent scores 0. Own colliders are set off and opponent colliders on once before the loop,
    /// and nothing in the loop changes them.
    /// </summary>
    BestScoreStruct JetScore(Army myArmy, List<Army> myArmies, List<Army> opponentArmies)
    {
        BestScoreStruct best = new BestScoreStruct();
        foreach (var army in myArmies)
        {
            army.GetComponent<BoxCollider>().enabled = false;
        }
        ActiveArmies(opponentArmies);
        for (int i = 0; i < opponentArmies.Count; i++)
        {
            int sum = 0;
            Army opponentArmy = opponentArmies[i];
            if (opponentArmy.Dead == false && opponentArmy.Health > 0)
            {
                RaycastHit hit;
                if (Physics.Linecast(myArmy.bullets[0].transform.parent.position, opponentArmy.transform.position, out hit))
                {
                    Army army = hit.collider.GetComponent<Army>();
                    if (army != null)
                        sum = EstimateScore(myArmy, army);
                    // The position is passed through the TrueSync vector type before it is stored
                    // as the aim point.
                    TSVector tsPosition = new TSVector(opponentArmy.transform.position.x, opponentArmy.transform.position.y,
                        opponentArmy.transform.position.z);
                    if (best.bestScore < sum)
                    {
                        best.bestScore = sum;
                        best.targetArmy = opponentArmy;
                        best.targetPosition = new Vector3((float) tsPosition.x, (float) tsPosition.y, (float) tsPosition.z);
                    }
                }

                if (best.bestScore < sum)
                {
                    best.bestScore = sum;
                    best.targetArmy = opponentArmy;
                    best.targetPosition = opponentArmy.transform.position;
                }
            }
        }

        return best;
    }

    public void DoctorBullet(Army botArmy)
    {
        BestScoreStruct result = DoctorScore(botArmy, _botArmies, _playerArmies);
        if (result.bestScore > maxScore)
        {
            _targetArmy = result.targetArmy;
            _selectedArmy = botArmy;
            _bulletPosition = result.targetPosition;
            maxScore = result.bestScore;
        }
    }

    /// <summary>
    /// Heal model aimed at the shooter's own side: HUMAN colliders on that side are switched on,
    /// then a line is cast from the Doctor's muzzle to each ally, and if it stops on an active,
    /// damaged HUMAN army the heal value from EstimateScore rates that ally. opponentArmies is not
    /// read.
    /// </summary>
    BestScoreStruct DoctorScore(Army myArmy, List<Army> myArmies, List<Army> opponentArmies)
    {
        BestScoreStruct best = new BestScoreStruct();
        foreach (var army in myArmies)
        {
            if (army.ArmyType == ArmyType.HUMAN)
            {
                army.GetComponent<BoxCollider>().enabled = true;
            }
        }

        for (int i = 0; i < myArmies.Count; i++)
        {
            int sum = 0;
            Army allyArmy = myArmies[i];
            RaycastHit hit;
            if (Physics.Linecast(
                myArmy.bullets[0].transform.parent.transform
                    .position,
                allyArmy.transform.position,
                out hit))
            {
                Army army = hit.collider.GetComponent<Army>();
                if (army != null && army.ArmyType == ArmyType.HUMAN && army.gameObject.activeSelf && army.Health < army.MaxHealth)
                {
                    sum = EstimateScore(myArmy, army);
                }
            }

            if (sum > best.bestScore)
            {
                best.bestScore = sum;
                best.targetArmy = allyArmy;
                // Shifts the aim by 0.02 on both axes, down and left when the Doctor is higher
                // than the ally and up and right when lower, with no shift at equal heights.
                // Subtracting the muzzle's x offset from the Doctor's body then moves the point by
                // that offset; a muzzle 0.3 right of the body moves the aim 0.3 left.
                float offset = 0;
                if (myArmy.transform.position.y - allyArmy.transform.position.y > 0)
                {
                    offset = -.02f;
                }
                else if (myArmy.transform.position.y - allyArmy.transform.position.y < 0)
                {
                    offset = .02f;
                }

                best.targetPosition = new Vector3(
                    allyArmy.cols[0].transform.position.x + offset -
                    (myArmy.bullets[0].transform.parent.transform.position.x - myArmy.transform.position.x),
                    allyArmy.cols[0].transform.position.y + offset);
            }
        }

        return best;
    }

    public void EngineerBullet(Army botArmy)
    {
        BestScoreStruct result = EngineerScore(botArmy, _botArmies, _playerArmies);
        // With no damaged vehicle the best score stays 0 and no target is recorded, so the
        // Engineer is not chosen.
        if (result.bestScore > maxScore && result.bestScore > 0)
        {
            _targetArmy = result.targetArmy;
            _selectedArmy = botArmy;
            _bulletPosition = result.targetPosition;
            maxScore = result.bestScore;
        }
    }

    /// <summary>
    /// Repair model with no line check: every non-dead VEHICLE on the shooter's own side is rated
    /// with the heal value from EstimateScore, and the highest becomes the target at its transform
    /// position. Own-side colliders are switched on first; opponentArmies is not read.
    /// </summary>
    BestScoreStruct EngineerScore(Army myArmy, List<Army> myArmies, List<Army> opponentArmies)
    {
        BestScoreStruct best = new BestScoreStruct();
        foreach (var army in myArmies)
        {
            if (army.Dead == false || army.Health > 0)
            {
                army.GetComponent<BoxCollider>().enabled = true;
            }

            else army.GetComponent<BoxCollider>().enabled = false;
        }

        for (int i = 0; i < myArmies.Count; i++)
        {
            int sum = 0;
            Army mArmy = myArmies[i];
            if (mArmy.ArmyType == ArmyType.VEHICLE && !(mArmy.Dead))
            {
                sum = EstimateScore(myArmy, mArmy);
            }

            if (sum > best.bestScore)
            {
                best.bestScore = sum;
                best.targetArmy = mArmy;
                best.targetPosition = mArmy.transform.position;
            }
        }

        return best;
    }

    public void TerroristBullet(Army botArmy)
    {
        BestScoreStruct result = TerroristScore(botArmy, _botArmies, _playerArmies);
        if (result.bestScore > maxScore)
        {
            _targetArmy = result.targetArmy;
            _selectedArmy = botArmy;
            _bulletPosition = result.targetPosition;
            maxScore = result.bestScore;
        }
    }

    /// <summary>
    /// Rates every live opponent directly with EstimateScore, with no line or blast test, and picks
    /// the highest; a position is stored, but TerroristThink sends only the target's ID.
    /// </summary>
    BestScoreStruct TerroristScore(Army myArmy, List<Army> myArmies, List<Army> opponentArmies)
    {
        BestScoreStruct best = new BestScoreStruct();
        foreach (var army in myArmies)
        {
            army.GetComponent<BoxCollider>().enabled = false;
        }
        for (int i = 0; i < opponentArmies.Count; i++)
        {
            int sum = 0;
            Army opponentArmy = opponentArmies[i];
            if (opponentArmy.Dead == false && opponentArmy.Health > 0)
            {
                sum = EstimateScore(myArmy, opponentArmy);
                if (sum > best.bestScore)
                {
                    best.bestScore = sum;
                    best.targetArmy = opponentArmy;
                    best.targetPosition = opponentArmy.transform.position;
                }
            }
        }

        return best;
    }

    public void SniperBullet(Army botArmy)
    {
        BestScoreStruct result = SniperScore(botArmy, _botArmies, _playerArmies);
        if (result.bestScore > maxScore)
        {
            _targetArmy = result.targetArmy;
            _selectedArmy = botArmy;
            _bulletPosition = result.targetPosition;
            maxScore = result.bestScore;
        }
    }

    /// <summary>
    /// One line from the shooter's centre to each live opponent; the first army it stops on is
    /// rated, but the target and aim point recorded are the opponent's. A line that hits nothing
    /// leaves that opponent out, because the live check and the cast share one condition.
    /// </summary>
    BestScoreStruct SniperScore(Army myArmy, List<Army> myArmies, List<Army> opponentArmies)
    {
        BestScoreStruct best = new BestScoreStruct();
        foreach (var army in myArmies)
        {
            army.GetComponent<BoxCollider>().enabled = false;
        }

        for (int i = 0; i < opponentArmies.Count; i++)
        {
            int sum = 0;
            Army opponentArmy = opponentArmies[i];
            RaycastHit hit;
            if (opponentArmy.Dead == false && opponentArmy.Health > 0 &&
                Physics.Linecast(myArmy.transform.position, opponentArmy.transform.position, out hit))
            {
                if (hit.collider.GetComponent<Army>())
                {
                    sum = EstimateScore(myArmy, hit.collider.GetComponent<Army>());
                }

                if (sum > best.bestScore)
                {
                    best.bestScore = sum;
                    best.targetArmy = opponentArmy;
                    best.targetPosition = opponentArmy.transform.position;
                }
            }
        }

        return best;
    }


    public void RPGBullet(Army botArmy)
    {
        BestScoreStruct result = RPGScore(botArmy, _botArmies, _playerArmies);
        if (result.bestScore > maxScore)
        {
            _targetArmy = result.targetArmy;
            _selectedArmy = botArmy;
            _bulletPosition = result.targetPosition;
            maxScore = result.bestScore;
        }
    }

    /// <summary>
    /// Only a live trench on the line blocks the shot. With all other opponent colliders off, a
    /// line that hits nothing or hits anything that is not a trap lets the aimed opponent be rated
    /// directly with EstimateScore, while a line stopped by a trap scores nothing for that
    /// opponent.
    /// </summary>
    BestScoreStruct RPGScore(Army myArmy, List<Army> myArmies, List<Army> opponentArmies)
    {
        BestScoreStruct best = new BestScoreStruct();
        foreach (var army in myArmies)
        {
            army.GetComponent<BoxCollider>().enabled = false;
        }
        
        DeactiveWithoutTrench(opponentArmies);
        for (int i = 0; i < opponentArmies.Count; i++)
        {
            int sum = 0;
            Army opponentArmy = opponentArmies[i];
            if (opponentArmy.Dead == false && opponentArmy.Health > 0)
            {
                RaycastHit hit;
                if (Physics.Linecast(myArmy.transform.position, opponentArmy.transform.position, out hit))
                {
                    Army army = hit.collider.GetComponent<Army>();
                    if (army == null || army.ArmyClass != ArmyClass.TRAP)
                    {
                        sum = EstimateScore(myArmy, opponentArmy);
                        if (sum > best.bestScore)
                        {
                            best.bestScore = sum;
                            best.targetArmy = opponentArmy;
                            best.targetPosition = opponentArmy.transform.position;
                        }
                    }
                }
                else {
                    sum = EstimateScore(myArmy, opponentArmy);
                    if (sum > best.bestScore)
                    {
                        best.bestScore = sum;
                        best.targetArmy = opponentArmy;
                        best.targetPosition = opponentArmy.transform.position;
                    }
                }
            }
        }

        return best;
    }

    public void AnyShootBullet(Army botArmy)
    {
        BestScoreStruct result = AnyShootScore(botArmy, _botArmies, _playerArmies);
        if (result.bestScore > maxScore)
        {
            _targetArmy = result.targetArmy;
            _selectedArmy = botArmy;
            _bulletPosition = result.targetPosition;
            maxScore = result.bestScore;
        }
    }

    /// <summary>
    /// Blast model for Grenade, RocketLauncher and Mortar: each live opponent is tried at its
    /// centre and at four diagonal points about 0.12 off on each axis, and every live army inside a
    /// 0.17 sphere there adds EstimateScore. Own colliders are off, so a blast never counts
    /// friendly units; the highest sum picks the target and aim point.
    /// </summary>
    private BestScoreStruct AnyShootScore(Army myArmy, List<Army> myArmies, List<Army> opponentArmies)
    {
        BestScoreStruct best = new BestScoreStruct();
        foreach (var army in myArmies)
        {
            army.GetComponent<BoxCollider>().enabled = false;
        }

        for (int i = 0; i < opponentArmies.Count; i++)
        {
            Army opponentArmy = opponentArmies[i];
            if (opponentArmy.Dead == false && opponentArmy.Health > 0)
            {
                for (int j = 0; j < 5; j++)
                {
                    int sum = 0;
                    Vector3 pos = opponentArmy.transform.position;
                    int signX = 0;
                    int signY = 0;
                    if (j == 0)
                    {
                        signX = 0;
                        signY = 0;
                    }
                    else if (j == 1)
                    {
                        signX = 1;
                        signY = -1;
                    }
                    else if (j == 2)
                    {
                        signX = -1;
                        signY = 1;
                    }
                    else if (j == 3)
                    {
                        signX = -1;
                        signY = -1;
                    }
                    else if (j == 4)
                    {
                        signX = 1;
                        signY = 1;
                    }

                    pos = new Vector3(opponentArmy.transform.position.x + signX * (float) Math.Sqrt(2) * .17f / 2,
                        opponentArmy.transform.position.y + signY * (float) Math.Sqrt(2) * .17f / 2);
                    ActiveArmies(opponentArmies);

                    Collider[] colliders = Physics.OverlapSphere(
                        new Vector3(opponentArmy.transform.position.x + signX * (float) Math.Sqrt(2) * .17f / 2,
                            opponentArmy.transform.position.y + signY * (float) Math.Sqrt(2) * .17f / 2), .17f);
                    foreach (var hitCollider in colliders)
                    {
                        if (hitCollider.GetComponent<Army>() && !hitCollider.GetComponent<Army>().Dead)
                        {
                            sum += EstimateScore(myArmy, hitCollider.GetComponent<Army>());
                        }
                    }

                    if (best.bestScore < sum)
                    {
                        best.bestScore = sum;
                        best.targetArmy = opponentArmy;
                        best.targetPosition = pos;
                    }
                }
            }
        }

        return best;
    }
    #region THINK
    /// <summary>
    /// Sends one rotation aimed from the muzzle toward _bulletPosition with the random tolerance,
    /// serialized as a single object rather than a list. Each of x, y, z and w calls
    /// RotationCalculate again with the same inputs, so the four parts come from one rotation.
    /// </summary>
    public void SubmarineThink()
    {
        int telerance = CalculateTelorance;
        SoldureBulletData data1 = new SoldureBulletData()
        {
            x = RotationCalculate(telerance).x,
            y = RotationCalculate(telerance).y,
            z = RotationCalculate(telerance).z,
            w = RotationCalculate(telerance).w,
        };
        BulletOnlineData dataresult1 = new BulletOnlineData()
        {
            data = JsonConvert.SerializeObject(data1),
            cardId = _selectedArmy.Card.ID,
            id = Guid.NewGuid().ToString()
        };
        StartCoroutine(SendDataDelay(dataresult1));
    }

    /// <summary>
    /// Like SubmarineThink, but the angle comes from RotationCalculateAircraftCarrier, which takes
    /// the horizontal gap to world x 0 instead of to the aim point.
    /// </summary>
    public void AircraftCarrierThink()
    {
        int telerance = CalculateTelorance;
        SoldureBulletData data1 = new SoldureBulletData()
        {
            x = RotationCalculateAircraftCarrier(telerance).x,
            y = RotationCalculateAircraftCarrier(telerance).y,
            z = RotationCalculateAircraftCarrier(telerance).z,
            w = RotationCalculateAircraftCarrier(telerance).w,
        };
        BulletOnlineData dataresult1 = new BulletOnlineData()
        {
            data = JsonConvert.SerializeObject(data1),
            cardId = _selectedArmy.Card.ID,
            id = Guid.NewGuid().ToString()
        };
        StartCoroutine(SendDataDelay(dataresult1));
    }

    /// <summary>
    /// Two bullets sharing one tolerance, sent as a JSON list in this order: one turned 20 degrees
    /// beyond the direct line from the body, then the direct shot from the muzzle.
    /// </summary>
    public void CowboyThink()
    {
        List<SoldureBulletData> datas = new List<SoldureBulletData>();
        int telerance = CalculateTelorance;
        SoldureBulletData data1 = new SoldureBulletData()
        {
            x = RotationCalculateOffset(20, telerance).x,
            y = RotationCalculateOffset(20, telerance).y,
            z = RotationCalculateOffset(20, telerance).z,
            w = RotationCalculateOffset(20, telerance).w,
        };
        SoldureBulletData data2 = new SoldureBulletData()
        {
            x = RotationCalculate(telerance).x,
            y = RotationCalculate(telerance).y,
            z = RotationCalculate(telerance).z,
            w = RotationCalculate(telerance).w,
        };
        datas.Add(data1);
        datas.Add(data2);
        BulletOnlineData dataresult1 = new BulletOnlineData()
        {
            id = Guid.NewGuid().ToString(),
            cardId = _selectedArmy.Card.ID,
            data = JsonConvert.SerializeObject(datas)
        };
        StartCoroutine(SendDataDelay(dataresult1));
    }

    /// <summary>
    /// Same payload shape as SubmarineThink: one tolerated rotation as a single object.
    /// </summary>
    public void MicrowaveThink()
    {
        int telerance = CalculateTelorance;
        SoldureBulletData data1 = new SoldureBulletData()
        {
            x = RotationCalculate(telerance).x,
            y = RotationCalculate(telerance).y,
            z = RotationCalculate(telerance).z,
            w = RotationCalculate(telerance).w,
        };
        BulletOnlineData dataresult1 = new BulletOnlineData()
        {
            data = JsonConvert.SerializeObject(data1),
            cardId = _selectedArmy.Card.ID,
            id = Guid.NewGuid().ToString()
        };
        StartCoroutine(SendDataDelay(dataresult1));
    }

    /// <summary>
    /// One tolerated rotation, wrapped in a one-element list, unlike SubmarineThink's single
    /// object.
    /// </summary>
    public void ChemicalThink()
    {
        int telerance = CalculateTelorance;
        SoldureBulletData data1 = new SoldureBulletData()
        {
            x = RotationCalculate(telerance).x,
            y = RotationCalculate(telerance).y,
            z = RotationCalculate(telerance).z,
            w = RotationCalculate(telerance).w,
        };
        BulletOnlineData dataresult1 = new BulletOnlineData()
        {
            data = JsonConvert.SerializeObject(new List<SoldureBulletData>() {data1}),
            cardId = _selectedArmy.Card.ID,
            id = Guid.NewGuid().ToString()
        };
        StartCoroutine(SendDataDelay(dataresult1));
    }

    /// <summary>
    /// Sends only the first beam angle; the bounces scored in LaserScore are not part of the
    /// payload.
    /// </summary>
    public void LaserThink()
    {
        int telerance = CalculateTelorance;
        SoldureBulletData data1 = new SoldureBulletData()
        {
            x = RotationCalculate(telerance).x,
            y = RotationCalculate(telerance).y,
            z = RotationCalculate(telerance).z,
            w = RotationCalculate(telerance).w,
        };
        BulletOnlineData dataresult1 = new BulletOnlineData()
        {
            data = JsonConvert.SerializeObject(data1),
            cardId = _selectedArmy.Card.ID,
            id = Guid.NewGuid().ToString()
        };
        StartCoroutine(SendDataDelay(dataresult1));
    }

    /// <summary>
    /// Range-based payload: the body-to-target angle with no random tolerance, converted to a
    /// TrueSync quaternion, plus the straight-line distance as range.
    /// </summary>
    public void MortarThink()
    {
        TankBulletData mortarData = new TankBulletData();
        var quat = PosCalculate.ToTSQuaternion();
        mortarData.x = quat.x;
        mortarData.y = quat.y;
        mortarData.z = quat.z;
        mortarData.w = quat.w;
        mortarData.range = RangeCalculate;
        BulletOnlineData mortarResult = new BulletOnlineData()
        {
            id = Guid.NewGuid().ToString(),
            cardId = _selectedArmy.Card.ID,
            data = JsonConvert.SerializeObject(mortarData)
        };
        StartCoroutine(SendDataDelay(mortarResult));
    }

    /// <summary>
    /// Same payload as MortarThink, aimed at the chosen aim point itself rather than along any of
    /// the eight lines scored in FireCrackerScore.
    /// </summary>
    public void FireCrackerThink()
    {
        TankBulletData mortarData = new TankBulletData();
        var quat = PosCalculate.ToTSQuaternion();
        mortarData.x = quat.x;
        mortarData.y = quat.y;
        mortarData.z = quat.z;
        mortarData.w = quat.w;
        mortarData.range = RangeCalculate;
        BulletOnlineData mortarResult = new BulletOnlineData()
        {
            id = Guid.NewGuid().ToString(),
            cardId = _selectedArmy.Card.ID,
            data = JsonConvert.SerializeObject(mortarData)
        };
        StartCoroutine(SendDataDelay(mortarResult));
    }

    /// <summary>
    /// Ten bullets fanned from the direct line in 10-degree steps up to 90, sent as one list whose
    /// first entry is the +10 bullet and second the direct muzzle shot; all share one tolerance.
    /// Example: a direct angle of 30 with tolerance 0 gives 40, 30, 50, 60 and so on up to 120.
    /// </summary>
    public void VolleyThink()
    {
        List<SoldureBulletData> datas = new List<SoldureBulletData>();
        int telerance = CalculateTelorance;
        SoldureBulletData data1 = new SoldureBulletData()
        {
            x = RotationCalculateOffset(10, telerance).x,
            y = RotationCalculateOffset(10, telerance).y,
            z = RotationCalculateOffset(10, telerance).z,
            w = RotationCalculateOffset(10, telerance).w,
        };
        SoldureBulletData data2 = new SoldureBulletData()
        {
            x = RotationCalculate(telerance).x,
            y = RotationCalculate(telerance).y,
            z = RotationCalculate(telerance).z,
            w = RotationCalculate(telerance).w,
        };
        SoldureBulletData data3 = new SoldureBulletData()
        {
            x = RotationCalculateOffset(20, telerance).x,
            y = RotationCalculateOffset(20, telerance).y,
            z = RotationCalculateOffset(20, telerance).z,
            w = RotationCalculateOffset(20, telerance).w,
        };

        SoldureBulletData data4 = new SoldureBulletData()
        {
            x = RotationCalculateOffset(30, telerance).x,
            y = RotationCalculateOffset(30, telerance).y,
            z = RotationCalculateOffset(30, telerance).z,
            w = RotationCalculateOffset(30, telerance).w,
        };
        SoldureBulletData data5 = new SoldureBulletData()
        {
            x = RotationCalculateOffset(40, telerance).x,
            y = RotationCalculateOffset(40, telerance).y,
            z = RotationCalculateOffset(40, telerance).z,
            w = RotationCalculateOffset(40, telerance).w,
        };
        SoldureBulletData data6 = new SoldureBulletData()
        {
            x = RotationCalculateOffset(50, telerance).x,
            y = RotationCalculateOffset(50, telerance).y,
            z = RotationCalculateOffset(50, telerance).z,
            w = RotationCalculateOffset(50, telerance).w,
        };
        SoldureBulletData data7 = new SoldureBulletData()
        {
            x = RotationCalculateOffset(60, telerance).x,
            y = RotationCalculateOffset(60, telerance).y,
            z = RotationCalculateOffset(60, telerance).z,
            w = RotationCalculateOffset(60, telerance).w,
        };
        SoldureBulletData data8 = new SoldureBulletData()
        {
            x = RotationCalculateOffset(70, telerance).x,
            y = RotationCalculateOffset(70, telerance).y,
            z = RotationCalculateOffset(70, telerance).z,
            w = RotationCalculateOffset(70, telerance).w,
        };
        SoldureBulletData data9 = new SoldureBulletData()
        {
            x = RotationCalculateOffset(80, telerance).x,
            y = RotationCalculateOffset(80, telerance).y,
            z = RotationCalculateOffset(80, telerance).z,
            w = RotationCalculateOffset(80, telerance).w,
        };
        SoldureBulletData data10 = new SoldureBulletData()
        {
            x = RotationCalculateOffset(90, telerance).x,
            y = RotationCalculateOffset(90, telerance).y,
            z = RotationCalculateOffset(90, telerance).z,
            w = RotationCalculateOffset(90, telerance).w,
        };
        datas.Add(data1);
        datas.Add(data2);
        datas.Add(data3);
        datas.Add(data4);
        datas.Add(data5);
        datas.Add(data6);
        datas.Add(data7);
        datas.Add(data8);
        datas.Add(data9);
        datas.Add(data10);
        BulletOnlineData dataresult1 = new BulletOnlineData()
        {
            id = Guid.NewGuid().ToString(),
            cardId = _selectedArmy.Card.ID,
            data = JsonConvert.SerializeObject(datas)
        };
        StartCoroutine(SendDataDelay(dataresult1));
    }

    /// <summary>
    /// Same payload shape as MortarThink: the untoleranced body angle plus range.
    /// </summary>
    public void DefenceThink()
    {
        TankBulletData data = new TankBulletData();
        var quat = PosCalculate.ToTSQuaternion();
        data.x = quat.x;
        data.y = quat.y;
        data.z = quat.z;
        data.w = quat.w;
        data.range = RangeCalculate;
        BulletOnlineData dataresult = new BulletOnlineData()
        {
            id = Guid.NewGuid().ToString(),
            cardId = _selectedArmy.Card.ID,
            data = JsonConvert.SerializeObject(data)
        };
        StartCoroutine(SendDataDelay(dataresult));
    }

    /// <summary>
    /// One tolerated muzzle rotation, sent as a single object.
    /// </summary>
    public void AntiAircraftThink()
    {
        int telerance = CalculateTelorance;
        SoldureBulletData data1 = new SoldureBulletData()
        {
            x = RotationCalculate(telerance).x,
            y = RotationCalculate(telerance).y,
            z = RotationCalculate(telerance).z,
            w = RotationCalculate(telerance).w,
        };
        BulletOnlineData dataresult1 = new BulletOnlineData()
        {
            data = JsonConvert.SerializeObject(data1),
            cardId = _selectedArmy.Card.ID,
            id = Guid.NewGuid().ToString()
        };
        StartCoroutine(SendDataDelay(dataresult1));
    }

    /// <summary>
    /// One tolerated muzzle rotation, sent as a single object.
    /// </summary>
    public void TowerElectricThink()
    {
        int telerance = CalculateTelorance;
        SoldureBulletData data1 = new SoldureBulletData()
        {
            x = RotationCalculate(telerance).x,
            y = RotationCalculate(telerance).y,
            z = RotationCalculate(telerance).z,
            w = RotationCalculate(telerance).w,
        };
        BulletOnlineData dataresult1 = new BulletOnlineData()
        {
            data = JsonConvert.SerializeObject(data1),
            cardId = _selectedArmy.Card.ID,
            id = Guid.NewGuid().ToString()
        };
        StartCoroutine(SendDataDelay(dataresult1));
    }

    /// <summary>
    /// One tolerated muzzle rotation in a one-element list; only the aim angle is sent, not the
    /// chain of hits rated in TeslaScore.
    /// </summary>
    public void TeslaThink()
    {
        int telerance = CalculateTelorance;
        SoldureBulletData data1 = new SoldureBulletData()
        {
            x = RotationCalculate(telerance).x,
            y = RotationCalculate(telerance).y,
            z = RotationCalculate(telerance).z,
            w = RotationCalculate(telerance).w,
        };
        BulletOnlineData dataresult1 = new BulletOnlineData()
        {
            data = JsonConvert.SerializeObject(new List<SoldureBulletData>() {data1}),
            cardId = _selectedArmy.Card.ID,
            id = Guid.NewGuid().ToString()
        };
        StartCoroutine(SendDataDelay(dataresult1));
    }

    /// <summary>
    /// Sends no angle, only the ID read from the Army component on the chosen target's object.
    /// </summary>
    public void TerroristThink()
    {
        TerroristData terroristData = new TerroristData();
        terroristData.attackId = _targetArmy.GetComponent<Army>().ID;

        BulletOnlineData terroristBullet = new BulletOnlineData()
        {
            id = Guid.NewGuid().ToString(),
            cardId = _selectedArmy.Card.ID,
            data = JsonConvert.SerializeObject(terroristData)
        };
        StartCoroutine(SendDataDelay(terroristBullet));
    }

    /// <summary>
    /// One tolerated rotation from the muzzle, in a one-element list.
    /// </summary>
    public void JetThink()
    {
        int telerance = CalculateTelorance;
        SoldureBulletData data1 = new SoldureBulletData()
        {
            x = RotationCalculate(telerance).x,
            y = RotationCalculate(telerance).y,
            z = RotationCalculate(telerance).z,
            w = RotationCalculate(telerance).w,
        };
        BulletOnlineData dataresult1 = new BulletOnlineData()
        {
            data = JsonConvert.SerializeObject(new List<SoldureBulletData>() {data1}),
            cardId = _selectedArmy.Card.ID,
            id = Guid.NewGuid().ToString()
        };
        StartCoroutine(SendDataDelay(dataresult1));
    }

    /// <summary>
    /// Uses the TerroristData shape to send the ID of the vehicle chosen for repair.
    /// </summary>
    public void EngineerThink()
    {
        TerroristData terroristData = new TerroristData();
        terroristData.attackId = _targetArmy.GetComponent<Army>().ID;

        BulletOnlineData terroristBullet = new BulletOnlineData()
        {
            id = Guid.NewGuid().ToString(),
            cardId = _selectedArmy.Card.ID,
            data = JsonConvert.SerializeObject(terroristData)
        };
        StartCoroutine(SendDataDelay(terroristBullet));
    }

    /// <summary>
    /// One tolerated muzzle rotation toward the point DoctorScore shifted to allow for the muzzle
    /// offset, in a one-element list.
    /// </summary>
    public void DoctorThink()
    {
        int telerance = CalculateTelorance;
        SoldureBulletData data1 = new SoldureBulletData()
        {
            x = RotationCalculate(telerance).x,
            y = RotationCalculate(telerance).y,
            z = RotationCalculate(telerance).z,
            w = RotationCalculate(telerance).w,
        };
        BulletOnlineData dataresult1 = new BulletOnlineData()
        {
            data = JsonConvert.SerializeObject(new List<SoldureBulletData>() {data1}),
            cardId = _selectedArmy.Card.ID,
            id = Guid.NewGuid().ToString()
        };
        StartCoroutine(SendDataDelay(dataresult1));
    }

    /// <summary>
    /// Same payload as MortarThink: untoleranced body-to-target angle and range.
    /// </summary>
    public void SniperThink()
    {
        TankBulletData data = new TankBulletData();
        var quat = PosCalculate.ToTSQuaternion();
        data.x = quat.x;
        data.y = quat.y;
        data.z = quat.z;
        data.w = quat.w;
        data.range = RangeCalculate;
        BulletOnlineData dataresult = new BulletOnlineData()
        {
            id = Guid.NewGuid().ToString(),
            cardId = _selectedArmy.Card.ID,
            data = JsonConvert.SerializeObject(data)
        };
        StartCoroutine(SendDataDelay(dataresult));
    }

    /// <summary>
    /// Same payload as MortarThink: untoleranced body-to-target angle and range.
    /// </summary>
    public void GrenadeThink()
    {
        TankBulletData data = new TankBulletData();
        var quat = PosCalculate.ToTSQuaternion();
        data.x = quat.x;
        data.y = quat.y;
        data.z = quat.z;
        data.w = quat.w;
        data.range = RangeCalculate;
        BulletOnlineData dataresult = new BulletOnlineData()
        {
            id = Guid.NewGuid().ToString(),
            cardId = _selectedArmy.Card.ID,
            data = JsonConvert.SerializeObject(data)
        };
        StartCoroutine(SendDataDelay(dataresult));
    }

    /// <summary>
    /// Same payload as MortarThink: untoleranced body-to-target angle and range.
    /// </summary>
    public void RocketLuncherThink()
    {
        TankBulletData data = new TankBulletData();
        var quat = PosCalculate.ToTSQuaternion();
        data.x = quat.x;
        data.y = quat.y;
        data.z = quat.z;
        data.w = quat.w;
        data.range = RangeCalculate;
        BulletOnlineData dataresult = new BulletOnlineData()
        {
            id = Guid.NewGuid().ToString(),
            cardId = _selectedArmy.Card.ID,
            data = JsonConvert.SerializeObject(data)
        };
        StartCoroutine(SendDataDelay(dataresult));
    }

    /// <summary>
    /// Same payload as MortarThink: untoleranced body-to-target angle and range.
    /// </summary>
    public void RpgThink()
    {
        TankBulletData data = new TankBulletData();
        var quat = PosCalculate.ToTSQuaternion();
        data.x = quat.x;
        data.y = quat.y;
        data.z = quat.z;
        data.w = quat.w;
        data.range = RangeCalculate;
        BulletOnlineData dataresult = new BulletOnlineData()
        {
            id = Guid.NewGuid().ToString(),
            cardId = _selectedArmy.Card.ID,
            data = JsonConvert.SerializeObject(data)
        };
        StartCoroutine(SendDataDelay(dataresult));
    }

    /// <summary>
    /// Two shells measured from the body line with one shared tolerance, one direct and one turned
    /// -20 degrees, each carrying the same range. Example: a direct angle of 30 with tolerance 1
    /// gives 31 and 11.
    /// </summary>
    public void TankDoubleThink()
    {
        int telerance = CalculateTelorance;

        List<TankBulletData> datas = new List<TankBulletData>();
        TankBulletData data1 = new TankBulletData()
        {
            x = RotationCalculateOffset(0, telerance).x,
            y = RotationCalculateOffset(0, telerance).y,
            z = RotationCalculateOffset(0, telerance).z,
            w = RotationCalculateOffset(0, telerance).w,
            range = RangeCalculate,
        };
        datas.Add(data1);
        TankBulletData data2 = new TankBulletData()
        {
            x = RotationCalculateOffset(-20, telerance).x,
            y = RotationCalculateOffset(-20, telerance).y,
            z = RotationCalculateOffset(-20, telerance).z,
            w = RotationCalculateOffset(-20, telerance).w,
            range = RangeCalculate,
        };
        datas.Add(data2);
        BulletOnlineData dataresult = new BulletOnlineData()
        {
            id = Guid.NewGuid().ToString(),
            cardId = _selectedArmy.Card.ID,
            data = JsonConvert.SerializeObject(datas)
        };
        StartCoroutine(SendDataDelay(dataresult));
    }

    /// <summary>
    /// One shell: the tolerated angle from the muzzle plus a range measured from the body.
    /// </summary>
    public void TankThink()
    {
        int telerance = CalculateTelorance;
        TankBulletData data = new TankBulletData()
        {
            x = RotationCalculate(telerance).x,
            y = RotationCalculate(telerance).y,
            z = RotationCalculate(telerance).z,
            w = RotationCalculate(telerance).w,
            range = RangeCalculate,
        };
        BulletOnlineData dataresult = new BulletOnlineData()
        {
            id = Guid.NewGuid().ToString(),
            cardId = _selectedArmy.Card.ID,
            data = JsonConvert.SerializeObject(data)
        };
        StartCoroutine(SendDataDelay(dataresult));
    }

    /// <summary>
    /// One tolerated muzzle rotation, in a one-element list.
    /// </summary>
    public void SoldierThink()
    {
        int telerance = CalculateTelorance;
        SoldureBulletData data1 = new SoldureBulletData()
        {
            x = RotationCalculate(telerance).x,
            y = RotationCalculate(telerance).y,
            z = RotationCalculate(telerance).z,
            w = RotationCalculate(telerance).w,
        };
        BulletOnlineData dataresult1 = new BulletOnlineData()
        {
            data = JsonConvert.SerializeObject(new List<SoldureBulletData>() {data1}),
            cardId = _selectedArmy.Card.ID,
            id = Guid.NewGuid().ToString()
        };
        StartCoroutine(SendDataDelay(dataresult1));
    }

    /// <summary>
    /// Five identical rotations: the tolerance is drawn once before the loop and RotationCalculate
    /// has no other randomness, so all five bullets share one angle.
    /// </summary>
    public void MachineGunThink()
    {
        List<SoldureBulletData> datas = new List<SoldureBulletData>();
        int telerance = CalculateTelorance;
        for (int i = 0; i < 5; i++)
        {
            SoldureBulletData data = new SoldureBulletData()
            {
                x = RotationCalculate(telerance).x,
                y = RotationCalculate(telerance).y,
                z = RotationCalculate(telerance).z,
                w = RotationCalculate(telerance).w,
            };
            datas.Add(data);
        }
        BulletOnlineData dataresult1 = new BulletOnlineData()
        {
            id = Guid.NewGuid().ToString(),
            cardId = _selectedArmy.Card.ID,
            data = JsonConvert.SerializeObject(datas)
        };
        StartCoroutine(SendDataDelay(dataresult1));
    }

    /// <summary>
    /// Three bullets sharing one tolerance, sent as +10 from the body line, then the direct muzzle
    /// shot, then +20.
    /// </summary>
    public void HelicopterThink()
    {
        List<SoldureBulletData> datas = new List<SoldureBulletData>();
        int telerance = CalculateTelorance;
        SoldureBulletData data1 = new SoldureBulletData()
        {
            x = RotationCalculateOffset(10, telerance).x,
            y = RotationCalculateOffset(10, telerance).y,
            z = RotationCalculateOffset(10, telerance).z,
            w = RotationCalculateOffset(10, telerance).w,
        };
        SoldureBulletData data2 = new SoldureBulletData()
        {
            x = RotationCalculate(telerance).x,
            y = RotationCalculate(telerance).y,
            z = RotationCalculate(telerance).z,
            w = RotationCalculate(telerance).w,
        };
        SoldureBulletData data3 = new SoldureBulletData()
        {
            x = RotationCalculateOffset(20, telerance).x,
            y = RotationCalculateOffset(20, telerance).y,
            z = RotationCalculateOffset(20, telerance).z,
            w = RotationCalculateOffset(20, telerance).w,
        };
        datas.Add(data1);
        datas.Add(data2);
        datas.Add(data3);
        BulletOnlineData dataresult1 = new BulletOnlineData()
        {
            id = Guid.NewGuid().ToString(),
            cardId = _selectedArmy.Card.ID,
            data = JsonConvert.SerializeObject(datas)
        };
        StartCoroutine(SendDataDelay(dataresult1));
    }
    #endregion

    #region Calculate
    /// <summary>
    /// Random angle error in whole degrees, drawn fresh on every read; Unity's integer Random.Range
    /// excludes the maximum and returns the minimum when both bounds match. Example: level 3 gives
    /// 0, level 2 gives -1 or 0, level 1 gives -2 to 1.
    /// </summary>
    private int CalculateTelorance => Random.Range(level - 3, 3 - level);
    /// <summary>
    /// Angle in degrees about z from the muzzle, the parent of the first bullet, toward
    /// _bulletPosition, plus the tolerance. atan2 of muzzle minus target gives the direction
    /// pointing back at the muzzle, and adding 180 turns it around. Example: muzzle (0,0) and
    /// target (1,1) give atan2(-1,-1) = -135, plus 180 = 45.
    /// </summary>
    Quaternion RotationCalculate(int telorence)
    {
        return Quaternion.Euler(0, 0, Mathf.Atan2((_selectedArmy.bullets[0].transform.parent.transform.position.y - _bulletPosition.y),
            (_selectedArmy.bullets[0].transform.parent.transform.position.x - (_bulletPosition.x))) * Mathf.Rad2Deg + 180 + telorence);
    }

        /// <summary>
        /// Same as RotationCalculate except the x difference is taken to world x 0, so the
        /// horizontal gap ignores the aim point. Example: muzzle (2,0) and target (5,3) give
        /// atan2(-3, 2) of about -56.3, plus 180 giving about 123.7.
        /// </summary>
        Quaternion RotationCalculateAircraftCarrier(int telorence)
        {
            return Quaternion.Euler(0, 0, Mathf.Atan2((_selectedArmy.bullets[0].transform.parent.transform.position.y - _bulletPosition.y),
                (_selectedArmy.bullets[0].transform.parent.transform.position.x - (0))) * Mathf.Rad2Deg + 180 + telorence);
        }

    /// <summary>
    /// Same angle rule measured from the army's transform instead of its muzzle, with no tolerance;
    /// used by the range-based payloads.
    /// </summary>
    Quaternion PosCalculate => Quaternion.Euler(0, 0, Mathf.Atan2((_selectedArmy.transform.position.y - _bulletPosition.y),
        (_selectedArmy.transform.position.x - (_bulletPosition.x))) * Mathf.Rad2Deg + 180);

    /// <summary>
    /// Body-based angle plus a fixed offset and the tolerance; with offset 0 it differs from
    /// RotationCalculate only in measuring from the body instead of the muzzle.
    /// </summary>
    Quaternion RotationCalculateOffset(float degreeOffset, int telorence)
    {
        return Quaternion.Euler(0, 0, Mathf.Atan2((_selectedArmy.transform.position.y - _bulletPosition.y),
                         (_selectedArmy.transform.position.x - (_bulletPosition.x))) * Mathf.Rad2Deg + 180 +
                                           degreeOffset + telorence);
    }

    /// <summary>
    /// Straight-line distance from the shooter's body to the aim point, z included.
    /// </summary>
    private float RangeCalculate => Vector3.Distance(_bulletPosition, _selectedArmy.transform.position);

    /// <summary>
    /// Delivers the chosen shot two seconds later: offline it is played locally through ShowOnline,
    /// online it is sent with sendData, and nothing goes out if the match ended meanwhile. This
    /// coroutine passes the turn only when offline, once the match manager allows it and a further
    /// 1.5 seconds have gone by.
    /// </summary>
    IEnumerator SendDataDelay(BulletOnlineData data)
    {
        yield return new WaitForSeconds(2f);
        if (!EndMatch)
        {
            if (!MatchManager.ONLINE)
            {
                _selectedArmy.ShowOnline(data.data);
            }
            else
            {
                _selectedArmy.sendData(data);
            }
        }
        
        if (!MatchManager.ONLINE)
        { 
            // Offline, the wait for the turn change runs even when the shot was skipped because
            // the match ended; the last EndMatch check then keeps the turn from changing.
            yield return new WaitUntil(() => MatchManager.ALLOW_CHANGE_TURN);
            yield return new WaitForSeconds(1.5f);
            if(!EndMatch)
                _matchManager.OfflineChangeTurn();
        
        }
    }
    #endregion
    #endregion
}
