// The unit prefabs the match instantiates by card name (Prefabs.armies: a root with Snap and TSTransform, child 0
// the unit with its Army script, bullets, hit circles and box collider), the slot effects (Prefabs particles) and
// the Resources "Bomb" and "ChemicalEfficent". Each unit is built the way the game's code drives it: its script,
// how it aims (DragType), what it fires (the bullet script and the names the rules read: "Explore",
// "TeslaBullet", "AntiaircraftBullet", "ChemicalBullet") and the damage type of its shot.
using System.Collections.Generic;
using Example.Scenes;
using TrueSync;
using UnityEngine;
using static Example.Units.UnitParts;

namespace Example.Units
{
    /// <summary>
    /// Builds every unit prefab by card name and hands them to the scene's Prefabs. Fill makes the
    /// Bomb prefab first, then one prefab per entry of Names through Unit, and gives the same bomb
    /// to each. Unit puts TSTransform and Snap on the root, then picks a builder by name. Most
    /// builders go through Soldier or Dragged. The others call UnitParts directly: Body, then
    /// Muzzle and Shot, then DragHelper or PointHelper, and they set the scripts' private fields by
    /// name with Build.Set. A shot that bursts gets an inactive Blast on the unit, which the bullet
    /// reaches through exploreGo or onEndGo.
    /// </summary>
    public static class UnitPrefabs
    {
        // The stand-in server's cards first, then the units of the game that have no card there (the names the
        // bot's rules know).
        public static readonly string[] Names =
        {
            "SimpleSoldier", "Sniper", "Helicopter", "MachineGun", "Jet", "RPG", "SimpleTank", "Grenade", "RocketLauncher",
            "DoubleTank", "Terrorist", "Tesla", "AntiAircraft",
            "Doctor", "Engineer", "Trench", "TowerElectric", "Defence", "Volley", "Firecracker", "Mortar", "Laser", "Chemical",
            "Microwave", "Cowboy", "AircraftCarrier", "Submarine",
        };

        // Gives the scene's Prefabs its unit and effect prefabs, and registers the Resources the units load.
        public static void Fill(Prefabs prefabs)
        {
            // The bomb is built before the loop so the Terrorist prefab and the "Bomb" Resources
            // entry both hold this same object.
            GameObject bomb = Host.Prefab("Bomb", Bomb);
            var armies = new List<GameObject>();
            foreach (string name in Names)
            {
                // Each foreach pass has its own `name`, so every callback builds the unit of its
                // own entry even if Host.Prefab calls it later.
                armies.Add(Host.Prefab(name, root => Unit(name, root, bomb)));
            }
            // Prefabs.armies keeps the order of Names, so an index into one is the same index into
            // the other (0 is "SimpleSoldier").
            Build.Set(prefabs, "armies", armies.ToArray());
            // These are three effect prefabs in this order; "defenceHeal" is the only one built
            // without a SlotParticle.
            Build.Set(prefabs, "_particles", new[]
            {
                Host.Prefab("defenceDamage", p => p.AddComponent<SlotParticle>()),
                Host.Prefab("defenceHeal"),
                Host.Prefab("towerElectric", p => p.AddComponent<SlotParticle>()),
            });
            // This registers the same bomb object that was handed to Terrorist, so loading "Bomb"
            // by Resources gives that prefab.
            Resources.Register("Bomb", bomb);
            Resources.Register("ChemicalEfficent", Host.Prefab("ChemicalEfficent", Chemical));
        }

