// J20 (the match tutorial and the menu tutorial) and J21 (the gift mini-game), through the example's scenes
// against the stand-in server started in-process.
using System.Linq;
using HedgehogTeam.EasyTouch;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class TutorialTests
{
    // The screen point (pixels) of a world point, as the camera sees it.
    private static Vector2 Screen(Camera camera, Vector3 world)
    {
        Vector3 c = camera.transform.position;
        float halfH = camera.orthographicSize;
        float halfW = halfH * camera.aspect;
        return new Vector2(((world.x - c.x) / halfW + 1f) / 2f * UnityEngine.Screen.width,
            ((world.y - c.y) / halfH + 1f) / 2f * UnityEngine.Screen.height);
    }

    private static GameObject Child(Component c, string name) =>
        c.GetComponentsInChildren<Transform>(true).First(t => t.name == name).gameObject;

    // A slingshot shot: touch the unit, pull back away from the target, let go.
    private static void Sling(Camera camera, Vector3 from, Vector3 target, float pull = 0.3f)
    {
        Vector2 back = Screen(camera, from - (target - from).normalized * pull);
        EasyTouch.Feed(EasyTouch.EvtType.On_TouchStart, Screen(camera, from));
        Host.Frame();
        for (int i = 0; i < 5; i++)
        {
            EasyTouch.Feed(EasyTouch.EvtType.On_Drag, back);
            Host.Frame();
        }
        EasyTouch.Feed(EasyTouch.EvtType.On_TouchUp, back);
        Host.Frame();
    }

    [Fact]
    public void J21_GiftGame_PlaneDropsGifts_SoldierShootsOne_ItsCountIsWon()
    {
        using (var game = new Game())
        {
            game.Launch();
            Debug.logged += l => System.Console.WriteLine(l);
            Assert.True(game.RunUntil(() => Game.Find("FirstPage") != null));
            Game.Type("MainManager.ShowGo GiftPanel");
            System.Console.WriteLine("panel " + Game.Find("GiftPanel") + " air " + Game.Find("Air"));
            Host.RunFor(5.6f);
            System.Console.WriteLine("air at " + Game.Find("Air")?.transform.position);
            GiftObject gift = Object.FindObjectsOfType<GiftObject>().First();
            int count = int.Parse(gift.GetComponentInChildren<UILabel>().text);
            Assert.InRange(count, 20, 99);

            Sling(Game.Find("GiftCamera").GetComponent<Camera>(), Game.Find("GiftSoldier").transform.position, gift.transform.position);
            Assert.False(GiftManager.Instance.allowShoot);
            Host.RunFor(2f);
            Assert.Equal(count, GiftManager.Instance.giftCount);
            Assert.False(Child(gift, "Box").activeSelf);
            Assert.True(Child(gift, "Explosion").activeSelf);
            Host.RunFor(3f);
            Assert.NotNull(Game.Find("GiftPanel/RemainingTime"));
        }
    }
}
