// The contents of the menu pages and panels the deck, card, chest, album, inbox, tournament, leaderboard and
// settings jobs use: the strategy grid with its seven slots and reserve list, the card list and its rows, the
// chest buttons and the chest reward panel, the album's gums, the inbox buttons, the tournament entry and panel,
// the leaderboard rows, the settings widgets and the country list (what the scene file holds for them).
using System.Reflection;
using MainMenuUI;
using UnityEngine;

namespace Example.Scenes
{
    public static class MenuPages
    {
        // Fills the pages built hidden under the menu; ui is the scene's UI Root.
        public static void Create(GameObject ui)
        {
            // Each page is found by name (see Child), so this must run after MenuScene.MainMenu
            // has built them; a missing name gives null, and the GetComponent on it throws.
            Strategy(Child(ui, "StrategyPanel"));
            Armies(ui);
            Chests(ui);
            Album(Child(ui, "AlbumPanel"));
            Inbox(ui);
            Events(ui);
            Leaderboard(Child(ui, "LeaderboardPanel"));
            Settings(ui);
        }

        // Seven slots on a 3x3 grid of 1-unit cells (a card's cell is its deck x, y), two tabs, the reserve list.
        private static void Strategy(GameObject page)
        {
            StrategyManager strategy = page.GetComponent<StrategyManager>();
            GridNormal grid = Build.Obj("Grid", page, typeof(GridNormal)).GetComponent<GridNormal>();
            grid.gridSize = 1f;
            grid.totalCol = 3;
            grid.totalRow = 3;
            // Seven slots though the grid has nine cells; leftTeam takes them in order, with Slot1
            // at index 0.
            var team = new ArmyStrategyObject[7];
            for (int i = 0; i < team.Length; i++)
            {
                GameObject slot = Build.Obj("Slot" + (i + 1), grid.gameObject, typeof(ArmyStrategyObject), typeof(SnapNormal), typeof(DragAndDropSnap));
                // Each slot snaps to this grid, so its cell comes from the 1-unit cells set above.
                slot.GetComponent<SnapNormal>().grid = grid;
                team[i] = StrategyCard(slot.GetComponent<ArmyStrategyObject>());
            }
            Build.Set(strategy, "leftTeam", team);
            var tabs = new TabObject[2];
            for (int i = 0; i < tabs.Length; i++)
            {
                // A copy per pass: the lambdas run on a click, after the loop, when i is 2 and
                // tabs[2] would be out of range.
                int index = i;
                tabs[i] = Build.Button("Tab" + (i + 1), page, () => strategy.SelectTab(tabs[index])).gameObject.AddComponent<TabObject>();
            }
            Build.Set(strategy, "tabs", tabs);
            Build.Set(strategy, "deckParent", List(page, "Reserve", typeof(UITable)));
            // The reserve card prefab is an ArmyCardObject. Its hidden Preview child is both its
            // armyStrategyObject and the DragAndDropCard's armyObject.
            Build.Set(strategy, "deckObject", Host.Prefab("ReserveCard", go =>
            {
                go.AddComponent<UIDragScrollView>();
                ArmyStrategyObject preview = StrategyCard(Build.Obj("Preview", go, typeof(ArmyStrategyObject)).GetComponent<ArmyStrategyObject>());
                preview.gameObject.SetActive(false);
                // ArmyCardObject is an ArmyStrategyObject (StrategyCard's constraint), so it gets
                // its own Degree and Picture beside the preview's.
                ArmyCardObject card = StrategyCard(go.AddComponent<ArmyCardObject>());
                card.armyStrategyObject = preview;
                Build.Set(go.AddComponent<DragAndDropCard>(), "armyObject", preview);
            }).GetComponent<ArmyCardObject>());
            Build.Set(strategy, "noArmyGo", Build.Panel("NoArmy", page, false));
            Build.Button("SaveButton", page, strategy.Save);
        }

        /// <summary>
        /// Gives a card its Degree sprite and Picture texture children and returns the same card,
        /// so calls can be nested.
        /// </summary>
        private static T StrategyCard<T>(T card) where T : ArmyStrategyObject
        {
            Build.Set(card, "degreeSprite", Build.Obj("Degree", card.gameObject, typeof(UISprite)).GetComponent<UISprite>());
            Build.Set(card, "picSprite", Build.Obj("Picture", card.gameObject, typeof(UITexture)).GetComponent<UITexture>());
            return card;
        }