        /// <summary>
        /// A name the switch does not list falls through and leaves a root with only TSTransform
        /// and Snap, with no Army child.
        /// </summary>
        public static void Unit(string name, GameObject root, GameObject bomb)
        {
            root.AddComponent<TSTransform>();
            root.AddComponent<Snap>();
            // These are short aliases that keep each case on one line.
            const ArmyType H = ArmyType.HUMAN;
            const ArmyType V = ArmyType.VEHICLE;
            const DragType Drag = DragType.DRAGABLE;
            const DragType Point = DragType.POINT;
            switch (name)
            {
                case "SimpleSoldier": Soldier(root, name, H, Plain, Drag, BulletDamageType.DOUBLE_HUMAN); break;
                // Soldier passes human = true for HUMAN units, so the Sniper gets both the "body"
                // and the "head" hit circles that a HEADSHOOT shot can hit.
                case "Sniper": Soldier(root, name, H, ArmyClass.HEADSHOOTER, Point, BulletDamageType.HEADSHOOT); break;
                // This is a drag unit with bulletCount 3, so Soldier makes three bullets and one
                // helper.
                case "Helicopter": Soldier(root, name, V, ArmyClass.HELICOPTER, Drag, BulletDamageType.NORMAL, bulletCount: 3); break;
                case "MachineGun": Soldier(root, name, H, ArmyClass.MACHINE_GUN, Drag, BulletDamageType.NORMAL, bulletCount: 5); break;
                case "Jet": Soldier(root, name, V, ArmyClass.JET, Drag, BulletDamageType.NORMAL); break;
                case "RPG": Soldier(root, name, H, Plain, Point, BulletDamageType.DOUBLE_VEHICLE, shot: "Rocket"); break;
                case "SimpleTank": Tank(root, name); break;
                // This is a point shot with anyShoot and blast, so it becomes one IGNORE_TRENCH
                // SniperBullet named "Grenade" with an "Explore" blast.
                case "Grenade": Soldier(root, name, H, Plain, Point, BulletDamageType.NORMAL, anyShoot: true, grenade: true, shot: "Grenade", blast: true); break;
                case "RocketLauncher": Soldier(root, name, V, ArmyClass.VEHICLE, Point, BulletDamageType.NORMAL, anyShoot: true, shot: "Rocket", blast: true); break;
                case "DoubleTank": DoubleTank(root, name); break;
                case "Terrorist": Terrorist(root, name, bomb); break;
                case "Tesla": Soldier(root, name, V, ArmyClass.TESLA, Drag, BulletDamageType.NORMAL, shot: "TeslaBullet"); break;
                case "AntiAircraft": AntiAircraft(root, name); break;
                case "Doctor": Soldier(root, name, H, ArmyClass.DOCTOR, Drag, BulletDamageType.AMPOOL); break;
                case "Engineer": Engineer(root, name); break;
                // The Trench gets only its body: no muzzle, bullets or helper. Body's `bullets`
                // stays empty, and isEfficent is turned back to false after Body set it to true.
                case "Trench": Body<Trench>(root, name, V, ArmyClass.TRENCH, DragType.OTHER, false).isEfficent = false; break;
                // Dragged always makes a VEHICLE, so this tower has a single hit circle of 0.4.
                case "TowerElectric": Dragged<TowerElectric, SoldureBullet>(root, name, ArmyClass.BUILD, "TowerElectricBullet"); break;
                case "Defence": Defence(root, name); break;
                case "Volley": Soldier(root, name, H, ArmyClass.VOLLEY, Drag, BulletDamageType.NORMAL, bulletCount: 10); break;
                case "Firecracker": Firecracker(root, name); break;
                case "Mortar": Soldier(root, name, V, ArmyClass.VEHICLE, Point, BulletDamageType.NORMAL, anyShoot: true, shot: "Shell", blast: true); break;
                case "Laser": Laser(root, name); break;
                case "Chemical": Soldier(root, name, H, ArmyClass.CHEMICAL, Drag, BulletDamageType.NORMAL, shot: "ChemicalBullet"); break;
                // Dragged makes exactly one bullet, so index 0 is the Microwave's only shot; its
                // _damageEtta is set on that bullet.
                case "Microwave": Build.Set(Dragged<Microwave, MicrowaveBullet>(root, name, Plain, "MicrowaveBullet").bullets[0], "_damageEtta", 0.995f); break;
                case "Cowboy": Cowboy(root, name); break;
                case "AircraftCarrier": AircraftCarrier(root, name); break;
                case "Submarine": Submarine(root, name); break;
            }
        }

