// The match part of a scene (the menu's GlobalManager.match, and the tutorial): the match managers, the bot,
// the field with both teams' grids, the camera and the two areas on its pivot, the match UI with its headers and end
// panels. Unit prefabs (Prefabs.armies) are not built here.
using TrueSync;
using UnityEngine;

namespace Example.Scenes
{
    public static class MatchObjects
    {
        public static GameObject Create(GameObject parent, string name)
        {
            GameObject match = Build.Obj(name, parent);
            // The camera sits on a pivot at the field's centre (MatchField puts it there, in the units' plane). The pivot is
            // MatchUIManager's rootsRotate: it is turned 180 degrees about Y when the player's own units must show on
            // the other side than the one they hold on the field (PlayerSide), so the field is seen from behind. The
            // screen's two halves of open ground (Area) turn with it.
            GameObject cameraRoot = Build.Obj("CameraRoot", match);
            GameObject camera = Build.Obj("MatchCamera", cameraRoot, typeof(Camera), typeof(CameraManager), typeof(Animator));
            camera.GetComponent<Camera>().orthographic = true;

            GameObject field = Build.Obj("Field", match);
            Grid left = Build.Obj("LeftGrid", field, typeof(TSTransform), typeof(Grid)).GetComponent<Grid>();
            Grid right = Build.Obj("RightGrid", field, typeof(TSTransform), typeof(Grid)).GetComponent<Grid>();
            foreach (Grid grid in new[] { left, right })
            {
                grid.gridSize = 1f;
                grid.totalCol = 3;
                grid.totalRow = 3;
                grid.trans = grid.GetComponent<TSTransform>();
                grid.rootTransform = field.transform;
            }
            Area leftArea = Build.Obj("LeftArea", cameraRoot, typeof(Area)).GetComponent<Area>();
            Area rightArea = Build.Obj("RightArea", cameraRoot, typeof(Area)).GetComponent<Area>();
            leftArea.PlayerType = PlayerType.Player;
            rightArea.PlayerType = PlayerType.Opponent;

            GameObject managerGo = Build.Obj("MatchManager", match, typeof(MatchManager), typeof(ColliderManager), typeof(AudioSource),
                typeof(MatchSettingManager), typeof(MatchMusicManager));
            MatchManager manager = managerGo.GetComponent<MatchManager>();
            RobotManager robot = Build.Obj("Bot", match, typeof(RobotManager)).GetComponent<RobotManager>();
            robot.gameObject.SetActive(false);
            Build.Set(manager, "camera", camera.GetComponent<Camera>());
            Build.Set(manager, "teamLGrid", left);
            Build.Set(manager, "teamRGrid", right);
            Build.Set(manager, "leftArea", leftArea);
            Build.Set(manager, "rightArea", rightArea);
            Build.Set(manager, "bot", robot.gameObject);
            Build.Set(robot, "_matchManager", manager);
            Build.Set(robot, "_leftTeam", left.gameObject);
            Build.Set(robot, "_rightTeam", right.gameObject);
            Units.MatchField.Arrange(camera.GetComponent<Camera>(), left, right, leftArea, rightArea, manager);

            GameObject uiGo = Build.Obj("MatchUI", match, typeof(MatchUIManager));
            MatchUIManager ui = uiGo.GetComponent<MatchUIManager>();
            ui.matchManager = manager;
            Build.Set(ui, "rootsRotate", new[] { cameraRoot });
            Build.Set(ui, "turnLabel", Build.Label("Turn", uiGo));
            Build.Set(ui, "leftTeamLabel", Build.Label("LeftTeam", uiGo));
            Build.Set(ui, "rightTeamLabel", Build.Label("RightTeam", uiGo));
            Build.Set(ui, "leftTurnGo", Build.Obj("LeftTurn", uiGo));
            Build.Set(ui, "rightTurnGo", Build.Obj("RightTurn", uiGo));
            Build.Set(ui, "remainigTimeObjectLeft", Build.Obj("LeftTime", uiGo, typeof(RemainigTimeObject)).GetComponent<RemainigTimeObject>());
            Build.Set(ui, "remainigTimeObjectRight", Build.Obj("RightTime", uiGo, typeof(RemainigTimeObject)).GetComponent<RemainigTimeObject>());
            Build.Set(ui, "_leftTeamHeader", Build.Obj("LeftHeader", uiGo, typeof(MatchHeader)).GetComponent<MatchHeader>());
            Build.Set(ui, "_rightTeamHeader", Build.Obj("RightHeader", uiGo, typeof(MatchHeader)).GetComponent<MatchHeader>());
            GameObject first = Build.Panel("FirstGame", uiGo, false, typeof(FirstGameManager));
            Build.Set(ui, "_firstGameManager", first.GetComponent<FirstGameManager>());
            Build.Set(first.GetComponent<FirstGameManager>(), "_leftObject", Build.Obj("Left", first, typeof(FirstGameObject)).GetComponent<FirstGameObject>());
            Build.Set(first.GetComponent<FirstGameManager>(), "_rightObject", Build.Obj("Right", first, typeof(FirstGameObject)).GetComponent<FirstGameObject>());
            // The wait for a match to start gives up after 30 s (TimeOutManager); the sticker panel switches itself off offline.
            Build.Set(ui, "preLoadGo", Build.Panel("MatchPreload", uiGo, false, typeof(TimeOutManager)));
            GameObject stickers = Build.Obj("Stickers", uiGo, typeof(StickerManager));
            Build.Set(stickers.GetComponent<StickerManager>(), "_grid", Build.Obj("Grid", stickers, typeof(UIGrid)));
            // The screen's two sticker slots, by the left and right headers (ShowSticker puts one's own on one's own side).
            foreach (string slot in new[] { "Left", "Right" })
            {
                StickerObject sticker = Build.Panel(slot + "Sticker", stickers, false, typeof(StickerObject)).GetComponent<StickerObject>();
                Build.Set(sticker, "pic", Build.Obj("Pic", sticker.gameObject, typeof(UISprite)).GetComponent<UISprite>());
                Build.Set(sticker, "label", Build.Label("Text", sticker.gameObject));
                Build.Set(sticker, "_stikerPlace", Build.Obj("Place", sticker.gameObject));
                Build.Set(stickers.GetComponent<StickerManager>(), slot.ToLower() + "Sticker", sticker);
            }
            Build.Set(ui, "onlineGo", Build.Panel("Online", uiGo, false));
            GameObject end = Build.Panel("EndMatch", uiGo, false, typeof(EndMatchManager));
            Build.Set(end.GetComponent<EndMatchManager>(), "matchManager", manager);
            // Its OK button back to the menu, shown by EndMatchManager five seconds after the panel.
            UIButton ok = Build.Button("OkButton", end, end.GetComponent<EndMatchManager>().End);
            ok.gameObject.SetActive(false);
            Build.Set(end.GetComponent<EndMatchManager>(), "_okBtnGo", ok.gameObject);
            Build.Set(ui, "endMatchGo", end.GetComponent<EndMatchManager>());
            Build.Set(ui, "winLabel", Build.Label("Win", end));
            GameObject endOffline = Build.Panel("EndMatchOffline", uiGo, false);
            Build.Set(ui, "endMatchOfflineGo", endOffline);
            Build.Set(ui, "winLabelOffline", Build.Label("Win", endOffline));
            // Offline, a back button leaves the match for the menu (shown by OfflineBack itself).
            OfflineBack back = Build.Obj("OfflineBack", uiGo, typeof(OfflineBack)).GetComponent<OfflineBack>();
            Build.Button("BackButton", back.gameObject, back.Back);
            Build.Set(manager, "_endGameGo", Build.Panel("EndGame", uiGo, false));
            return match;
        }
    }
}