        // The card list, the copies of the chosen card, the preview stand, the info and upgrade panels.
        private static void Armies(GameObject ui)
        {
            GameObject page = Child(ui, "ArmiesPanel");
            ArmyManager armies = page.GetComponent<ArmyManager>();
            Build.Set(armies, "cardsParent", List(page, "Cards", typeof(UITable)));
            Build.Set(armies, "armiesParent", List(page, "Copies", typeof(UITable)));
            Build.Set(armies, "defaultArmy", ArmyRow("CardRow"));
            Build.Set(armies, "armyObject", ArmyRow("CopyRow"));
            Build.Set(armies, "sibleArmy", Units.CardPreview.Target(page));
            GameObject stand = Build.Obj("PreviewStand", page);
            Build.Obj("Ground", stand);
            Build.Set(armies, "armyTestParent", stand);
            Units.CardPreview.Arrange(armies, stand);
            Build.Set(armies, "sounds", new[] { new AudioClip() });

            GameObject info = Child(ui, "CardInfoPanel");
            // The upgrade button is only handed to CardInfoPanel; what it does is set there.
            Build.Set(info.GetComponent<CardInfoPanel>(), "_upgradeBtn", Build.Button("UpgradeCardButton", info));
            Build.Button("CloseButton", info, () => NGUITools.SetActive(info, false));
            GameObject upgraded = Child(ui, "UpgradeCardPanel");
            upgraded.AddComponent<Animator>();
            Build.Button("CloseButton", upgraded, () => NGUITools.SetActive(upgraded, false));
        }

        /// <summary>
        /// CardRow and CopyRow are two prefabs of the same shape; Parts adds whatever ArmyObject
        /// fields the lines above left empty.
        /// </summary>
        private static ArmyObject ArmyRow(string name)
        {
            return Host.Prefab(name, go =>
            {
                ArmyObject row = go.AddComponent<ArmyObject>();
                Build.Set(row, "nameLabel", Build.Label("Name", go));
                Build.Set(row, "degreeLabel", Build.Label("Degree", go));
                Build.Set(row, "_cardCountLabel", Build.Label("Count", go));
                Build.Set(row, "btn", Build.Button("CardButton", go));
                Build.Set(row, "upgradeBtn", Build.Button("UpgradeButton", go));
                Build.Set(row, "buyBtn", Build.Button("BuyButton", go));
                Parts(row);
            }).GetComponent<ArmyObject>();
        }

        // The chest buttons of the first page and the panel that shows a chest's rewards.
        private static void Chests(GameObject ui)
        {
            GameObject chestPanel = Child(ui, "ChestPanel");
            Build.Set(chestPanel.GetComponent<ChestPanel>(), "_button", Build.Button("ChestPanelButton", chestPanel));
            GameObject free = Child(ui, "FreeChest");
            Build.Set(free.GetComponent<FreeChest>(), "_button", Build.Button("FreeChestButton", free));
            GameObject war = Child(ui, "WarChest");
            // WarChest's button calls OpenChest itself, while FreeChest and ChestPanel get their
            // buttons as _button.
            Build.Button("WarChestButton", war, war.GetComponent<WarChest>().OpenChest);

            GameObject panel = Child(ui, "OpenChestPanel");
            OpenChestManager open = panel.GetComponent<OpenChestManager>();
            // The same object is the tap target and _chestGo.
            GameObject chest = Build.Button("ChestTap", panel, open.Click).gameObject;
            chest.AddComponent<Animator>();
            Build.Set(open, "_chestGo", chest);
            // The reward card's animation ends by allowing the next tap (UIAnimationEnd.ActiveAllowNextCard).
            Build.Set(open, "_cardGo", Build.Obj("Card", panel, typeof(Animator), typeof(UIAnimationEnd), typeof(RewardCardClip)));
            // Both labels go on the Card object built just above. Child returns the first "Card"
            // in depth-first order, so nothing earlier under panel may take that name.
            Build.Set(open, "_nameLabel", Build.Label("Name", Child(panel, "Card")));
            Build.Set(open, "_cardCountLabel", Build.Label("Count", Child(panel, "Card")));
            GameObject close = Build.Obj("Close", panel);
            Build.Button("CloseButton", close, open.CLoseChest);
            Build.Set(open, "_closeGo", close);
            Build.Set(open, "_gridParent", Build.Obj("Rewards", panel, typeof(UIGrid)));
            Build.Set(open, "_rewardCardObjectPrefab", RewardTile("RewardTile", false));
            Build.Set(open, "_adRewardPrefab", RewardTile("AdRewardTile", true));
        }