        // A Soldure: a drag unit fires one bullet per helper (or bulletCount bullets from one helper); a point unit
        // fires one arcing shot at a tapped enemy (or, with anyShoot, at any point), which may burst where it lands.
        private static Soldure Soldier(GameObject root, string name, ArmyType type, ArmyClass armyClass, DragType drag, BulletDamageType damage,
            int bulletCount = 0, int helpers = 1, bool anyShoot = false, bool grenade = false, string shot = "Bullet", bool blast = false)
        {
            // Only HUMAN units get the two hit circles; every other type gets one "body" circle.
            Soldure army = Body<Soldure>(root, name, type, armyClass, drag, type == ArmyType.HUMAN);
            GameObject muzzle = Muzzle(army);
            var bullets = new List<Bullet>();
            var aims = new List<Helper>();
            if (drag == DragType.DRAGABLE)
            {
                // The bullet count is helpers when bulletCount is 0, and bulletCount otherwise.
                // SimpleSoldier (0, 1 helper) gets 1 bullet, Cowboy (0, 2 helpers) gets 2, and
                // Volley (10, 1 helper) gets 10.
                for (int i = 0; i < (bulletCount < 1 ? helpers : bulletCount); i++)
                {
                    bullets.Add(Shot<SoldureBullet>(shot, muzzle, damage));
                }
                for (int i = 0; i < helpers; i++)
                {
                    // The helpers are named "helper1", "helper2" and so on, one per helper,
                    // whatever the bullet count is.
                    aims.Add(DragHelper(army, "helper" + (i + 1)));
                }
            }
            else
            {
                // A point unit ignores bulletCount and helpers: it always gets one bullet and one
                // PointHelper. A bursting shot is IGNORE_TRENCH.
                SniperBullet bullet = Shot<SniperBullet>(shot, muzzle, damage, blast ? BulletType.IGNORE_TRENCH : BulletType.NORMAL);
                if (blast)
                {
                    // The blast hangs off the unit body, not the muzzle, and stays inactive until
                    // the bullet uses it.
                    Build.Set(bullet, "exploreGo", Blast(army.gameObject).gameObject);
                }
                bullets.Add(bullet);
                aims.Add(PointHelper(army));
            }
            // This is chosen by the shot's name, so any Soldier whose shot is "ChemicalBullet"
            // gets ExplotionMode on all its bullets.
            if (shot == "ChemicalBullet")
            {
                bullets.ForEach(b => b.ExplotionMode = true);
            }
            army.bullets = bullets.ToArray();
            Build.Set(army, "helper", aims.ToArray());
            // The value is stored exactly as passed, so most drag units carry 0 here even though
            // they hold one bullet.
            Build.Set(army, "bulletCount", bulletCount);
            Build.Set(army, "anyShoot", anyShoot);
            Build.Set(army, "grenade", grenade);
            return army;
        }

        // A tank shell: lobbed over the units, it bursts where it lands (its range is the drag distance).
        private static TankBullet Shell(Army army, string muzzleName)
        {
            // Each call adds a fresh muzzle at Muzzle's position (0.45, 0.1); the caller renames
            // it.
            GameObject muzzle = Muzzle(army);
            muzzle.name = muzzleName;
            TankBullet shell = Shot<TankBullet>("Shell", muzzle, BulletDamageType.NORMAL, BulletType.IGNORE_TRENCH);
            // The shell reaches its burst through onEndGo rather than exploreGo.
            Build.Set(shell, "onEndGo", Blast(army.gameObject).gameObject);
            // It waits a moment before it moves, so its Start has taken the launch point first.
            shell.delay = 0.1f;
            return shell;
        }

        private static void Tank(GameObject root, string name)
        {
            Tank army = Body<Tank>(root, name, ArmyType.VEHICLE, ArmyClass.VEHICLE, DragType.DRAGABLE, false);
            TankBullet shell = Shell(army, "muzzle");
            army.bullets = new Bullet[] { shell };
            // `bullets` and `tankBullet` refer to the same shell.
            Build.Set(army, "tankBullet", shell);
            // range: true gives the helper the range sprite, so it also hands over the range on
            // release.
            Build.Set(army, "helper", DragHelper(army, range: true));
        }

