// The card screen's preview (ArmyManager.Select puts the chosen card's unit on the stand): the stand is a grid the
// unit snaps to, a camera looks at it, and ArmyShootManager turns a touch on the unit into its aim helper or
// selection, so the unit fires as in a match (a drag, or a tap then a target point); its bullets' hit circles are
// kept by the page's ColliderManager. Its target (ArmyManager's sibleArmy) is a unit body on the stand's row, to its
// right: a box collider to tap and hit circles that shots hit.
using Example.Scenes;
using TrueSync;
using UnityEngine;

namespace Example.Units
{
    public static class CardPreview
    {
        public static void Arrange(ArmyManager armies, GameObject stand)
        {
            stand.AddComponent<TSTransform>();
            Grid grid = stand.AddComponent<Grid>();
            grid.gridSize = 1f;
            grid.totalCol = 3;
            grid.totalRow = 3;
            grid.trans = stand.GetComponent<TSTransform>();
            grid.rootTransform = stand.transform;
            stand.transform.position = new Vector3(-4.5f, -1.5f, 0f);

            GameObject page = armies.gameObject;
            Camera camera = Build.Obj("PreviewCamera", page, typeof(Camera)).GetComponent<Camera>();
            camera.gameObject.tag = "MainCamera";
            camera.orthographicSize = 3f;
            camera.transform.position = new Vector3(0f, 0f, -10f);
            ArmyShootManager shoot = Build.Obj("PreviewTouch", page, typeof(ArmyShootManager), typeof(ColliderManager)).GetComponent<ArmyShootManager>();
            Build.Set(armies, "colliderManager", shoot.GetComponent<ColliderManager>());
            Build.Set(shoot, "camera", camera);
            Build.Set(shoot, "_tutorialSounds", Build.Obj("TutorialSounds", shoot.gameObject));
        }

        // The preview's target: a plain soldier's body that takes hits (ArmyManager.Select makes it an opponent), under
        // a root at the right of the stand, in line with the previewed unit.
        public static Army Target(GameObject page)
        {
            GameObject root = Build.Obj("PreviewTarget", page, typeof(TSTransform));
            root.transform.position = new Vector3(2f, -1f, 0f);
            Soldure target = UnitParts.Body<Soldure>(root, "SibleArmy", ArmyType.HUMAN, UnitParts.Plain, DragType.OTHER, true);
            Build.Set(target, "helper", new Helper[0]);
            return target;
        }
    }
}