        /// <summary>
        /// Only the ad tile gets a UIButton and an Animator; the plain tile has no tap of its own.
        /// </summary>
        private static RewardCardObject RewardTile(string name, bool ad)
        {
            return Host.Prefab(name, go =>
            {
                RewardCardObject tile = go.AddComponent<RewardCardObject>();
                Build.Set(tile, "_countLabel", Build.Label("Count", go));
                Build.Set(tile, "_nameLabel", Build.Label("Name", go));
                if (ad)
                {
                    go.AddComponent<UIButton>();
                    go.AddComponent<Animator>();
                }
                Parts(tile);
            }).GetComponent<RewardCardObject>();
        }

        // One gum per achievement (AlbumManager fills them in the achievements' order); a gum's claim button sits
        // in its not-claimed part.
        private static void Album(GameObject page)
        {
            // There are 36 gums, Gum1 to Gum36, one per achievement in AlbumManager's order.
            var gums = new GumObject[36];
            for (int i = 0; i < gums.Length; i++)
            {
                gums[i] = Build.Obj("Gum" + (i + 1), page, typeof(GumObject)).GetComponent<GumObject>();
                // The claim button sits under NotClaimed, so whatever hides that part hides the
                // button with it.
                GameObject notClaimed = Build.Obj("NotClaimed", gums[i].gameObject);
                Build.Set(gums[i], "dontClaimGo", notClaimed);
                Build.Set(gums[i], "isClaimGo", Build.Obj("Claimed", gums[i].gameObject));
                Build.Set(gums[i], "claimButton", Build.Button("ClaimButton", notClaimed));
                Build.Set(gums[i], "countLabel", Build.Label("Count", gums[i].gameObject));
                Build.Set(gums[i], "picButton", Build.Obj("Picture", gums[i].gameObject, typeof(UIButton), typeof(UISprite)).GetComponent<UIButton>());
            }
            Build.Set(page.GetComponent<AlbumManager>(), "gums", gums);
        }

        private static void Inbox(GameObject ui)
        {
            GameObject button = Child(ui, "MessageButton");
            // MainMenu built MessageButton without a UIButton. One is added here, and it opens the
            // inbox through MessageButton.
            EventDelegate.Add(button.AddComponent<UIButton>().onClick, button.GetComponent<MessageButton>().OpenMessagePanel);
            GameObject panel = Child(ui, "InboxPanel");
            InboxPanel inbox = panel.GetComponent<InboxPanel>();
            Build.Set(inbox, "_title", Build.Label("Title", panel));
            Build.Set(inbox, "_description", Build.Label("Text", panel));
            Build.Set(inbox, "_seeMoreBtn", Build.Button("SeeMoreButton", panel));
            Build.Set(inbox, "_claimBtn", Build.Button("ClaimButton", panel));
            Build.Button("CloseButton", panel, inbox.Close);
        }