        private static void DoubleTank(GameObject root, string name)
        {
            TankTwo army = Body<TankTwo>(root, name, ArmyType.VEHICLE, ArmyClass.VEHICLE, DragType.DRAGABLE, false);
            TankBullet first = Shell(army, "muzzle1");
            TankBullet second = Shell(army, "muzzle2");
            // A shell's parent is its muzzle, so this moves the second muzzle to y -0.1, below the
            // first at 0.1.
            second.transform.parent.localPosition = new Vector3(0.45f, -0.1f, 0f);
            army.bullets = new Bullet[] { first, second };
            Build.Set(army, "tankBullet", first);
            Build.Set(army, "tankBullet2", second);
            Build.Set(army, "helper", DragHelper(army, "helper1", true));
            Build.Set(army, "helper2", DragHelper(army, "helper2", true));
        }

        // The terrorist plants a bomb (Resources "Bomb") on a tapped enemy; it goes off four turn changes later.
        private static void Terrorist(GameObject root, string name, GameObject bomb)
        {
            Terrorist army = Body<Terrorist>(root, name, ArmyType.HUMAN, ArmyClass.TERRORIST, DragType.POINT, true);
            // The Terrorist's shot uses the plain Bullet script, not a Soldure bullet.
            army.bullets = new[] { Shot<Bullet>("Bullet", Muzzle(army), BulletDamageType.NORMAL) };
            Build.Set(army, "helper", PointHelper(army));
            Build.Set(army, "bomb", bomb);
        }

        private static void Bomb(GameObject root)
        {
            root.AddComponent<TSTransform>();
            // The blast's radius is 0.6 and its remove target is the bomb root. Its ExplosionClip
            // therefore ends with DestroyGo, and deactiveObject holds this root.
            root.AddComponent<Bomb>().exploreGo = Blast(root, 0.6f, root);
        }

        private static void AntiAircraft(GameObject root, string name)
        {
            Antiaircraft army = Dragged<Antiaircraft, SoldureBullet>(root, name, Plain, "AntiaircraftBullet");
            // The radar's circle (radius 1.5) sits on the unit itself, and BulletNames match the
            // shot names given here: "Shell" (tank shells, Mortar) and "Rocket" (RPG,
            // RocketLauncher).
            GameObject radar = TsObj("Radar", army.gameObject, typeof(OnCol), typeof(Radar));
            OnCol col = radar.GetComponent<OnCol>();
            col.radius = 1.5f;
            col.lastCol = new List<OnCol>();
            Build.Set(radar.GetComponent<Radar>(), "_col", col);
            radar.GetComponent<Radar>().BulletNames = new[] { "Shell", "Rocket" };
            Build.Set(army, "_radar", radar.GetComponent<Radar>());
            Build.Set(army, "_destroyBulletGo", Hidden("destroyBullet", army.gameObject));
            Build.Set(army, "_targetBullets", new List<GameObject>());
            Build.Set(army, "_followPipe", Build.Obj("pipe", army.gameObject));
        }

        // A unit with its own script that aims one bullet of the given script with a drag helper.
        private static TArmy Dragged<TArmy, TBullet>(GameObject root, string name, ArmyClass armyClass, string shot) where TArmy : Army where TBullet : Bullet
        {
            // Every Dragged unit is a VEHICLE with one NORMAL bullet and one drag helper without a
            // range sprite.
            TArmy army = Body<TArmy>(root, name, ArmyType.VEHICLE, armyClass, DragType.DRAGABLE, false);
            army.bullets = new Bullet[] { Shot<TBullet>(shot, Muzzle(army), BulletDamageType.NORMAL) };
            Build.Set(army, "helper", DragHelper(army));
            return army;
        }

