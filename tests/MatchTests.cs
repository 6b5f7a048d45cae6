// J16 offline match against the bot, through the menu scene's match objects and the example's unit prefabs, with
// shots aimed by touches at screen points (the example's touch input); and the damage rules of Army.CalculateHealth
// and the bot's scoring of shots, on units built from those prefabs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Example;
using Example.Units;
using Server;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class MatchTests
{
    // Logs in as the stand-in server's "Tester" and starts an offline match from the menu.
    private static void StartOffline(Game game)
    {
        game.Launch();
        Assert.True(game.RunUntil(() => Game.Find("FirstPage") != null));
        NGUITools.SetActive(ConsoleCommands.FindAny("OfflineMatch"), true);
        Host.RunFrames(5);
    }

    private static Army Unit(string name, PlayerType side) => MatchManager.Armies.First(a => a.armyName == name && a.PlayerType == side);

    // Aims and fires as the player does: a drag unit is pulled back from the target and released, a point unit is
    // tapped and then its target.
    private static void Fire(Army mine, Army target)
    {
        Vector3 from = mine.transform.position;
        Vector2 at = Touches.OnScreen(from);
        if (mine.DragType == DragType.DRAGABLE)
        {
            Touches.Drag(at, Touches.OnScreen(from - (target.transform.position - from)));
        }
        else
        {
            Touches.Tap(at);
            Touches.Tap(Touches.OnScreen(target.transform.position));
        }
        Host.RunFrames(Touches.Pending + 2);
    }

    [Fact]
    public void J16_ShotHitsForTheCardsDamage_TurnChangesOnceItsBulletsEnd_BotPlays()
    {
        using (var game = new Game())
        {
            StartOffline(game);
            Assert.Equal(14, MatchManager.Armies.Count);
            Assert.Equal(PlayerType.Player, MatchManager.turn);
            Army soldier = Unit("SimpleSoldier", PlayerType.Player);
            Army gunner = Unit("MachineGun", PlayerType.Opponent);
            Assert.Equal(25, soldier.Damage); // SimpleSoldier at degree 2

            Fire(soldier, gunner);
            Assert.False(MatchManager.ALLOW_CHANGE_TURN);
            Assert.True(game.RunUntil(() => gunner.Health < gunner.MaxHealth));
            // DOUBLE_HUMAN on a human: twice the card's damage.
            Assert.Equal(120 - 2 * 25, gunner.Health);
            Assert.Equal(PlayerType.Player, MatchManager.turn);
            Assert.True(game.RunUntil(() => MatchManager.turn == PlayerType.Opponent));
            Assert.Equal("opponentTurn", Game.Text("Turn"));

            // The bot aims through Physics at the player's units and fires; then the turn comes back.
            int before = MatchManager.Armies.Where(a => a.PlayerType == PlayerType.Player).Sum(a => a.Health);
            Assert.True(game.RunUntil(() => MatchManager.turn == PlayerType.Player, 40));
            Assert.True(MatchManager.Armies.Where(a => a.PlayerType == PlayerType.Player).Sum(a => a.Health) < before);
            Assert.Equal(2, MatchManager.CHANGE_TURN_NUMBER);
        }
    }

    [Fact]
    public void J16_OfflineMatchAgainstTheBotEndsWithAResultOnTheEndScreen()
    {
        using (var game = new Game())
        {
            StartOffline(game);
            // The bot's deck is the one kept on the device ("deck"), made from the player's own deck.
            Assert.True(PlayerPrefs.HasKey("deck"));
            foreach (Army army in MatchManager.Armies)
            {
                army.Health = 1;
            }
            GameObject end = ConsoleCommands.FindAny("EndMatchOffline");
            for (int turn = 0; turn < 20 && !end.activeSelf; turn++)
            {
                Assert.True(game.RunUntil(() => MatchManager.turn == PlayerType.Player || end.activeSelf, 40));
                if (end.activeSelf)
                {
                    break;
                }
                Army mine = MatchManager.Armies.First(a => a.PlayerType == PlayerType.Player && !a.Dead);
                Army target = MatchManager.Armies.First(a => a.PlayerType == PlayerType.Opponent && !a.Dead);
                Fire(mine, target);
                Assert.True(game.RunUntil(() => MatchManager.turn == PlayerType.Opponent || end.activeSelf, 40));
            }
            Assert.True(end.activeSelf);
            Assert.Contains(Game.Text("EndMatchOffline/Win"), new[] { "youWin", "opponentWin", "draw" });
            Assert.True(RobotManager.EndMatch);
            bool playerBeaten = MatchManager.Armies.Where(a => a.PlayerType == PlayerType.Player).All(a => a.Dead);
            bool botBeaten = MatchManager.Armies.Where(a => a.PlayerType == PlayerType.Opponent).All(a => a.Dead);
            Assert.True(playerBeaten || botBeaten);
        }
    }

    // An empty field whose prefabs hold every unit.
    private static void NewField()
    {
        Host.Reset();
        var prefabs = new GameObject("Prefabs").AddComponent<Prefabs>();
        UnitPrefabs.Fill(prefabs);
        prefabs.OnEnable();
    }

    // A unit from the example's prefabs with a one-degree card (damage 20), and a bullet of the other side.
    private static Army NewUnit(string name, int health, PlayerType side = PlayerType.Opponent)
    {
        var card = new Card { name = name, damages = new List<Damage> { new Damage { degree = 1, amount = 20 } }, healths = new List<Health> { new Health { degree = 1, amount = health } } };
        Army army = UnityEngine.Object.Instantiate(Prefabs.GetArmy(name)).transform.GetChild(0).GetComponent<Army>();
        army.Set(new UserCard { ID = 1, card = card, degree = 1 }, side);
        return army;
    }

    private static int Hit(string unit, BulletDamageType type, int health = 100, bool head = false, string bulletName = "Bullet", Slot slot = null, bool dead = false,
        PlayerType side = PlayerType.Opponent, string shooter = null)
    {
        Army army = NewUnit(unit, 100, side);
        army.Health = health;
        army.Dead = dead;
        var bullet = new GameObject(bulletName).AddComponent<Bullet>();
        bullet.ArmyName = shooter;
        bullet.SetSlots(slot == null ? new List<Slot>() : new List<Slot> { slot });
        bullet.Damage = 20;
        bullet.BulletDamageType = type;
        army.CalculateHealth(bullet, head);
        return army.Health;
    }

    [Fact]
    public void J16_DamageTypes_SlotsAndHeadShots()
    {
        NewField();
        // Plain damage; double damage on the named kind only; a head shot doubles on a human's head alone.
        Assert.Equal(new[] { 80, 80 }, new[] { Hit("SimpleSoldier", BulletDamageType.NORMAL), Hit("SimpleTank", BulletDamageType.NORMAL) });
        Assert.Equal(new[] { 60, 80 }, new[] { Hit("SimpleSoldier", BulletDamageType.DOUBLE_HUMAN), Hit("SimpleTank", BulletDamageType.DOUBLE_HUMAN) });
        Assert.Equal(new[] { 80, 60 }, new[] { Hit("SimpleSoldier", BulletDamageType.DOUBLE_VEHICLE), Hit("SimpleTank", BulletDamageType.DOUBLE_VEHICLE) });
        Assert.Equal(new[] { 60, 80, 80 }, new[] { Hit("Sniper", BulletDamageType.HEADSHOOT, head: true), Hit("Sniper", BulletDamageType.HEADSHOOT), Hit("SimpleTank", BulletDamageType.HEADSHOOT, head: true) });
        // An anti-aircraft bullet doubles on helicopters and jets.
        Assert.Equal(new[] { 60, 80 }, new[] { Hit("Helicopter", BulletDamageType.NORMAL, bulletName: "AntiaircraftBullet"), Hit("SimpleTank", BulletDamageType.NORMAL, bulletName: "AntiaircraftBullet") });
        // The doctor's AMPOOL heals humans up to full health and revives a dead one; the engineer repairs living vehicles.
        Assert.Equal(new[] { 70, 100, 50, 20 }, new[] { Hit("SimpleSoldier", BulletDamageType.AMPOOL, 50), Hit("SimpleSoldier", BulletDamageType.AMPOOL, 95), Hit("SimpleTank", BulletDamageType.AMPOOL, 50), Hit("SimpleSoldier", BulletDamageType.AMPOOL, 0, dead: true) });
        Assert.Equal(new[] { 70, 0, 50 }, new[] { Hit("SimpleTank", BulletDamageType.ENGIN, 50), Hit("SimpleTank", BulletDamageType.ENGIN, 0, dead: true), Hit("SimpleSoldier", BulletDamageType.ENGIN, 50) });
        // A live DEFENCE_DAMAGE slot on the bullet takes its amount off; a unit shielded by a DEFENCE_HEAL slot takes half.
        Assert.Equal(85, Hit("SimpleSoldier", BulletDamageType.NORMAL, slot: new Slot { type = SlotType.DEFENCE_DAMAGE, amount = 5, expireTime = MatchManager.CHANGE_TURN_NUMBER + 1 }));
        Army shielded = NewUnit("SimpleTank", 100);
        shielded.AddSlot(new Slot { type = SlotType.DEFENCE_HEAL });
        var shot = new GameObject("Bullet").AddComponent<Bullet>();
        shot.SetSlots(new List<Slot>());
        shot.Damage = 25;
        shielded.CalculateHealth(shot);
        Assert.Equal(100 - 12, shielded.Health);
        Host.Reset();
    }

    // A second bullet's half-second window is its own: the first bullet's timer ending does not let the second hit again.
    [Fact]
    public void J16_EachBulletHitsOnceInItsOwnHalfSecond()
    {
        NewField();
        foreach (string name in new[] { "AntiAircraft", "Laser", "Defence", "TowerElectric", "AircraftCarrier", "Engineer", "Microwave", "Submarine", "SimpleTank", "Terrorist", "Firecracker", "SimpleSoldier" })
        {
            Army army = NewUnit(name, 100);
            Func<GameObject> tesla = () =>
            {
                var bullet = new GameObject("TeslaBullet").AddComponent<Bullet>();
                bullet.SetSlots(new List<Slot>());
                bullet.Damage = 20;
                return bullet.gameObject;
            };
            GameObject first = tesla(), second = tesla();
            army.OnCollision(first, "body");
            Host.RunFor(0.3f);
            army.OnCollision(second, "body");
            Host.RunFor(0.25f);
            army.OnCollision(second, "body");
            Assert.Equal(60, army.Health);
        }
        Host.Reset();
    }

    // A cloud rebuilt from a saved state is saved again as it was; a shield or tower killed before its neighbour scan
    // dies without an error.
    [Fact]
    public void J17_RestoredCloudSavesAgain_UnitsKilledAtOnceDieCleanly()
    {
        NewField();
        Army soldier = NewUnit("SimpleSoldier", 100);
        ArmyData data = soldier.GetData;
        data.chemicalData = new ChemicalEfficentData { count = 1, tunrNumber = 3, initTurnNumber = 2, bulletData = new BulletData { fakeDamage = 15, armyName = "Chemical" } };
        soldier.Set(data);
        Host.Frame();
        Assert.Equal(15, soldier.GetData.chemicalData.bulletData.fakeDamage);

        var errors = new List<string>();
        Action<string> log = line => { if (line.StartsWith("[Exception]") && line.Contains(".OnDead()")) errors.Add(line); };
        Debug.logged += log;
        foreach (string name in new[] { "Defence", "TowerElectric" })
        {
            NewUnit(name, 100).Health = 0;
        }
        Host.RunFrames(2);
        Debug.logged -= log;
        Assert.Empty(errors);
        Host.Reset();
    }

    // A unit as NewUnit makes it (damage 20), at a point of the field.
    private static Army At(string name, PlayerType side, float x, float y, int health = 100)
    {
        Army army = NewUnit(name, 100, side);
        army.Health = health;
        army.transform.parent.position = new Vector3(x, y);
        return army;
    }

    // The bot's score of a shot by the first unit at the units of the other side (one of RobotManager's scorings), on a
    // fresh field of the given units.
    private static BestScoreStruct BotScore(string scoring, Func<Army[]> units)
    {
        NewField();
        Army[] armies = units();
        var args = new object[] { armies[0], armies.Where(a => a.PlayerType == armies[0].PlayerType).ToList(), armies.Where(a => a.PlayerType != armies[0].PlayerType).ToList(), 1, 0 };
        MethodInfo method = typeof(RobotManager).GetMethod(scoring, BindingFlags.NonPublic | BindingFlags.Instance);
        return (BestScoreStruct)method.Invoke(new GameObject("Bot").AddComponent<RobotManager>(), args.Take(method.GetParameters().Length).ToArray());
    }

    [Fact]
    public void J16_BotScoresEachShotWhereItFlies()
    {
        const PlayerType P = PlayerType.Player, O = PlayerType.Opponent;
        // The same shot scores alike wherever the field lies: a soldier's line and a firecracker's sparks meet the tank, a
        // laser goes on from the tank to the soldier above it.
        Func<float, int> soldier = y => BotScore("DefaultScore", () => new[] { At("SimpleSoldier", P, -3, y), At("SimpleTank", O, 3, y) }).bestScore;
        Func<float, int> firecracker = y => BotScore("FireCrackerScore", () => new[] { At("Firecracker", P, -3, y), At("SimpleTank", O, 3, y) }).bestScore;
        Func<float, int> laser = y => BotScore("LaserScore", () => new[] { At("Laser", P, -3, y - 1), At("SimpleTank", O, 3, y + 1), At("SimpleSoldier", O, 0, y + 2) }).bestScore;
        Assert.Equal(new[] { 20, 20, 20, 20, 40, 40 }, new[] { soldier(0), soldier(20), firecracker(0), firecracker(20), laser(0), laser(20) });
        // A microwave's line through an own unit to the tank: the own unit counts against it, as for a Tesla.
        Assert.Equal(0, BotScore("TeslaScore", () => new[] { At("Microwave", P, -3, 0), At("SimpleSoldier", P, -2, 0), At("SimpleTank", O, 3, 0) }).bestScore);
        // A doctor whose line to a wounded soldier meets a wall first scores nothing.
        Assert.Equal(0, BotScore("DoctorScore", () =>
        {
            new GameObject("Wall").AddComponent<BoxCollider>().transform.position = new Vector3(-1.9f, 0);
            return new[] { At("Doctor", O, -3, 0), At("SimpleSoldier", O, -1, 0, 50), At("SimpleTank", P, 3, 0) };
        }).bestScore);
        // An engineer with no damaged vehicle has nothing to repair, and the bot does not choose it.
        Army engineer = null;
        Assert.Equal(0, BotScore("EngineerScore", () => new[] { engineer = At("Engineer", O, 3, 0), At("SimpleTank", O, 4, 0), At("SimpleTank", P, -3, 0) }).bestScore);
        var bot = UnityEngine.Object.FindObjectOfType<RobotManager>();
        bot.EngineerBullet(engineer);
        Assert.Null(typeof(RobotManager).GetField("_selectedArmy", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(bot));
        Host.Reset();
    }

    // Online, the kill and head-shot achievements count hits on the rival's units; the same hits on one's own count nothing.
    [Fact]
    public void J17_OnlineKillsAndHeadShotsCountOnTheRivalsUnitsOnly()
    {
        NewField();
        CounterManager counters = CounterManager.Instance;
        Func<int[]> counts = () => new[] { counters.sniperKillCount, counters.headShotCount, counters.rpgKillCount, counters.grenadeKillCount };
        var after = new List<int[]> { counts() };
        MatchManager.ONLINE = true;
        foreach (PlayerType side in new[] { PlayerType.Player, PlayerType.Opponent })
        {
            Hit("SimpleSoldier", BulletDamageType.NORMAL, 20, side: side, shooter: "Sniper");
            Hit("Sniper", BulletDamageType.HEADSHOOT, head: true, side: side);
            Hit("SimpleTank", BulletDamageType.NORMAL, 20, side: side, shooter: "RPG");
            Hit("SimpleTank", BulletDamageType.NORMAL, 20, side: side, shooter: "Grenade");
            after.Add(counts());
        }
        MatchManager.ONLINE = false;
        Assert.Equal(after[0], after[1]);
        Assert.Equal(after[0].Select(n => n + 1), after[2]);
        Host.Reset();
    }

    [Fact]
    public void J16_PlantedBombGoesOffOnceOnItsTurn()
    {
        Host.Reset();
        UnitPrefabs.Fill(new GameObject("Prefabs").AddComponent<Prefabs>());
        new GameObject("Colliders").AddComponent<ColliderManager>();
        int blasts = 0;
        MatchManager.CHANGE_TURN_NUMBER = 4;
        var bomb = UnityEngine.Object.Instantiate(Resources.Load("Bomb") as GameObject).GetComponent<Bomb>();
        bomb.ExporeTurn = 4;
        Bomb.BombDestroy = () => blasts++;
        Host.RunFrames(20);
        Assert.Equal(1, blasts);
        Assert.True(bomb.exploreGo.gameObject.activeSelf);
        // Its blast clip ends by removing the bomb.
        Host.RunFor(1f);
        Assert.True(bomb == null);
        MatchManager.CHANGE_TURN_NUMBER = 0;
        Host.Reset();
    }

    [Fact]
    public void J19_CardScreenPreviewFiresTheSelectedUnit()
    {
        using (var game = new Game())
        {
            game.Launch();
            Assert.True(game.RunUntil(() => Game.Find("FirstPage") != null));
            Game.Type("press armiesButton");
            Assert.True(game.RunUntil(() => Game.Find("PreviewStand")?.GetComponentInChildren<Snap>() != null));
            Host.RunFrames(5);
            Army unit = Game.Find("PreviewStand").GetComponentInChildren<Snap>().transform.GetChild(0).GetComponent<Army>();
            Assert.Equal("SimpleSoldier", unit.name);
            Vector2 at = Touches.OnScreen(unit.transform.position);
            Touches.Drag(at, new Vector2(at.x - 150, at.y));
            Host.RunFrames(Touches.Pending + 2);
            Bullet shot = unit.bullets[0];
            Assert.True(shot.gameObject.activeSelf);
            float start = shot.transform.position.x;
            Host.RunFrames(20);
            Assert.True(shot.transform.position.x > start + 0.5f);
        }
    }

    [Fact]
    public void J18_ScenarioFromTheEventsPageStartsAMatchUnderItsName()
    {
        using (var game = new Game())
        {
            game.Server.Realtime.RobotWait = TimeSpan.FromSeconds(1);
            game.Launch();
            Assert.True(game.RunUntil(() => Game.Find("FirstPage") != null && User.Instance != null));
            int stars = game.Server.State.FindByDevice("device-0001").Star;
            Game.Type("press scenarioButton");
            Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectsOfType<EventObject>().Length == 2));
            EventObject battle = UnityEngine.Object.FindObjectsOfType<EventObject>().Single(e => e.Scenario.name == "battle1");
            Assert.Equal("battle1", battle.GetComponentInChildren<UILabel>().text);
            EventDelegate.Execute(battle.GetComponentInChildren<UIButton>().onClick);
            Assert.True(game.RunUntil(() => MatchManager.MATCH_ID != null && Game.Text("Turn") is "yourTurn" or "opponentTurn"));
            Assert.Equal("battle1", GlobalManager.Instance.matchName);
            Assert.Equal("battle1", game.Server.Realtime.Matches.Single().Scenario);
            // The scenario's ticket (entrance_star 50) is paid when its match begins; its deck is the player's own.
            Assert.Equal(stars - 50, game.Server.State.FindByDevice("device-0001").Star);
            Assert.Equal(7, MatchManager.Armies.Count(a => a.PlayerType == PlayerType.Player));
        }
    }
}
