// The gift mini-game of the menu (GiftPanel, GiftManager): its camera, the plane (AirObject) that flies in from
// airPlace dropping gifts (the gift prefab: a Rigidbody2D body, a balloon and a gift box that OnTriggerEnter
// reports through GiftColiderAction, a count label), the soldier (ArmyGiftObject, tagged "Player") with its aim
// helper and its bullet prefab (BulletGift, tagged "Bullet"), and the remaining-time display. The layout is in the
// panel's world units: the camera sees 2 units high, the plane crosses 0.6 above the middle, the soldier stands
// below on the left.
using UnityEngine;

namespace Example.Scenes
{
    public static class GiftGame
    {
        public static GameObject Fill(GameObject panel)
        {
            GiftManager manager = panel.GetComponent<GiftManager>();
            GameObject camera = Build.Obj("GiftCamera", panel, typeof(Camera));
            camera.tag = "MainCamera";
            camera.GetComponent<Camera>().orthographicSize = 1f;
            camera.transform.position = new Vector3(0f, 0f, -10f);

            GameObject airPlace = Build.Obj("AirPlace", panel);
            airPlace.transform.position = new Vector3(-1.8f, 0.6f, 0f);
            GameObject air = Build.Obj("Air", panel, typeof(AirObject));
            AirObject plane = air.GetComponent<AirObject>();
            GameObject giftPlace = Build.Obj("GiftPlace", air);
            giftPlace.transform.localPosition = new Vector3(0f, -0.1f, 0f);
            Build.Set(plane, "giftPlace", giftPlace);
            Build.Set(plane, "gift", Host.Prefab("Gift", Gift));
            Build.Set(plane, "speed", 0.3f);
            Build.Set(plane, "health", 1f);
            Build.Set(plane, "air", Build.Obj("Plane", air));
            Build.Set(plane, "destroyAir", Build.Panel("PlaneDown", air, false));

            GameObject ground = Build.Obj("Ground", panel);
            GameObject soldier = Build.Obj("GiftSoldier", ground, typeof(ArmyGiftObject), typeof(BoxCollider));
            soldier.tag = "Player";
            soldier.transform.position = new Vector3(-1.2f, -0.7f, 0f);
            soldier.GetComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 1f);
            GameObject helper = Build.Obj("GiftHelper", soldier, typeof(HelperArmyGiftObject));
            helper.SetActive(false);
            Build.Set(helper.GetComponent<HelperArmyGiftObject>(), "rotateByHelper", Build.Obj("Gun", soldier));
            Build.Set(soldier.GetComponent<ArmyGiftObject>(), "helper", helper.GetComponent<HelperArmyGiftObject>());
            GameObject bullet = Host.Prefab("BulletGift", b =>
            {
                b.tag = "Bullet";
                b.AddComponent<BulletGift>();
                b.AddComponent<BoxCollider>().size = new Vector3(0.06f, 0.06f, 1f);
            });
            Build.Set(soldier.GetComponent<ArmyGiftObject>(), "bulletGift", bullet.GetComponent<BulletGift>());

            GameObject remaining = Build.Panel("RemainingTime", panel, false);
            Build.Label("Time", remaining);
            Build.Set(manager, "airPlace", airPlace);
            Build.Set(manager, "air", air);
            Build.Set(manager, "RemainingTimeGo", remaining);
            Build.Set(manager, "camera", camera.GetComponent<Camera>());
            return panel;
        }

        // One gift: the body falls under its balloon (gravity is not simulated here); a hit on the balloon pops it,
        // a hit on the box opens it and adds its count.
        private static void Gift(GameObject root)
        {
            root.AddComponent<Rigidbody2D>().gravityScale = 0.05f;
            GiftObject gift = root.AddComponent<GiftObject>();
            GameObject balloon = Build.Obj("Balloon", root, typeof(GiftColiderAction), typeof(BoxCollider));
            balloon.transform.localPosition = new Vector3(0f, 0.18f, 0f);
            balloon.GetComponent<BoxCollider>().size = new Vector3(0.15f, 0.2f, 1f);
            GameObject box = Build.Obj("Box", root, typeof(GiftColiderAction), typeof(BoxCollider));
            box.GetComponent<BoxCollider>().size = new Vector3(0.15f, 0.15f, 1f);
            Build.Set(gift, "baloon", balloon);
            Build.Set(gift, "gift", box);
            Build.Set(gift, "countLabel", Build.Label("Count", box));
            GameObject pop = Build.Obj("BalloonPop", root);
            GameObject explosion = Build.Obj("Explosion", root);
            pop.SetActive(false);
            explosion.SetActive(false);
            Build.Set(gift, "destroyBaloon", pop);
            Build.Set(gift, "explotionGo", explosion);
        }
    }
}