        private static void Engineer(GameObject root, string name)
        {
            Engineer army = Body<Engineer>(root, name, ArmyType.HUMAN, ArmyClass.ENGINEER, DragType.POINT, true);
            army.bullets = new[] { Shot<Bullet>("Bullet", Muzzle(army), BulletDamageType.ENGIN) };
            Build.Set(army, "helper", PointHelper(army));
            // These three hidden objects are set on the Engineer by field name, next to its ENGIN
            // shot.
            Build.Set(army, "acharSprite", Hidden("wrench", army.gameObject));
            Build.Set(army, "runRed", Hidden("runRed", army.gameObject));
            Build.Set(army, "runBlue", Hidden("runBlue", army.gameObject));
        }

        private static void Defence(GameObject root, string name)
        {
            Defence army = Body<Defence>(root, name, ArmyType.VEHICLE, ArmyClass.BUILD, DragType.POINT, false);
            // This is built like a bursting point shot, but the bullet keeps the name "Bullet".
            SniperBullet bullet = Shot<SniperBullet>("Bullet", Muzzle(army), BulletDamageType.NORMAL, BulletType.IGNORE_TRENCH);
            Build.Set(bullet, "exploreGo", Blast(army.gameObject).gameObject);
            army.bullets = new Bullet[] { bullet };
            Build.Set(army, "helper", PointHelper(army));
        }

        // The firecracker's shot bursts into eight sparks flying out in every direction.
        private static void Firecracker(GameObject root, string name)
        {
            Firecracker army = Body<Firecracker>(root, name, ArmyType.HUMAN, Plain, DragType.POINT, true);
            GameObject muzzle = Muzzle(army);
            SniperBullet bullet = Shot<SniperBullet>("Firecracker", muzzle, BulletDamageType.NORMAL, BulletType.IGNORE_TRENCH);
            foreach (string side in new[] { "_redBullets", "_blueBullets" })
            {
                // side.Substring(1) drops the leading underscore: "_redBullets" becomes an object
                // named "redBullets".
                GameObject sparks = TsObj(side.Substring(1), army.gameObject);
                // The holder is inactive while each spark is active inside it, so switching the
                // holder on shows all eight sparks at once.
                sparks.SetActive(false);
                for (int i = 0; i < 8; i++)
                {
                    SoldureBullet spark = Shot<SoldureBullet>("Bullet", sparks, BulletDamageType.NORMAL);
                    spark.gameObject.SetActive(true);
                    // With i from 0 to 7 the angles are 0, 45, …, 315 degrees about z, evenly
                    // around the circle.
                    spark.Direction = TSQuaternion.Euler(0, 0, 45 * i);
                }
                Build.Set(bullet, side, sparks);
            }
            army.bullets = new Bullet[] { bullet };
            Build.Set(army, "helper", PointHelper(army));
        }

        private static void Laser(GameObject root, string name)
        {
            Laser army = Dragged<Laser, LaserBullet>(root, name, Plain, "LaserBullet");
            Bullet bullet = army.bullets[0];
            // The line renderer is handed the bullet as its target, and the bullet holds the line
            // back, so each can reach the other.
            GameObject line = Build.Obj("line", army.gameObject, typeof(LineRenderer), typeof(LaserLineRederer));
            Build.Set(line.GetComponent<LaserLineRederer>(), "_target", bullet.gameObject);
            Build.Set(line.GetComponent<LaserLineRederer>(), "_line", line.GetComponent<LineRenderer>());
            Build.Set(bullet, "_line", line.GetComponent<LaserLineRederer>());
            Build.Set(bullet, "_onCol", bullet.GetComponent<OnCol>());
            Build.Set(bullet, "_colideSound", new AudioClip { name = "LaserHit" });
        }

