// Scene "Tutorial" (index 2): the scripted tutorial match. A camera and the field with two 3x3 grids: the player's
// soldier and tank on the left, the enemy's on the right (facing left, as MatchManager.Flip leaves a match); a tap
// on an own unit goes through ArmyShootManager, bullet hits through ColliderManager. MatchTutorialsManager runs four
// steps (TutorialJob): 0 shoot the enemy soldier (aim within -5..5 degrees), 1 the enemy soldier's scripted shot
// (ArmyTutorial) at the player's soldier, 2 finish the enemy soldier (the step waits for its death), 3 the end
// panel, whose Continue button calls TutorialEnd. Each step speaks through the sergeant (AngrySoldier), a mission
// line, a voice clip object and a hand hint; the dialog box.
using System;
using TrueSync;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Example.Scenes
{
    public static class TutorialScene
    {
        public static void Create()
        {
            GameObject ui = Build.Obj("UI Root", null);
            GameObject match = Build.Obj("TutorialMatch", ui);
            Camera camera = Build.Obj("TutorialCamera", match, typeof(Camera)).GetComponent<Camera>();
            camera.gameObject.tag = "MainCamera";
            camera.orthographicSize = 3f;
            camera.transform.position = new Vector3(0f, 0f, -10f);
            GameObject managers = Build.Obj("TutorialManagers", match, typeof(ColliderManager), typeof(ArmyShootManager));
            Build.Set(managers.GetComponent<ArmyShootManager>(), "camera", camera);
            Build.Set(managers.GetComponent<ArmyShootManager>(), "_tutorialSounds", Build.Obj("TutorialSounds", managers));

            GameObject field = Build.Obj("Field", match);
            Grid left = Team("LeftTeam", field, -4.5f);
            Grid right = Team("RightTeam", field, 4.5f);
            GameObject soldierPrefab = Host.Prefab("SimpleSoldier", root => Units.UnitPrefabs.Unit("SimpleSoldier", root, null));
            GameObject tankPrefab = Host.Prefab("SimpleTank", root => Units.UnitPrefabs.Unit("SimpleTank", root, null));
            var enemyShot = new TutorialJob();
            var killEnemy = new TutorialJob();
            // The units are instances of the unit prefabs: they are placed as the scene starts, before any Start, since
            // a prefab instance keeps the fields its prefab leaves unset (a scene load fills those of scene objects).
            Host.Post(() =>
            {
                Army soldier = Unit(left, soldierPrefab, 1, PlayerType.Player, 3, 100, 30);
                Unit(left, tankPrefab, 2, PlayerType.Player, 1, 200, 40);
                Army enemySoldier = Unit(right, soldierPrefab, 3, PlayerType.Opponent, 3, 100, 15);
                Unit(right, tankPrefab, 4, PlayerType.Opponent, 1, 200, 20);
                Flip(right);
                ArmyTutorial bot = enemySoldier.gameObject.AddComponent<ArmyTutorial>();
                bot.army = enemySoldier;
                Build.Set(bot, "atatckPos", new[] { soldier.transform });
                enemyShot.botArmy = bot;
                killEnemy.helathCheck = new[] { enemySoldier };
            });

            GameObject tutorialGo = Build.Obj("MatchTutorial", match, typeof(MatchTutorialsManager));
            MatchTutorialsManager tutorial = tutorialGo.GetComponent<MatchTutorialsManager>();
            GameObject missionGo = Build.Obj("Mission", tutorialGo, typeof(TutorialMission));
            TutorialMission mission = missionGo.GetComponent<TutorialMission>();
            Build.Set(mission, "text", Build.Label("MissionText", missionGo));
            Build.Set(mission, "compeleteGo", Build.Panel("MissionComplete", missionGo, false));
            GameObject sergeantGo = Build.Obj("Sergeant", tutorialGo, typeof(AngrySoldier));
            AngrySoldier sergeant = sergeantGo.GetComponent<AngrySoldier>();
            Build.Set(sergeant, "label", Build.Label("Says", sergeantGo));
            Build.Set(sergeant, "angryMonth", Build.Panel("AngryMouth", sergeantGo, false));
            Build.Set(sergeant, "talkGo", Build.Panel("Talk", sergeantGo, false));
            Build.Set(sergeant, "soldierPic", Build.Panel("SergeantPicture", sergeantGo, true));
            GameObject alarm = Build.Panel("Alarm", tutorialGo, false);
            GameObject hand = Build.Panel("HandHint", tutorialGo, true);
            GameObject end = Build.Panel("TutorialEndPanel", tutorialGo, false);
            Build.Button("ContinueButton", end, tutorial.TutorialEnd);

            Build.Set(tutorial, "tutorialMission", mission);
            Build.Set(tutorial, "angrySoldier", sergeant);
            Build.Set(tutorial, "alarmGo", alarm);
            Build.Set(tutorial, "alarmLabel", Build.Label("AlarmText", alarm));
            Build.Set(tutorial, "root", field.transform);
            Build.Set(tutorial, "leftTeam", left.gameObject);
            Build.Set(tutorial, "rightTeam", right.gameObject);
            Build.Set(tutorial, "playerTurnGo", Build.Panel("PlayerTurn", tutorialGo, true));
            Build.Set(tutorial, "opponentTurnGo", Build.Panel("OpponentTurn", tutorialGo, false));
            Build.Set(tutorial, "helpers", new[] { hand });
            Build.Set(tutorial, "tutorialJobs", new[]
            {
                Job(tutorialGo, 1, -5f, 5f, new[] { hand }, new TutorialJob(), new Army[0], () =>
                {
                    tutorial.ShowAngrySoldier("tutorialShoot");
                    mission.Set("tutorialMissionShoot");
                }),
                Job(tutorialGo, 2, 0f, 0f, new GameObject[0], enemyShot, new Army[0], () => tutorial.ShowAngrySoldier("tutorialEnemyTurn")),
                Job(tutorialGo, 3, -5f, 5f, new[] { hand }, killEnemy, new Army[0], () =>
                {
                    tutorial.ShowAngrySoldier("tutorialKill");
                    mission.Set("tutorialMissionKill");
                }),
                Job(tutorialGo, 4, 0f, 0f, new GameObject[0], new TutorialJob(), new Army[0], () =>
                {
                    tutorial.HideAngrySoldier();
                    mission.Compelete();
                    tutorial.showObject(end);
                }),
            });
            DialogBoxObjects.Create(ui);
        }

        // A step: the job (its bot and the units it waits for are set when the units are placed), its aim range, hints
        // and voice clip object.
        private static TutorialJob Job(GameObject parent, int step, float downRange, float upRange, GameObject[] helpers, TutorialJob job,
            Army[] mustDie, Action onStart)
        {
            GameObject voice = Build.Obj("Voice" + step, parent);
            voice.SetActive(false);
            job.downRange = downRange;
            job.upRange = upRange;
            job.helpers = helpers;
            job.helathCheck = job.helathCheck ?? mustDie;
            job.tutorialSound = new[] { voice };
            job.onStart = new UnityEngine.Events.UnityEvent();
            job.onStart.AddListener(() => onStart());
            return job;
        }

        // A team's 3x3 grid, its origin x units from the middle, one unit below.
        private static Grid Team(string name, GameObject field, float x)
        {
            Grid grid = Build.Obj(name, field, typeof(TSTransform), typeof(Grid)).GetComponent<Grid>();
            grid.gridSize = 1f;
            grid.totalCol = 3;
            grid.totalRow = 3;
            grid.trans = grid.GetComponent<TSTransform>();
            grid.rootTransform = field.transform;
            grid.transform.position = new Vector3(x, -1.5f, 0f);
            return grid;
        }

        // An instance of a unit prefab standing in the grid's column col (3 is the front, once the enemy's grid is
        // flipped) of the middle row, with the values the scene gives it.
        public static Army Unit(Grid grid, GameObject prefab, uint id, PlayerType side, int col, int health, int damage)
        {
            // Placed as it is made: a woken TSTransform keeps its own pose, whatever is later written to its Transform.
            GameObject root = Object.Instantiate(prefab, grid.transform.position + new Vector3(col - 0.5f, 1.5f, 0f), Quaternion.identity, grid.transform);
            root.name = prefab.name;
            Army army = root.transform.GetChild(0).GetComponent<Army>();
            army.armyName = prefab.name;
            army.ID = id;
            army.PlayerType = side;
            army.Health = health;
            army.Damage = damage;
            Build.Set(army, "_maxHealth", health);
            Build.Set(army, "_degree", 1);
            foreach (Bullet bullet in army.GetComponentsInChildren<Bullet>(true))
            {
                bullet.SetForce(side, damage, prefab.name);
                bullet.PlayerType = side;
            }
            foreach (Helper helper in army.GetComponentsInChildren<Helper>(true))
            {
                Build.Set(helper, "_tutorialMode", true);
            }
            army.ChangeColor(side == PlayerType.Player ? Color.blue : GameConstants.RedColor);
            return army;
        }

        // The enemy's grid turned to face left, its units mirrored around its origin and turned (as MatchManager.Flip does).
        private static void Flip(Grid grid)
        {
            grid.GetComponent<TSTransform>().rotation = TSQuaternion.Euler(0, 180, 0);
            TSTransform[] all = grid.GetComponentsInChildren<TSTransform>(true);
            for (int i = 1; i < all.Length; i++)
            {
                FP offset = all[i].position.x - grid.trans.position.x;
                all[i].position = new TSVector(grid.trans.position.x - offset, all[i].position.y, all[i].position.z);
            }
            for (int j = 0; j < grid.transform.childCount; j++)
            {
                grid.transform.GetChild(j).GetChild(0).GetComponent<Army>().Flip();
            }
        }
    }
}
