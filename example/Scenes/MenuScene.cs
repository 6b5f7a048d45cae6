// Scene "menu" (index 1): the main menu (MainManager with its loading screen, name input, top bar, first page
// and pages) under GlobalManager.mainMenu, the match under GlobalManager.match, the managers both use, and
// the dialog box. Pages start hidden; the first page shows when the login ends.
using MainMenuUI;
using UnityEngine;

namespace Example.Scenes
{
    public static class MenuScene
    {
        /// <summary>
        /// Builds the menu scene at the scene root: the shared managers, GlobalManager, and a UI
        /// Root holding the menu, the match, the dialog box, the shop, the pages and the tutorial.
        /// MenuTutorial.Create must run after MainMenu, because it looks up objects that MainMenu
        /// builds.
        /// </summary>
        public static void Create()
        {
            GameObject managers = Build.Obj("Managers", null, typeof(AchievementKeys), typeof(CounterManager), typeof(TimeManager), typeof(TaplighManager),
                typeof(UnityAdManager), typeof(PurchseManager), typeof(GooglePurchaseManager), typeof(Prefabs), typeof(LoadTextures),
                typeof(ArmyTextureManager), typeof(RealtimeServerManager));
            // The realtime manager's private _uri field gets the same Settings.RealtimeUrl that
            // PreloadScene gives SocketManager.url.
            Build.Set(managers.GetComponent<RealtimeServerManager>(), "_uri", Settings.RealtimeUrl);
            // Runs only after the Prefabs component exists on the managers object, because Fill
            // receives that component.
            Units.UnitPrefabs.Fill(managers.GetComponent<Prefabs>());
            GlobalManager global = Build.Obj("GlobalManager", null, typeof(GlobalManager)).GetComponent<GlobalManager>();

            GameObject ui = Build.Obj("UI Root", null);
            global.mainMenu = MainMenu(ui);
            Build.Panels.Add(global.mainMenu);
            global.match = MatchObjects.Create(ui, "Match");
            // The match stays hidden until something turns it on; the menu is the active view when
            // the scene starts.
            global.match.SetActive(false);
            Build.Panels.Add(global.match);
            DialogBoxObjects.Create(ui);
            ShopObjects.Create(ui);
            MenuPages.Create(ui);
            // MenuTutorial.Create searches all children of ui, hidden ones included, by the names
            // MenuTutorial, MainManager, FirstPage, StrategyPanel and Chest1. Renaming any of them
            // makes its lookup return null.
            MenuTutorial.Create(ui);
            // The menu's UI camera, Camera.main while the menu shows (DragAndDropCard places a dragged card by it). It
            // hides with the menu in a match, and is built last: the cameras of the card preview and the gift game,
            // found first, stay Camera.main while their page shows.
            Build.Obj("Camera", global.mainMenu, typeof(Camera)).tag = "MainCamera";
        }