        // The scenario page lists the scenarios when opened; its tournament entry, and the tournament panel with its
        // back button.
        private static void Events(GameObject ui)
        {
            GameObject page = Child(ui, "EventsPanel");
            EventManager events = page.GetComponent<EventManager>();
            page.AddComponent<OnShown>().callback = events.SetSenarios;
            Build.Set(events, "tableParent", List(page, "Scenarios", typeof(UIGrid)));
            // A scenario's row: its name, ticket, awards, picture and the button that asks for its match.
            Build.Set(events, "eventObject", Host.Prefab("ScenarioRow", go =>
            {
                EventObject row = go.AddComponent<EventObject>();
                Build.Set(row, "eventLabel", Build.Label("Name", go));
                Build.Set(row, "priceLabel", Build.Label("Ticket", go));
                Build.Set(row, "awardLabel", Build.Label("Award", go));
                Build.Set(row, "vipAwardLabel", Build.Label("VipAward", go));
                Build.Set(row, "picSprite", Build.Obj("Picture", go, typeof(UISprite)).GetComponent<UISprite>());
                Build.Set(row, "button", Build.Button("PlayButton", go));
            }).GetComponent<EventObject>());
            GameObject main = Build.Obj("EventsMain", page);
            Build.Set(events, "mainGo", main);
            // MatchMaking is the panel MainMenu built; the events page gets both its object and
            // its MatchMakingManager.
            GameObject matchMaking = Child(ui, "MatchMaking");
            Build.Set(events, "matchGo", matchMaking);
            Build.Set(events, "matchMakingManager", matchMaking.GetComponent<MatchMakingManager>());
            // The normal online match, and the search's cancel back to this page.
            Build.Button("NormalMatchButton", main, events.RequestNormal);
            MatchMakingManager search = matchMaking.GetComponent<MatchMakingManager>();
            Build.Set(search, "_cancelGo", Build.Button("CancelButton", matchMaking, () => search.CancelRequest(main, matchMaking)).gameObject);
            GameObject tourPanel = Child(ui, "TournomentPanel");
            Build.Set(events, "_tournomentPanel", tourPanel);

            TournomentObject entry = Build.Obj("Tournoment", main, typeof(TournomentObject)).GetComponent<TournomentObject>();
            // The tournament entry starts hidden.
            entry.gameObject.SetActive(false);
            Build.Set(entry, "_winCountGo", LoseMarks(entry.gameObject));
            Build.Set(entry, "_entranceLabel", Build.Label("Entrance", entry.gameObject));
            Build.Button("EnterButton", entry.gameObject, entry.EntranceToTournoment);
            Build.Set(events, "_tournomentObject", entry);

            TournomentManager tour = tourPanel.GetComponent<TournomentManager>();
            Build.Set(tour, "_nameLabel", Build.Label("Name", tourPanel));
            Build.Set(tour, "_winGo", LoseMarks(tourPanel));
            Build.Set(tour, "_roadmapParent", Build.Obj("Roadmap", tourPanel, typeof(UIGrid)).GetComponent<UIGrid>());
            Build.Set(tour, "_roadmapWinParent", Build.Obj("RoadmapWon", tourPanel, typeof(UIGrid)).GetComponent<UIGrid>());
            // RoadmapStep has no builder of its own: Parts gives RoadmapObject a child for each of
            // its fields.
            Build.Set(tour, "_roadmapPrefab", Host.Prefab("RoadmapStep", go => Parts(go.AddComponent<RoadmapObject>())).GetComponent<RoadmapObject>());
            Build.Set(tour, "_matchBtn", Build.Button("TourMatchButton", tourPanel));
            Build.Set(tour, "_eventManager", events);
            // The tournament page's back button turns back to the events page, which lists its content again as when
            // it opens (ShowTournomentPanel hid the page's main part).
            MainManager mainManager = Child(ui, "MainManager").GetComponent<MainManager>();
            UIButton back = Build.Button("BackButton", tourPanel, () => mainManager.BackPage(page, tourPanel));
            EventDelegate.Add(back.onClick, events.SetSenarios);
        }

        // Three loss markers (a tour ends at 3 loses).
        private static GameObject LoseMarks(GameObject parent)
        {
            GameObject marks = Build.Obj("Loses", parent);
            for (int i = 0; i < 3; i++)
            {
                Build.Obj("Lose" + (i + 1), marks, typeof(LoseCountObject));
            }
            return marks;
        }

        private static void Leaderboard(GameObject page)
        {
            LeaderboardManager board = page.GetComponent<LeaderboardManager>();
            Build.Set(board, "ratingLeaderboardParent", List(page, "Trophies", typeof(UITable)));
            Build.Set(board, "winsLeaderboardParent", List(page, "Wins", typeof(UITable)));
            // The prefab row and the player's two own rows (trophies, wins) share one layout. The
            // lambda drops LeaderboardRow's return value.
            Build.Set(board, "leaderboardObject", Host.Prefab("Row", go => LeaderboardRow(go)).GetComponent<LeaderboardObject>());
            Build.Set(board, "myLeaderboard1", LeaderboardRow(Build.Obj("MyTrophies", page)));
            Build.Set(board, "myLeaderboard2", LeaderboardRow(Build.Obj("MyWins", page)));
        }

        /// <summary>
        /// Adds a LeaderboardObject to go, with rank, name and score labels, and returns it.
        /// </summary>
        private static LeaderboardObject LeaderboardRow(GameObject go)
        {
            LeaderboardObject row = go.AddComponent<LeaderboardObject>();
            Build.Set(row, "rankLabel", Build.Label("Rank", go));
            Build.Set(row, "nameLabel", Build.Label("Name", go));
            Build.Set(row, "scoreLabel", Build.Label("Score", go));
            return Parts(row);
        }