        // Two helpers, one aiming high and one low, each firing its own bullet.
        private static void Cowboy(GameObject root, string name)
        {
            Soldure army = Soldier(root, name, ArmyType.HUMAN, Plain, DragType.DRAGABLE, BulletDamageType.NORMAL, helpers: 2);
            Build.Set(army, "_cowBoy", true);
            // This reads back the private `helper` array that Soldier stored. Both helpers get
            // cowboy mode, and only the first gets _cowBoyUp.
            Helper[] aims = (Helper[])typeof(Soldure).GetField("helper", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(army);
            Build.Set(aims[0], "_cowboyMode", true);
            Build.Set(aims[0], "_cowBoyUp", true);
            Build.Set(aims[1], "_cowboyMode", true);
        }

        // The carrier's jet flies to the middle of the field, spots the enemies there and fires at each.
        private static void AircraftCarrier(GameObject root, string name)
        {
            // The single bullet is named "Jet"; the carrier's class is Plain.
            AirecraftCarrier army = Dragged<AirecraftCarrier, AirecraftCarrierBullet>(root, name, Plain, "Jet");
            Bullet jet = army.bullets[0];
            // The spotting circle (radius 1.5) is its own prefab, held by the jet in _seeGo.
            GameObject see = Host.Prefab("AircraftSee", r =>
            {
                OnCol col = Col("see", r, Vector3.zero, 1.5f);
                col.gameObject.AddComponent<AircraftSee>();
                Build.Set(col.GetComponent<AircraftSee>(), "_onCol", col);
            });
            Build.Set(jet, "_seeGo", see);
            Build.Set(jet, "_bulletShoot", JetShot());
            GameObject plane = Build.Obj("plane", army.gameObject, typeof(AirecraftJetObject));
            Build.Set(plane.GetComponent<AirecraftJetObject>(), "_followGo", jet.gameObject);
        }

        // What the jet fires at each spotted enemy: an arcing shot whose child 0 carries the damage.
        private static GameObject JetShot()
        {
            // The shot is assembled on the prefab root itself rather than through Shot, since it
            // has no muzzle. Its OnCol starts disabled, and its blast is the root's child.
            return Host.Prefab("AJetBullet", r =>
            {
                r.AddComponent<TSTransform>();
                r.AddComponent<OnCol>().lastCol = new List<OnCol>();
                r.GetComponent<OnCol>().radius = 0.08f;
                r.GetComponent<OnCol>().enabled = false;
                SniperBullet bullet = r.AddComponent<SniperBullet>();
                r.AddComponent<SpriteRenderer>().size = new Vector2(0.2f, 0.2f);
                r.AddComponent<AudioSource>();
                Build.Set(bullet, "trans", r.GetComponent<TSTransform>());
                Build.Set(bullet, "_slots", new List<Slot>());
                Build.Set(bullet, "exploreGo", Blast(r).gameObject);
            });
        }

        private static void Submarine(GameObject root, string name)
        {
            Submarine army = Body<Submarine>(root, name, ArmyType.VEHICLE, Plain, DragType.DRAGABLE, false);
            // The torpedo bursts through exploreGo, like the point shots.
            SubmarineBullet torpedo = Shot<SubmarineBullet>("Torpedo", Muzzle(army), BulletDamageType.NORMAL);
            Build.Set(torpedo, "exploreGo", Blast(army.gameObject).gameObject);
            army.bullets = new Bullet[] { torpedo };
            Build.Set(army, "helper", DragHelper(army));
            GameObject hull = Build.Obj("hull", army.gameObject, typeof(SpriteRenderer));
            // The hull is the only entry in _hidenObjects.
            Build.Set(army, "_hidenObjects", new[] { hull });
        }

        // The chemical cloud a ChemicalBullet leaves on a unit: it hits again on the next two turn changes.
        private static void Chemical(GameObject root)
        {
            // There is no TSTransform here, unlike the Bomb prefab.
            ChemicalEfficent cloud = root.AddComponent<ChemicalEfficent>();
            // The cloud itself switches its bombs on and off.
            var bombs = new[] { Blast(root, 0.5f, clip: false), Blast(root, 0.5f, clip: false) };
            // _bullets and _bombs hold the same two blasts in the same order.
            Build.Set(cloud, "_bullets", bombs);
            Build.Set(cloud, "_bombs", new[] { bombs[0].gameObject, bombs[1].gameObject });
            Build.Set(cloud, "_particleSystems", new[] { Build.Obj("cloud", root, typeof(ParticleSystem)).GetComponent<ParticleSystem>() });
        }
    }
}