        /// <summary>
        /// Builds the MainMenu object under ui and wires MainManager's fields by name through
        /// Build.Set, with each target object created right before it. The returned root becomes
        /// GlobalManager.mainMenu, and Create later parents the UI camera under it.
        /// </summary>
        private static GameObject MainMenu(GameObject ui)
        {
            GameObject menu = Build.Obj("MainMenu", ui);
            MainManager main = Build.Obj("MainManager", menu, typeof(MainManager)).GetComponent<MainManager>();
            Build.Obj("Notebook", menu, typeof(Animator), typeof(NotebookEvents), typeof(NotebookClip));

            // FirstLoading is the only panel under the menu that is built visible; every other
            // panel and page here starts hidden.
            GameObject loading = Build.Panel("FirstLoading", menu, true);
            Build.Set(main, "firstLoadingGo", loading);
            Build.Set(main, "loadingBar", Build.Obj("LoadingBar", loading, typeof(UIProgressBar)).GetComponent<UIProgressBar>());
            Build.Set(main, "loadingBarParticle", Build.Panel("LoadingBarParticle", loading, false));
            Build.Set(main, "_loadingCompeleteSFX", Build.Panel("LoadingCompleteSound", loading, false));

            // The name prompt starts hidden. Its SubmitButton calls MainManager.SubmitName, which
            // reads the name from the UIInput stored in inputLabel.
            GameObject nameInput = Build.Panel("NameInput", menu, false);
            Build.Set(main, "inputNameGo", nameInput);
            Build.Set(main, "inputLabel", Build.Obj("NameField", nameInput, typeof(UIInput)).GetComponent<UIInput>());
            Build.Button("SubmitButton", nameInput, main.SubmitName);

            GameObject top = Build.Obj("TopBar", menu);
            Build.Set(main, "nameLabel", Build.Label("Name", top));
            Build.Set(main, "_starLabel", Build.Label("Stars", top));
            Build.Set(main, "_medalLabel", Build.Label("Medals", top));
            Build.Set(main, "trophyLabel", Build.Label("Trophies", top));
            Build.Set(main, "_rankLabel", Build.Label("Rank", top));
            Build.Set(main, "_starCurrencyAnimation", Build.Obj("StarsAnimation", top, typeof(CurrencyAnimation)).GetComponent<CurrencyAnimation>());
            Build.Set(main, "_medalCurrencyAnimation", Build.Obj("MedalsAnimation", top, typeof(CurrencyAnimation)).GetComponent<CurrencyAnimation>());
            Build.Set(main, "_warChestCurrencyAnimation", Build.Obj("WarChestsAnimation", top, typeof(CurrencyAnimation)).GetComponent<CurrencyAnimation>());
            Build.Set(main, "vipGo", Build.Panel("Vip", top, false));
            Build.Set(main, "videoBtn", Build.Button("VideoButton", top));
            Build.Set(main, "_newOffer", Build.Panel("NewOffer", top, false));
            Build.Set(main, "newAlbumGo", Build.Panel("NewAlbum", top, false));

            GameObject firstPage = Build.Panel("FirstPage", menu, false);
            Build.Set(main, "firstPage", firstPage);
            GameObject messageButton = Build.Obj("MessageButton", firstPage, typeof(MessageButton), typeof(Animator));
            Build.Set(main, "_messageButton", messageButton.GetComponent<MessageButton>());
            ChestManager chests = Build.Obj("Chests", firstPage, typeof(ChestManager)).GetComponent<ChestManager>();
            // Four slots are named Chest1 to Chest4 from i + 1, so i = 0 gives "Chest1".
            // MenuTutorial hands that first slot to TutorialsManager as _chestObject.
            var slots = new ChestObject[4];
            for (int i = 0; i < slots.Length; i++)
            {
                slots[i] = Build.Obj("Chest" + (i + 1), chests.gameObject, typeof(ChestObject), typeof(Animator)).GetComponent<ChestObject>();
                Build.Set(slots[i], "_button", Build.Button("ChestButton", slots[i].gameObject));
            }
            Build.Set(chests, "_chests", slots);
            Build.Obj("FreeChest", firstPage, typeof(FreeChest));
            // One label serves as both WarChest._count and MainManager._warChestCountLabel, so
            // both scripts write to the same text.
            GameObject warChest = Build.Obj("WarChest", firstPage, typeof(WarChest));
            UILabel warChestCount = Build.Label("Count", warChest);
            Build.Set(warChest.GetComponent<WarChest>(), "_count", warChestCount);
            Build.Set(main, "_warChestCountLabel", warChestCount);

            // The tutorial panel stays empty here; MenuTutorial.Create later adds its steps, hand
            // animator and chest once the chests and strategy page exist.
            GameObject tutorial = Build.Panel("MenuTutorial", menu, false, typeof(TutorialsManager));
            Build.Set(main, "tutorialGo", tutorial);

            // Each Page call builds a hidden page plus its opening button on the first page. The
            // shop page is kept so it can also be stored in _shopPanel.
            GameObject shop = Page(menu, firstPage, main, "ShopPanel", "shopButton", typeof(ShopManager), typeof(TabManager));
            Build.Set(main, "_shopPanel", shop);
            Page(menu, firstPage, main, "ArmiesPanel", "armiesButton", typeof(ArmyManager));
            Page(menu, firstPage, main, "StrategyPanel", "strategyButton", typeof(StrategyManager));
            // The events page is kept so its EventManager can be given MainManager below, after
            // all pages are built.
            GameObject events = Page(menu, firstPage, main, "EventsPanel", "scenarioButton", typeof(EventManager));
            Page(menu, firstPage, main, "AlbumPanel", "albumButton", typeof(AlbumManager));
            // MissionPanel gets no script, only the page and its open and close buttons.
            Page(menu, firstPage, main, "MissionPanel", "missionButton");
            Page(menu, firstPage, main, "LeaderboardPanel", "leaderboardButton", typeof(LeaderboardManager));
            Page(menu, firstPage, main, "SettingPanel", "settingButton", typeof(SettingManager), typeof(GoogleManager));
            Build.Panel("CountryPanel", menu, false);
            Build.Panel("TournomentPanel", menu, false, typeof(TournomentManager));
            Build.Set(events.GetComponent<EventManager>(), "mainManager", main);

            GameObject inbox = Build.Panel("InboxPanel", menu, false, typeof(InboxPanel));
            // The message button on the first page opens this inbox, so the inbox is wired only
            // after both objects exist.
            Build.Set(messageButton.GetComponent<MessageButton>(), "_messagePanel", inbox.GetComponent<InboxPanel>());
            Build.Panel("ChestPanel", menu, false, typeof(ChestPanel));
            Build.Panel("OpenChestPanel", menu, false, typeof(OpenChestManager));
            Build.Panel("CardInfoPanel", menu, false, typeof(CardInfoPanel));
            Build.Panel("UpgradeCardPanel", menu, false, typeof(UpgradeCardPanel));
            GiftGame.Fill(Build.Panel("GiftPanel", menu, false, typeof(GiftManager)));
            Build.Panel("OfflineMatch", menu, false, typeof(OfflineMatchMaking));
            // Only the online matchmaking panel is handed to MainManager, as matchOnlineGo; the
            // offline one is built without a link to it.
            GameObject online = Build.Panel("MatchMaking", menu, false, typeof(MatchMakingManager));
            Build.Set(main, "matchOnlineGo", online);
            return menu;
        }

        // A page of the menu, opened from a button of the first page (MainManager.NextPage) and closed by its back button.
        private static GameObject Page(GameObject menu, GameObject firstPage, MainManager main, string name, string button, params System.Type[] scripts)
        {
            // Any scripts passed in are added to the page object itself, so callers read them back
            // with GetComponent, as with the events page.
            GameObject page = Build.Panel(name, menu, false, scripts);
            // The lambda captures this page and firstPage, so each button opens only its own page.
            Build.Button(button, firstPage, () => main.NextPage(page, firstPage));
            // Every page gets a child named CloseButton, so a search by that name would hit
            // whichever page's button comes first.
            Build.Button("CloseButton", page, main.CloseAllPage);
            return page;
        }
    }
}