        // Sound and music sliders (a new value sets the volumes), the colour popup, the language toggle, the side
        // buttons; the country list.
        private static void Settings(GameObject ui)
        {
            GameObject page = Child(ui, "SettingPanel");
            SettingManager settings = page.GetComponent<SettingManager>();
            UISlider music = Build.Obj("Music", page, typeof(UISlider)).GetComponent<UISlider>();
            // onChange fires on each change of the slider value, so each new value reaches the
            // volume at once.
            EventDelegate.Add(music.onChange, settings.ChangeMusicValume);
            Build.Set(settings, "musicSlider", music);
            UISlider sound = Build.Obj("Sound", page, typeof(UISlider)).GetComponent<UISlider>();
            EventDelegate.Add(sound.onChange, settings.ChangeSoundValume);
            Build.Set(settings, "soundSlider", sound);
            GameObject colour = Build.Obj("ColorPopup", page, typeof(UIPopupList), typeof(ToggleButton));
            Build.Set(colour.GetComponent<ToggleButton>(), "label", Build.Label("Color", colour));
            Build.Set(settings, "changeColorPopup", colour.GetComponent<UIPopupList>());
            ToggleButton language = Build.Obj("LanguageToggle", page, typeof(ToggleButton)).GetComponent<ToggleButton>();
            Build.Set(language, "label", Build.Label("Language", language.gameObject));
            Build.Set(language, "button", Build.Button("LanguageButton", language.gameObject));
            Build.Set(settings, "changeLanguageToggle", language);
            // Each side button passes its own object name to SetPosition; settings holds the
            // UIWidget added to it.
            Build.Set(settings, "alwaysLeft", Build.Button("AlwaysLeft", page, () => settings.SetPosition("AlwaysLeft")).gameObject.AddComponent<UIWidget>());
            Build.Set(settings, "alwaysRight", Build.Button("AlwaysRight", page, () => settings.SetPosition("AlwaysRight")).gameObject.AddComponent<UIWidget>());
            Build.Button("SaveSettingsButton", page, settings.Save);
            Build.Set(settings, "_countrySprite", Build.Obj("Country", page, typeof(UISprite)).GetComponent<UISprite>());
            Build.Button("CountryButton", page, settings.ShowCountry);
            GameObject countries = Child(ui, "CountryPanel");
            Build.Set(settings, "_countryPanel", countries);
            // One object per country, named after it, each with a CountryObject.
            foreach (string country in new[] { "Iran", "Germany", "Brazil", "United-Nation" })
            {
                Build.Obj(country, countries, typeof(CountryObject));
            }
        }

        // A prefab's widgets and parts its builder did not set: a child named after each field (scene loads fill only
        // the scene's objects).
        private static T Parts<T>(T script) where T : Component
        {
            // Walks from the script's own type up to, not including, MonoBehaviour. DeclaredOnly
            // takes each level's own fields, so private fields of base classes are reached too.
            // The script must derive from MonoBehaviour, or the walk runs past object to a null
            // type.
            for (System.Type t = script.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Parts are GameObject fields, or Component fields whose type lives in
                    // UILabel's assembly; a field typed Animator or ParticleSystem is left alone.
                    bool part = f.FieldType == typeof(GameObject) || (typeof(Component).IsAssignableFrom(f.FieldType) && f.FieldType.Assembly == typeof(UILabel).Assembly);
                    // Only empty fields that Unity serializes (public or [SerializeField]) are
                    // filled; anything Build.Set filled before is kept.
                    if (part && f.GetValue(script) == null && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                    {
                        // The child takes the field's name, e.g. a _nameLabel field gets a child
                        // called "_nameLabel".
                        GameObject child = Build.Obj(f.Name, script.gameObject);
                        // A GameObject field gets the child itself; any other part gets a new
                        // component of the field's exact type on it.
                        f.SetValue(script, f.FieldType == typeof(GameObject) ? (object)child : child.AddComponent(f.FieldType));
                    }
                }
            }
            return script;
        }

        // A list: a scroll view holding a table or grid (the rows' parent) of the given type.
        private static GameObject List(GameObject page, string name, System.Type layout)
        {
            // Returns the inner table or grid, not the scroll view: e.g. "Cards" under
            // "CardsScroll".
            return Build.Obj(name, Build.Obj(name + "Scroll", page, typeof(UIScrollView)), layout);
        }

        /// <summary>
        /// Depth-first, with root itself excluded: returns the first object named name, or null if
        /// there is none. A name met twice gives the earlier one.
        /// </summary>
        private static GameObject Child(GameObject root, string name)
        {
            for (int i = 0; i < root.transform.childCount; i++)
            {
                GameObject t = root.transform.GetChild(i).gameObject;
                GameObject found = t.name == name ? t : Child(t, name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
