// J20 (the match tutorial and the menu tutorial) and J21 (the gift mini-game), through the example's scenes
// against the stand-in server started in-process.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Example.Scenes;
using Example.Units;
using HedgehogTeam.EasyTouch;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class TutorialTests
{
    /// <summary>
    /// Searches every descendant transform, inactive ones included, so a hidden "Box" or
    /// "Explosion" child is still found. The component's own transform counts too, and First throws
    /// when no name matches.
    /// </summary>
    private static GameObject Child(Component c, string name) =>
        c.GetComponentsInChildren<Transform>(true).First(t => t.name == name).gameObject;

    // A slingshot shot: touch the unit, pull back away from the aim (degrees), let go. EasyTouch's gestures come
    // between frames (before the scripts' Update).
    private static void Sling(Vector3 from, float degrees)
    {
        // For example, 0 degrees puts the pull point 0.4 units left of the unit and 180 degrees
        // puts it 0.4 units right. The point is then turned into screen coordinates.
        double r = degrees * System.Math.PI / 180;
        Vector2 back = Touches.OnScreen(from - new Vector3((float)System.Math.Cos(r), (float)System.Math.Sin(r), 0f) * 0.4f);
        EasyTouch.Feed(EasyTouch.EvtType.On_TouchStart, Touches.OnScreen(from));
        Host.Frame();
        // The five drags to the same point hold the pull over several frames before the release.
        for (int i = 0; i < 5; i++)
        {
            EasyTouch.Feed(EasyTouch.EvtType.On_Drag, back);
            Host.Frame();
        }
        EasyTouch.Feed(EasyTouch.EvtType.On_TouchUp, back);
        Host.Frame();
    }

    [Fact]
    public void J20_MatchTutorial_ShotsInRangeCount_TheBotAttacks_TheEndSavesState20AndLoadsTheMenu()
    {
        using (var game = new Game())
        {
            // A tutorial state of 0 on the server record makes the launch go into the match
            // tutorial.
            game.Server.State.FindByDevice("device-0001").Tut = 0;
            MatchTutorialsManager.TutorialIndex = 2; // left over from an earlier run in this process
            game.Launch();
            Assert.True(game.RunUntil(() => Game.Find("MatchTutorial") != null));
            // Two more frames pass after the tutorial object appears, before its first step's
            // texts are read.
            Host.RunFrames(2);
            Assert.Equal(0, MatchTutorialsManager.TutorialIndex);
            Assert.Equal("tutorialShoot", Game.Text("Sergeant/Says"));
            Assert.Equal("tutorialMissionShoot", Game.Text("Mission/MissionText"));
            Assert.NotNull(Game.Find("Voice1"));
            // Index 0 is the player's soldier and index 2 the enemy, as the later health checks
            // show: the enemy takes the player's shots and the soldier takes the bot's.
            Army soldier = MatchManager.Armies[0], enemy = MatchManager.Armies[2];
            Vector3 from = soldier.transform.position;

            // Aim 0 degrees +-5: 30 is refused and the shot taken back; 9 is within 6 of the range, so it turns to 5 and counts.
            Sling(from, 30f);
            Host.RunFrames(2);
            Assert.Equal("tryAgain", Game.Text("Alarm/AlarmText"));
            Assert.True(MatchManager.CAN_SHOOT);
            // This wait goes past the alarm. The step index stays 0 and the enemy keeps 100
            // health, so the refused shot did no damage and did not count.
            Host.RunFor(3.5f);
            Assert.Equal(0, MatchTutorialsManager.TutorialIndex);
            Assert.Equal(100, enemy.Health);
            Sling(from, 9f);
            // Shooting is locked as soon as the counted shot is released, and the 3.1 s wait lets
            // it land: 100 falls to 40.
            Assert.False(MatchManager.CAN_SHOOT);
            Host.RunFor(3.1f);
            Assert.Equal(40, enemy.Health);
            Assert.Equal(1, MatchTutorialsManager.TutorialIndex);
            Assert.Equal("tutorialEnemyTurn", Game.Text("Sergeant/Says"));
            Assert.NotNull(Game.Find("OpponentTurn"));

            // The enemy soldier's scripted shot, then the player's turn with the next step.
            Assert.True(game.RunUntil(() => soldier.Health == 70));
            Assert.True(game.RunUntil(() => MatchTutorialsManager.TutorialIndex == 2));
            Assert.True(MatchManager.CAN_SHOOT);
            Assert.NotNull(Game.Find("PlayerTurn"));
            Assert.NotNull(Game.Find("HandHint"));
            Assert.Equal("tutorialKill", Game.Text("Sergeant/Says"));

            // This step waits for the enemy soldier's death.
            Sling(from, 0f);
            Assert.True(game.RunUntil(() => MatchTutorialsManager.TutorialIndex == 3));
            Assert.True(enemy.Dead);
            Assert.NotNull(Game.Find("MissionComplete"));
            Game.Type("press ContinueButton");
            Assert.True(game.RunUntil(() => Game.Scene == "menu"));
            // Leaving through the continue button stores tutorial state 20 on the server record.
            Assert.Equal(20, game.Server.State.FindByDevice("device-0001").Tut);
        }
    }

    [Fact]
    public void ArmyTutorial_PlaysTheScriptedAttackOfEveryUnitItNames()
    {
        using (var game = new Game())
        {
            game.Server.State.FindByDevice("device-0001").Tut = 0;
            game.Launch();
            Assert.True(game.RunUntil(() => Game.Find("MatchTutorial") != null));
            Host.RunFrames(2);
            // Every logged line starting with "[Exception]" is collected, so an error thrown while
            // any unit attacks fails the final assertion. The handler is removed in the finally
            // block so later tests don't add to this list.
            var errors = new List<string>();
            System.Action<string> log = l => { if (l.StartsWith("[Exception]")) errors.Add(l); };
            Debug.logged += log;
            try
            {
                Grid enemies = Game.Find("RightTeam").GetComponent<Grid>();
                Army target = MatchManager.Armies[0];
                // Ids count up from 10, so each spawned unit gets its own id.
                uint id = 10;
                foreach (string name in new[] { "DoubleTank", "Grenade", "Helicopter", "Jet", "MachineGun", "RocketLauncher", "RPG",
                    "SimpleSoldier", "SimpleTank", "Sniper", "Terrorist", "Tesla" })
                {
                    GameObject prefab = Host.Prefab(name, r => UnitPrefabs.Unit(name, r, (GameObject)Resources.Load("Bomb")));
                    Army unit = TutorialScene.Unit(enemies, prefab, id++, PlayerType.Opponent, 2, 100, 10);
                    ArmyTutorial bot = unit.gameObject.AddComponent<ArmyTutorial>();
                    bot.army = unit;
                    // These fields are set by name, pointing the bot's attack positions at the
                    // player's soldier and its opponent at that soldier's ID.
                    Build.Set(bot, "atatckPos", new[] { target.transform });
                    Build.Set(bot, "opponentId", target.ID);
                    bot.AttackToPosition();
                    Host.RunFor(1.5f);
                    // The unit's name is the failure message, so a failing run names the unit that
                    // never set its attack flag.
                    Assert.True(unit.GetComponent<Animator>().GetBool("attack"), name);
                    // Unity destroys objects at the end of a frame, so one frame passes before the
                    // next unit is spawned on the same grid.
                    Object.Destroy(unit.transform.parent.gameObject);
                    Host.Frame();
                }
                Assert.Empty(errors);
            }
            finally
            {
                Debug.logged -= log;
            }
        }
    }

    [Fact]
    public void J20_MenuTutorial_DraggedCardsAdvanceTheSteps_EachSavesItsState_PastTheLastItIsDone()
    {
        using (var game = new Game())
        {
            GameServer.Player tester = game.Server.State.FindByDevice("device-0001");
            tester.Tut = 24;
            // One reserve card (the stand-in table lays nothing out, so several would share one spot).
            tester.Cards.RemoveAll(c => tester.Grids.All(g => g.UserCardId != c.ID) && c != tester.Cards.Last());
            game.Launch();
            Assert.True(game.RunUntil(() => Game.Find("TutorialStep24") != null && Game.Find("FirstPage") != null));
            Assert.True(GameConstants.TutorialMode);
            Game.Type("press strategyButton");
            Assert.True(game.RunUntil(() => Game.Find("Reserve/ReserveCard(Clone)") != null));
            Host.RunFrames(2);
            GameObject reserve = Game.Find("Reserve/ReserveCard(Clone)");
            Animator hand = Game.Find("DragHand").GetComponent<Animator>();

            // Slot 1 as a trench (as a Trench card sets it; slot 2 stands above it) dropped on an empty cell: the page
            // gets the drop once, and the slot goes back.
            GameObject slot1 = Game.Find("Slot1");
            DragAndDropSnap snap = slot1.GetComponent<DragAndDropSnap>();
            System.Action<Vector3> drop = snap.onDragEnd;
            int drops = 0;
            // The original drop handler is wrapped so its calls are counted while it still runs.
            snap.onDragEnd = p => { drops++; drop(p); };
            slot1.GetComponent<ArmyStrategyObject>().isTrench = true;
            Game.Type("move Slot1 2 2");
            Assert.Equal(1, drops);
            // Row 1 after the drop shows the slot went back to its place.
            Assert.Equal(1, slot1.GetComponent<SnapNormal>().row);
            slot1.GetComponent<ArmyStrategyObject>().isTrench = false;
            // The trench flag and the original handler are put back so the later drags behave
            // normally.
            snap.onDragEnd = drop;

            // The card is read from Slot1 before the drag. After the drop on the reserve, the
            // reserve card carries the same ID.
            Server.UserCard moved = Game.Find("Slot1").GetComponent<ArmyStrategyObject>().Card;
            // The hand's drag flag is true during the drag and false once it ends.
            DragOnto(Game.Find("Slot1"), reserve, () => Assert.True(hand.GetBool("drag")));
            Assert.False(hand.GetBool("drag"));
            Assert.Equal(moved.ID, reserve.GetComponent<ArmyCardObject>().Card.ID);
            Assert.True(game.RunUntil(() => Game.Find("TutorialStep25") != null));
            Assert.Equal(24, tester.Tut); // state 25 is saved as 24

            // Nothing is checked during this drag.
            DragOnto(Game.Find("Slot2"), reserve, () => { });
            Assert.True(game.RunUntil(() => Game.Find("TutorialStep26") != null));
            Assert.Equal(27, tester.Tut); // state 26 is saved as 27
            Assert.Null(Game.Find("TutorialStep25"));

            // Save, close the page, the last word: past the last step the tutorial is done (29).
            Game.Type("press SaveHint");
            // Each press moves to the next step, and the server saves that step's state.
            Assert.True(game.RunUntil(() => Game.Find("TutorialStep27") != null && tester.Tut == 27));
            Game.Type("press CloseHint");
            Assert.True(game.RunUntil(() => Game.Find("TutorialStep28") != null && tester.Tut == 28));
            Game.Type("press DoneHint");
            Assert.True(game.RunUntil(() => !GameConstants.TutorialMode));
            Assert.Equal(29, tester.Tut);
            Assert.Null(Game.Find("TutorialStep28"));
            // Finishing the tutorial also sets the "tutEnd" achievement to 1.
            Assert.True(game.RunUntil(() => tester.Achievements["tutEnd"].Value == 1));
        }
    }

    // What NGUI sends while a finger drags the object onto the target; during runs between start and end.
    private static void DragOnto(GameObject go, GameObject target, System.Action during)
    {
        // Instance members are searched whether public or not, so the drag handlers are found.
        const BindingFlags any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        UIDragDropItem item = go.GetComponent<UIDragDropItem>();
        typeof(UIDragDropItem).GetMethod("OnDragStart", any).Invoke(item, null);
        during();
        // The whole offset from the dragged object to the target goes in one drag call.
        Vector3 d = target.transform.position - go.transform.position;
        item.GetType().GetMethod("OnDrag", any).Invoke(item, new object[] { new Vector2(d.x, d.y) });
        item.GetType().GetMethod("OnDragEnd", any).Invoke(item, null);
    }

    [Fact]
    public void J21_GiftGame_PlaneDropsGifts_AShotThatMissesWinsNothing_AHitWinsTheGiftsCount()
    {
        using (var game = new Game())
        {
            game.Launch();
            Assert.True(game.RunUntil(() => Game.Find("FirstPage") != null));
            // Opens the gift panel through a typed command.
            Game.Type("MainManager.ShowGo GiftPanel");
            Vector3 soldier = Game.Find("GiftSoldier").transform.position;
            // The plane starts dropping after 4 s, a burst of three gifts every second.
            Host.RunFor(5.6f);
            GiftObject gift = Object.FindObjectsOfType<GiftObject>().First();
            // A gift's label holds a number from 20 to 99.
            Assert.InRange(int.Parse(gift.GetComponentInChildren<UILabel>().text), 20, 99);

            // At 180 degrees the pull point is 0.4 to the right of the soldier. This is the shot
            // the test expects to miss.
            Sling(soldier, 180f);
            // Shooting stays blocked until the missed shot is over, which the 2.6 s wait covers. A
            // miss leaves the count at 0.
            Assert.False(GiftManager.Instance.allowShoot);
            Host.RunFor(2.6f);
            Assert.Equal(0, GiftManager.Instance.giftCount);
            Assert.True(GiftManager.Instance.allowShoot);

            Vector3 aim = gift.transform.position - soldier;
            // Atan2 of the offset, turned to degrees, aims the sling straight at the gift.
            Sling(soldier, Mathf.Atan2(aim.y, aim.x) * Mathf.Rad2Deg);
            Host.RunFor(2f);
            // A gift counts as opened when its Box child is inactive. More than one may open, and
            // the count must equal the sum of all their labels.
            GiftObject[] opened = Object.FindObjectsOfType<GiftObject>().Where(g => !Child(g, "Box").activeSelf).ToArray();
            Assert.Contains(gift, opened);
            Assert.True(Child(gift, "Explosion").activeSelf);
            Assert.Equal(opened.Sum(g => int.Parse(g.GetComponentInChildren<UILabel>(true).text)), GiftManager.Instance.giftCount);
            Host.RunFor(3f);
            // After the hit, the panel shows its remaining-time element.
            Assert.NotNull(Game.Find("GiftPanel/RemainingTime"));
        }
    }

    // A gift shot flies one unit a second whatever the frame rate.
    [Fact]
    public void J21_GiftShotSpeedDoesNotFollowTheFrameRate()
    {
        // Host state is reset before and after, so this timing run neither inherits nor leaves
        // state.
        Host.Reset();
        Transform shot = new GameObject("BulletGift").AddComponent<BulletGift>().transform;
        // One second is stepped in frames of 1/30 s. An x near 1 shows the movement is scaled by
        // frame time, not counted per frame.
        Host.RunFor(1f, 1f / 30f);
        Assert.InRange(shot.position.x, 0.95f, 1.05f);
        Host.Reset();
    }
}
